/*
 * Keeps a team's match-time numbers and reduces them to aggregate scores. DominanceScore,
 * DefensivePower and ScoringPower each sum a fixed group of fields, and TotalScore adds all three.
 * SuccessfullyApplyCard shifts those fields by a card's deltas, so a played card changes every
 * later aggregate.
 */
using OL;

namespace FootballDrama
{
	/// <summary>
	/// True factors involved in team play. Briefly, The abstract skills that affect my match. 
	/// </summary>
	[System.Serializable]
	public class TeamMatchState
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

		public int DominanceBonus;
		public int TurnsInControl;
		public int Initiatives;
		public int YellowCarded;
		public int RedCarded;
		public int NumberOfWoods;

		public TeamMatchState()
		{
		}

		/// <summary>
		/// MemberwiseClone makes a shallow copy with every field copied from this object.
		/// </summary>
		public TeamMatchState Clone()
		{
			return (TeamMatchState)MemberwiseClone();
		}

		public int DominanceScore()
		{
			// DominanceBonus, raised by cards, is the only term that is not a skill; TotalScore
			// counts it once.
			return (int)Midfield + (int)PassingSkill + (int)TechnicalSkill + (int)TacticalSkill + (int)TeamHarmony + DominanceBonus;
		}

		public int DefensivePower()
		{
			// The cast truncates the float AthleticCondition, so 2.9 counts as 2.
			return (int)Defense + (int)Goalkeeping + (int)Stamina + (int)Robustness + (int)AthleticCondition;
		}

		public int ScoringPower()
		{
			return (int)Attack + (int)Aerial + (int)FreeKickPenalty;
		}

		public int TotalScore()
		{
			return DominanceScore() + DefensivePower() + ScoringPower();
		}

		/// <summary>
		/// Karma, Chaos, DominanceBonus and AthleticCondition take the card's deltas as plain
		/// integer additions, while the skill fields go through TT.AddToFinNum. AthleticCondition
		/// therefore moves only in whole steps. Robustness takes the card's
		/// RobustnessLikelihoodDelta.
		/// </summary>
		public void SuccessfullyApplyCard(CardType card)
		{
			DominanceBonus += (int)card.DominanceBonusIfSucceeds;
			AthleticCondition += (int)card.AthleticConditionDelta;
			Karma += (int)card.KarmaLevelDelta;
			Chaos += (int)card.ChaosLevelDelta;
			PassingSkill = TT.AddToFinNum(PassingSkill, card.PassingSkillDelta);
			TechnicalSkill = TT.AddToFinNum(TechnicalSkill, card.TechnicalSkillDelta);
			TacticalSkill = TT.AddToFinNum(TacticalSkill, card.TacticalSkillDelta);
			Stamina = TT.AddToFinNum(Stamina, card.StaminaDelta);
			Aerial = TT.AddToFinNum(Aerial, card.AerialDelta);
			Attack = TT.AddToFinNum(Attack, card.AttackDelta);
			Midfield = TT.AddToFinNum(Midfield, card.MidfieldDelta);
			Defense = TT.AddToFinNum(Defense, card.DefenseDelta);
			Goalkeeping = TT.AddToFinNum(Goalkeeping, card.GoalkeepingDelta);
			FreeKickPenalty = TT.AddToFinNum(FreeKickPenalty, card.FreeKickPenaltyDelta);
			TeamHarmony = TT.AddToFinNum(TeamHarmony, card.TeamHarmonyDelta);
			Robustness = TT.AddToFinNum(Robustness, card.RobustnessLikelihoodDelta);
		}
	}
}
