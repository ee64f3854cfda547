/*
 * Maps tag names to sprites for dialogues.
 */
using System.Collections.Generic;
using OL;
using UnityEngine;

namespace FootballDrama
{
    public class ImagesForDialoguesConfiguration : ScriptableObject {
        public List<IdImage> Images;

        /// <summary>
        /// Scans the list in order for an exact name match; with duplicates the first entry wins,
        /// and it returns null when nothing matches.
        /// </summary>
        public Sprite GetSpriteForTag(string tag)
        {
            foreach (var anImage in Images) {
                if (anImage.Name == tag) return anImage.Image;
            }
            return null;
        }
    }
}
