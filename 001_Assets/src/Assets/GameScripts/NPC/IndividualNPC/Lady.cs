/*
 * Lady actor whose LoveState is set once by the player's dialogue choice and then fed back to
 * later dialogues as a two-way switch.
 */
using DG.Outspoken;
using OL;
using UnityEngine;

namespace FootballDrama
{
    public class Lady : NPC
    {
        public enum LoveState
        {
            NONE,
            NO_SEDUCTION,
            SEDUCTION,
            LOVERS,
            NON_LOVERS
        }

        public LoveState Love;

        public override void Setup()
        {
            BasicSetup();
            Love = LoveState.NONE;
        }

        public override void DialogueSetupCall()
        {
            OutVar.SpecialIncomingIntValue = 0;

            // NONE and NO_SEDUCTION both yield 0; SEDUCTION, LOVERS and NON_LOVERS yield 1.
            if(Love != LoveState.NONE)
            {
                if(Love == LoveState.NO_SEDUCTION)
                {
                    OutVar.SpecialIncomingIntValue = 0;
                }
                else
                {
                    OutVar.SpecialIncomingIntValue = 1;
                }
            }
        }

        public override void DialogueEndedCall()
        {
            if(Love == LoveState.NONE)
            {
                // Only the first completed dialogue sets the state. The chosen int maps by enum
                // order, so 1 becomes NO_SEDUCTION and 2 becomes SEDUCTION.
                Love = (LoveState) OutVar.SpecialFocusedIntValue;
            }
        }
    }
}
