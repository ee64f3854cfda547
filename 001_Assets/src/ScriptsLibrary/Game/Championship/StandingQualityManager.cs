/*
 * Rates a league position for a given week and points total on a four-step scale, where a higher
 * enum value means better.
 */
using DG.Debugging;
using DG.Tweening;
using OL;
using UnityEngine;

namespace FootballDrama
{
    public class StandingQualityManager
    {
        public enum StandingQualityConst
        {
            GOOD = 4, OK = 3, NOT_OK = 2, BAD = 1
        }

        /// <summary>
        /// Checks run in order and the first one that matches wins. After positions 1 and 2, the
        /// early-week points rules can lift any lower position to OK. For example, position 4 at
        /// week 2 with 3 points passes both points rules, is not position 3, and hits the position
        /// above 3 at week 2 rule, giving NOT_OK.
        /// </summary>
        public static StandingQualityConst Quality(int position, int week, int points)
        {
			if(position == 1)
			{
				return StandingQualityConst.GOOD;
			}
			if(position == 2)
			{
				if(week < 2) return StandingQualityConst.OK;
				return StandingQualityConst.GOOD;
			}
				
			if(week == 0 && points == 1) return StandingQualityConst.OK;		
			if(week == 1 && points >= 2) return StandingQualityConst.OK;
			if(position == 3)
            {
				if(week < 4 || week == 17) return StandingQualityConst.OK;
                return StandingQualityConst.GOOD;
            }

			// Only position 4 and below reach here, since position 3 has already returned.
			if(position > 2 && week == 1)
			{
				return StandingQualityConst.NOT_OK;
			}
			if(position > 3 && week == 2)
			{
				return StandingQualityConst.NOT_OK;
			}
			if(position == 4)
			{
				if(week == 17) return StandingQualityConst.NOT_OK;
				return StandingQualityConst.OK;
			}
			
			if(position == 5)
			{
				if(week == 17)return StandingQualityConst.BAD;
				
				if(week > 12) return StandingQualityConst.NOT_OK;
				return StandingQualityConst.OK;
			}
				
			if(position == 6)
			{
				if(week > 15) return StandingQualityConst.BAD;
				return StandingQualityConst.NOT_OK;
			}
			
			if(position == 7)
			{
				if(week > 10) return StandingQualityConst.BAD;
				return StandingQualityConst.NOT_OK;
			}

			if(position == 8)
			{
				if(week > 9) return StandingQualityConst.BAD;
				return StandingQualityConst.NOT_OK;
			}

			if(position == 9)
			{	
				if(week < 4)return StandingQualityConst.NOT_OK;
				return StandingQualityConst.BAD;
			}
			if(position == 10)
			{	
				if(week < 4)return StandingQualityConst.NOT_OK;
				return StandingQualityConst.BAD;
			}				

			// Positions of 0, below 0 or above 10 end here.
			return StandingQualityConst.BAD;
		}
    }
}
