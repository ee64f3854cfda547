using OL;

namespace FootballDrama
{
	/// <summary>
	/// True factors involved in team play. Briefly, The abstract skills that affect my match. 
	/// </summary>
	[System.Serializable]
	public class TeamState
	{
		public int Karma; // how good is the team
		public int Chaos; // how unpredicable is the team
		public float AthleticCondition;
		public int InjuredFirstTeamPlayers;
		public TT.FinNum PassingSkill; 
		public TT.FinNum TechnicalSkill; 
		public TT.FinNum TacticalSkill; 
		public TT.FinNum Stamina;
		public TT.FinNum Aerial; 
		public TT.FinNum Attack; 
		public TT.FinNum Midfield; 
		public TT.FinNum Defense; 
		public TT.FinNum Goalkeeping; 
		public TT.FinNum FreeKickPenalty; 
		public TT.FinNum TeamHarmony; 
		public TT.FinNum Robustness;

		public TeamState()
		{
		}
	}
}
