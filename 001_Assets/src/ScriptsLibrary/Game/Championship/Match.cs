/*
 * Stores a single fixture result between two clubs, with helpers that read it from
 * Calchester_Assembled's side. Home and Visitors resolve IDs through ClubInstance.ClubInstances,
 * so the clubs must be loaded. CalcResult, CalcScore, OpponentScore and Opponent all take
 * Calchester to be one of the two sides.
 */
using System;

namespace FootballDrama
{
	[Serializable]
	public class Match
	{
		public ClubInstance.ClubName HomeID;
		public ClubInstance.ClubName VisitorsID;
		public int HomeScore;
		public int VisitorsScore;
        public int NumberOfCalcCardsPlayedSuccess;
        public int NumberOfCalcCardsPlayedFailure;
		public ClubInstance Home()
		{
			return ClubInstance.ClubInstances[HomeID];
		}
		public ClubInstance Visitors()
		{
			return ClubInstance.ClubInstances[VisitorsID];
		}
        public enum ResultType { LOSS, DRAW, VICTORY }
		/// <summary>
		/// Whenever Calchester is not home it is treated as the visitor, so a match without it is
		/// still judged as if the visitors were Calchester. For example, Calchester away at 1-2
		/// gives VICTORY.
		/// </summary>
		public ResultType CalcResult()
		{
			var res = ResultType.DRAW;
            if (HomeID == ClubInstance.ClubName.Calchester_Assembled)
			{
                if (HomeScore > VisitorsScore)
                {
                    res = ResultType.VICTORY;
                }
                else if (HomeScore < VisitorsScore)
                {
                    res = ResultType.LOSS;
                }
			}else
			{
				if (HomeScore < VisitorsScore)
				{
                    res = ResultType.VICTORY;
				}
				else if (HomeScore > VisitorsScore)
				{
					res = ResultType.LOSS;
				}
			}
			return res;
		}
        public string Result()
        {
            return Home().DisplayName + " " + HomeScore + " - " + Visitors().DisplayName + " " + VisitorsScore;
        }
        public int CalcScore()
        {
            // Unlike OpponentScore, this goes through Home(), so an unregistered HomeID throws
            // here.
            if (Home().ID == ClubInstance.ClubName.Calchester_Assembled)
            {
                return HomeScore;
            }
            else
            {
                return VisitorsScore;
            }
        }
        public int OpponentScore()
        {
            if (HomeID != ClubInstance.ClubName.Calchester_Assembled)
            {
                return HomeScore;
            }
            else
            {
                return VisitorsScore;
            }
        }

        public ClubInstance Opponent()
        {
            if (HomeID == ClubInstance.ClubName.Calchester_Assembled)
            {
                return Visitors();
            }
            else {
                return Home();
            }
        }
    }
}
