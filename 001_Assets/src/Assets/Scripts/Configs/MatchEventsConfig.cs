using UnityEngine;
using DG.DeInspektor.Attributes;
using System.Collections.Generic;
#if UNITY_EDITOR
using UnityEditor;
#endif
using TMPro;
using OL;

namespace FootballDrama
{
    public class MatchEventsConfig : ScriptableObject
    {
        [DeHeader("Assets for events", "000000FF", "C8931DFF", FontStyle.Bold, 11)]
        public List<IdImage> MatchEventAssets;

        [DeHeader("Assets for training", "FFFFFFFF", "4C7353FF", FontStyle.Bold, 11)]
        public List<IdImage> TrainingPreview;

        public Sprite GetSpriteForEvent(string eventName)
        {
            foreach (IdImage mid in MatchEventAssets)
            {
                if (mid.Name == eventName)
                    return mid.Image;
            }

            return null;
        }

        public Sprite GetSpriteForTrainingCard(string cardType)
        {
            foreach (IdImage mid in TrainingPreview)
            {
                if (mid.Name == cardType)
                    return mid.Image;
            }

            return null;
        }
    }
}
