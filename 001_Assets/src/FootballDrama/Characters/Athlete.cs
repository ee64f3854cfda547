/*
 * Holds one footballer's match data: the NPC it belongs to, shirt number, general and tactical
 * position, skill and stamina values as FinNum, and a condition state. Marked Serializable so it
 * can be stored inside other serialized objects.
 */
using System;

namespace FootballDrama
{
	[Serializable]
	public class Athlete
	{

		public NPC Character;
		public string ShirtNumber;
		public PlayerStrategicRole GeneralRole;
		public PlayerTacticalRole Role;
		public OL.TT.FinNum TechnicalSkill;
		public OL.TT.FinNum GameVision;
		public OL.TT.FinNum MaxStamina;
		public AthleticalState CurrentAthleticalState;
		public OL.TT.FinNum CurrentStamina;
		public OL.TT.FinNum LevelOfInjury;

		public enum PlayerStrategicRole
		{
			GOALKEEPER,
			DEFENDER,
			MIDFIELDER,
			FORWARD
		}

		public enum PlayerTacticalRole
		{
			GOALKEEPER,
			LEFT_BACK,
			CENTRE_HALF_BACK,
			LIBERO,
			RIGHT_BACK,
			DEFENSIVE_MIDFIELDER,
			CENTRAL_MIDFIELDER,
			ATTACKING_MIDFIELDER,
			LEFT_WINGER,
			STRIKER,
			RIGHT_WINGER
		}

		public enum AthleticalState
		{
			PERFECT_FORM,
			MEDIUM,
			TIRED,
			INJURED_LIGHT,
			INJURED_SEVERELY
		}
	}
}
