/*
 * Holds editor-assigned sprite lists. GetSpriteForCard and GetSpriteForEffectSymbol look a name up
 * through IdImage.Find, which returns the first entry with that name or null.
 */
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
            return IdImage.Find(CardImages, imageName);
        }

        public Sprite GetSpriteForEffectSymbol(string dimension)
        {
            return IdImage.Find(EffectSymbols, dimension);
        }
    }
}
