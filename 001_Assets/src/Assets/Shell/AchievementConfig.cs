/*
 * Asset listing achievement images; a sprite is looked up by achievement id through IdImage.Find.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FootballDrama
{
    public class AchievementConfig : ScriptableObject
    {
        public List<IdImage> Achievements;

        public Sprite GetSpriteForAchievement(string achievementId)
        {
            return IdImage.Find(Achievements, achievementId);
        }
    }
}
