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

            Match m = FVManager.I().LatestCompletedCalcMatch;

            // pretend result - it is not correct actually 
            Match.ResultType mr;
            if(m != null)
            {
                mr = m.CalcResult();
            }
            else
            {
                mr = (Match.ResultType) Random.Range(0, 3);
            }
            OutVar.SwitchIncoming = (int) mr;

            if(m != null)
            {
                FinNum relationship;
                if(FVI.Rocco.RelationshipWithOtherCoachesState.ContainsKey(m.Opponent().ID))
                {
                    relationship = FVI.Rocco.RelationshipWithOtherCoachesState[m.Opponent().ID];
                }
                else
                {
                    relationship = (FinNum) m.Opponent().TrainerCharacter;
                }

                OutVar.SwitchIncomingTwo = (int) relationship;

                OutVar.SpecialIncomingStringValue = m.Opponent().Trainer;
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
