using System.Collections.Generic;
using OL;
using UnityEngine;

namespace FootballDrama
{
    public class ImagesForDialoguesConfiguration : ScriptableObject {
        public List<IdImage> Images;

        public Sprite GetSpriteForTag(string tag)
        {
            foreach (var aPair in Images) {
                if (aPair.Name == tag) return aPair.Image;
            }
            return null;
        }
    }
}
