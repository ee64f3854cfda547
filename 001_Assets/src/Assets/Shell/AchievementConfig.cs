using System.Collections.Generic;
using UnityEngine;

namespace FootballDrama
{
    public class AchievementConfig : ScriptableObject
    {
        public List<IdImage> Achievements;

        public Sprite GetSpriteForAchievement(string achievementId)
        {
            foreach (IdImage idImage in Achievements)
            {
                if (idImage.Name == achievementId)
                    return idImage.Image;
            }
            return null;
        }
    }
}
