/*
 * Holds tuned match-simulation values as a ScriptableObject asset: pitch-movement chances, minimum
 * minute gaps between events, integer ranges and event probabilities. Most event probabilities
 * come in Production and Development pairs, each stored as its own serialized field. Each accessor
 * method reads FVManager.I().Production on every call and returns the matching field, so the value
 * used follows the flag at the moment of the call rather than a cached choice. The two goal-chance
 * floats are private, so they can only be reached through ChanceOfGoal().
 */
using UnityEngine;
using DG.DeInspektor.Attributes;

namespace FootballDrama
{
    public class EndogenousLikelyhoods : ScriptableObject
    {
        /// <summary>
        /// Pitch values are single floats with no Production and Development split, so callers read
        /// these public fields directly.
        /// </summary>
        [DeHeader("Pitch", "FFFFFFFF", "4C7353FF", FontStyle.Bold, 11)]
        [DeRange(0f, 1f)]
        public float ChanceToMoveFromMidFieldToCenterArea;

        [DeRange(0f, 1f)]
        public float RangeThatControlChangesArea;

        [DeRange(0f, 1f)]
        public float ChanceOfInitiativeFromSides;

        [DeRange(0f, 1f)]
        public float ChanceOfInitiativeFromAdvancedMidfield;

        /// <summary>
        /// These minute gaps have no inspector range, so any int, including zero or a negative
        /// value, can be set.
        /// </summary>
        [DeHeader("Event limits", "FFFFFFFF", "853629FF", FontStyle.Bold, 11)]
        public int MinMinsBetweenYellow;

        public int MinMinsBetweenPenalty;

        public int MinMinsBetweenFouls;

        /// <summary>
        /// These integer ranges are kept between 0 and 20 by their inspector range.
        /// </summary>
        [DeHeader("Event max ranges int", "FFFFFFFF", "853629FF", FontStyle.Bold, 11)]
        [DeRange(0, 20)] 
        public int PenaltyRedCardMaxRange;

        [DeRange(0, 20)]
        public int TackleFoulMaxRange;

        [DeRange(0, 20)]
        public int TackleFoulYellowMaxRange;

        [DeHeader("Event perc", "FFFFFFFF", "853629FF", FontStyle.Bold, 11)]
        [Space(10)]
        [DeRange(0f, 1f)]
        [SerializeField] private float ChanceOfGoalProduction;

        [DeRange(0f, 1f)]
        [SerializeField] private float ChanceOfGoalDevelopment;

        /// <summary>
        /// These are integer counterparts of the goal chance, set within 0 to 20 and read through
        /// ChanceOfGoalIntVsPersonality().
        /// </summary>
        [Space(10)]
        [DeRange(0, 20)]
        public int ChanceOfGoalIntVsPersonalityProduction;

        [DeRange(0, 20)]
        public int ChanceOfGoalIntVsPersonalityDevelopment;

        [Space(10)]
        [DeRange(0f, 1f)]
        public float BasicChanceOfPenaltyProduction;

        [DeRange(0f, 1f)]
        public float BasicChanceOfPenaltyDevelopment;

        [Space(10)]
        [DeRange(0f, 1f)]
        public float BasicChanceOfFreeKickWithGoalChanceProduction;
        
        [DeRange(0f, 1f)]
        public float BasicChanceOfFreeKickWithGoalChanceDevelopment;

        [Space(10)]
        [DeRange(0f, 1f)]
        public float ChanceOfLosingBallFromGoalkeeperKickProduction;

        [DeRange(0f, 1f)]
        public float ChanceOfLosingBallFromGoalkeeperKickDevelopment;

        [Space(10)]
        [DeRange(0f, 1f)]
        public float ChanceOfAttackKeepingControlAfterFailedShotProduction;

        [DeRange(0f, 1f)]
        public float ChanceOfAttackKeepingControlAfterFailedShotDevelopment;

        [Space(10)]
        [DeRange(0f, 1f)]
        public float ChanceOfAttackFailingBecauseOffsideProduction;

        [DeRange(0f, 1f)]
        public float ChanceOfAttackFailingBecauseOffsideDevelopment;

        /// <summary>
        /// Returns ChanceOfGoalProduction when the flag is true, else ChanceOfGoalDevelopment. For
        /// example, with values 0.3 and 0.8 and the flag false, the result is 0.8.
        /// </summary>
        public float ChanceOfGoal()
        {
            return (FVManager.I().Production) ? ChanceOfGoalProduction : ChanceOfGoalDevelopment;
        }

        /// <summary>
        /// Uses the same flag switch as ChanceOfGoal, but returns an int from the 0 to 20 range.
        /// </summary>
        public int ChanceOfGoalIntVsPersonality()
        {
            return (FVManager.I().Production) ? ChanceOfGoalIntVsPersonalityProduction : ChanceOfGoalIntVsPersonalityDevelopment;
        }

        public float BasicChanceOfPenalty()
        {
            return (FVManager.I().Production) ? BasicChanceOfPenaltyProduction : BasicChanceOfPenaltyDevelopment;
        }

        public float BasicChanceOfFreeKickWithGoalChance()
        {
            return (FVManager.I().Production) ? BasicChanceOfFreeKickWithGoalChanceProduction : BasicChanceOfFreeKickWithGoalChanceDevelopment;
        }

        public float ChanceOfLosingBallFromGoalkeeperKick()
        {
            return (FVManager.I().Production) ? ChanceOfLosingBallFromGoalkeeperKickProduction : ChanceOfLosingBallFromGoalkeeperKickDevelopment;
        }

        public float ChanceOfAttackKeepingControlAfterFailedShot()
        {
            return (FVManager.I().Production) ? ChanceOfAttackKeepingControlAfterFailedShotProduction : ChanceOfAttackKeepingControlAfterFailedShotDevelopment;
        }

        public float ChanceOfAttackFailingBecauseOffside()
        {
            return (FVManager.I().Production) ? ChanceOfAttackFailingBecauseOffsideProduction : ChanceOfAttackFailingBecauseOffsideDevelopment;
        }
    }
}
