/*
 * Holds the emulator's tuning values as an asset: time per unit of distance for keepers, players
 * and the ball, the delay after a shot resolves, kick reach and the ball collider's size.
 */
using UnityEngine;

namespace FootballDrama
{
    public class EmulatorConfiguration : ScriptableObject
    {
        /// <summary>The director configs' groups: a MatchEvent plays a config of its group.</summary>
        public enum ActionGroup
        {
            None,
            ENTER_FIELD_ATTACKERS,
            ENTER_FIELD_DEFENDERS,
            TEAM_SHOT,
            HERO_SHOT,
            CROSS_SHOT,
            FREE_KICK,
            PENALTY
        }

        public float GoalkeeperRunningRequiredTimePerUnit;
        /// <summary>
        /// Not serialized, so it is runtime state kept out of the asset; the keeper's dive in
        /// FieldActorPerformer uses this value, not the serialized one.
        /// </summary>
        [System.NonSerialized] public float GoalkeeperRunningRequiredTimePerUnitState;
        public float PlayerRunningRequiredTimePerUnit;
        public float BallRequiredTimePerUnit;
        public float DelayOnConclusion;
        public float DeltaBallKickable;
        public float BallColliderDiameter;
    }
}
