using System;
using System.Collections.Generic;
using UnityEngine;

namespace FootballDrama
{
    [Serializable]
    public class IdImage
    {
        public string Name;
        public Sprite Image;

        /// The image of the first entry with that name; null when there is none.
        public static Sprite Find(List<IdImage> images, string name)
        {
            foreach (var idImage in images)
            {
                if (idImage.Name == name) return idImage.Image;
            }
            return null;
        }
    }
}
