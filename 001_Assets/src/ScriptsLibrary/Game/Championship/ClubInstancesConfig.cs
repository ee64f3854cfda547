/*
 * Stores per-club settings as a ScriptableObject asset: logos, five 0–1 risk thresholds under the
 * Match AI header, and three TeamDimensionConfig performance dimensions. Get finds a club's entry
 * by linear search. The three helper methods each apply one operation across Pressure, Focus and
 * Surprise together.
 */
using DG.DeInspektor.Attributes;
using OL;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FootballDrama
{
    public class ClubInstancesConfig : ScriptableObject
    {
        public List<ClubInstanceConfig> Clubs;

        /// <summary>
        /// Returns the first entry with a matching ID, so a duplicate later in Clubs is never
        /// returned. A club with no entry throws an Exception that names it.
        /// </summary>
        public ClubInstanceConfig Get(ClubInstance.ClubName ID)
        {
            foreach (var clubConfig in Clubs)
            {
                if (clubConfig.ID == ID) return clubConfig;
            }
            throw (new Exception("ClubName missing " + ID));
        }
    }

    [Serializable]
    public class ClubInstanceConfig //only one config per ClubName 
    {
		public ClubInstance.ClubName ID;
        public Sprite Logo;
        public Sprite LogoBW;
		public Sprite LogoDUO;
		[DeHeader(" Match AI", "9F9F9FFF", "000000FF", size: 11)]
		[DeRange(0f, 1f)]
        public float RiskBoundaryWhenWinning;
        [DeRange(0f, 1f)]
        public float RiskBoundaryWhenAdvantage;
        [DeRange(0f, 1f)]
        public float RiskBoundaryWhenDraw;
        [DeRange(0f, 1f)]
        public float RiskBoundaryWhenDisadvantage;
        [DeRange(0f, 1f)]
        public float RiskBoundaryWhenLoosing;
		[DeHeader(" Match performance", "9F9F9FFF", "000000FF", size: 11)]
		[Space(10)]
        public TeamDimensionConfig Pressure;
	    [Space(10)]
        public TeamDimensionConfig Focus;
	    [Space(10)]
        public TeamDimensionConfig Surprise;

        public void RecomputeAllAtNewMinute(float minuteElapsed)
        {
            Pressure.RecomputeAtNewMinute(minuteElapsed);
            Focus.RecomputeAtNewMinute(minuteElapsed);
            Surprise.RecomputeAtNewMinute(minuteElapsed);
        }

        public void ResetMalus()
        {
            Pressure.BonusMalusForThisMatch = 0;
            Focus.BonusMalusForThisMatch = 0;
            Surprise.BonusMalusForThisMatch = 0;
        }

        /// <summary>
        /// Takes the plain mean of the three bonus/malus values, divided by 3f so fractions are
        /// kept: 1, 0 and 0 give about 0.33.
        /// </summary>
        public float AverageMalus()
        {
            return (Focus.BonusMalusForThisMatch + Surprise.BonusMalusForThisMatch + Pressure.BonusMalusForThisMatch) / 3f;
        }
    }
}
