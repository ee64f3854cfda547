using System.Collections.Generic;
using UnityEngine;

namespace FootballDrama
{
    public class CardsConfig : ScriptableObject
    {
        public enum InventoryItem
        {
            RECORDING_CALL,
            SPLATTER_BET_RECEIPT
        }

        public List<IdImage> CardImages;
        public List<IdImage> EffectSymbols;
        public List<IdImage> GazzettinoReaction;

        public Sprite GetSpriteForCard(string imageName)
        {
            return Find(CardImages, imageName);
        }

        public Sprite GetSpriteForEffectSymbol(string dimension)
        {
            return Find(EffectSymbols, dimension);
        }

        static Sprite Find(List<IdImage> images, string name)
        {
            foreach (var idImage in images)
            {
                if (idImage.Name == name) return idImage.Image;
            }
            return null;
        }
    }
}
