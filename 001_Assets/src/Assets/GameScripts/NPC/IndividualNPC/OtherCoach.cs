/*
 * Opposing-coach actor that resets its relationship value before each dialogue. It then publishes
 * the latest match result, Rocco's relationship with that match's opponent coach, and that coach's
 * name. With no completed match it falls back to a random result and fixed values.
 */
using DG.Outspoken;
using static OL.TT;
using UnityEngine;

namespace FootballDrama
{
    public class OtherCoach : NPC
    {
        public override void Setup()
        {
            BasicSetup();
        }

        public override void DialogueSetupCall()
        {
            RelationshipWithCoach = RelativeFinNum.Zero;

            Match latestMatch = FVManager.I().LatestCompletedCalcMatch;

            // pretend result - it is not correct actually 
            Match.ResultType result;
            if(latestMatch != null)
            {
                result = latestMatch.CalcResult();
            }
            else
            {
                // Random.Range with ints excludes the upper bound, so this picks one of the result
                // values 0, 1 or 2.
                result = (Match.ResultType) Random.Range(0, 3);
            }
            OutVar.SwitchIncoming = (int) result;

            if(latestMatch != null)
            {
                FinNum relationship;
                // A relationship stored for this opponent ID wins; otherwise the opponent club's
                // TrainerCharacter is cast to a FinNum and used instead.
                if(FVI.Rocco.RelationshipWithOtherCoachesState.ContainsKey(latestMatch.Opponent().ID))
                {
                    relationship = FVI.Rocco.RelationshipWithOtherCoachesState[latestMatch.Opponent().ID];
                }
                else
                {
                    relationship = (FinNum) latestMatch.Opponent().TrainerCharacter;
                }

                OutVar.SwitchIncomingTwo = (int) relationship;

                OutVar.SpecialIncomingStringValue = latestMatch.Opponent().Trainer;
            }
            else
            {
                OutVar.SwitchIncomingTwo = 2; // ambiguos
                OutVar.SpecialIncomingStringValue = "Liedholm";
            }
        }

        public override void DialogueEndedCall()
        {
            
        }
    }
}
