using System;
using UnityEngine;

namespace FootballDrama
{
    [Serializable]
    public class IdImage
    {
        public string Name;
        public Sprite Image;
    }
}
