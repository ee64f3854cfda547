using System.Collections.Generic;
using DG.Outspoken;
using OL;
using static OL.TT;
using UnityEngine;

namespace FootballDrama
{
    public class PressChoir : NPC
    {
        public override void Setup()
        {
            BasicSetup();
        }

        public IdImage GetDeclarationForWeek(int atWeek)
        {
            List<IdImage> convsplat = FVI.CardImages.GazzettinoReaction;
            return convsplat[Mathf.Min(convsplat.Count - 1, atWeek - 1)];
        }

        public override void DialogueSetupCall()
        {
            FVManager.I().Rocco.UpdateSituation();

            Match.ResultType mr;
            Match lmatch = FVManager.I().LatestCompletedCalcMatch;
            if(lmatch != null)
            {
                mr = lmatch.CalcResult();
                OutVar.SpecialIncomingIntValue = lmatch.NumberOfCalcCardsPlayedSuccess + lmatch.NumberOfCalcCardsPlayedFailure;
                OutVar.SpecialIncomingStringValue = lmatch.Opponent().DisplayName;
                OutVar.SpecialIncomingIntValueTwo = lmatch.CalcScore() - lmatch.OpponentScore();
            }
            else
            {
                mr = (Match.ResultType) Random.Range(0, 3);
            }
            OutVar.SwitchIncoming = (int) mr;

            OutVar.SwitchIncomingTwo = (int) FVManager.I().Rocco.CurrentChampionshipPhase;

            OutVar.SpecialIncomingIntValueFour = FVI.AtChampionshipWeek;

            OutVar.SpecialIncomingIntValueThree =
                ChampionshipGenerator.CurrentStandingOf(ClubInstance.ClubName.Calchester_Assembled).Position;

            if( OutVar.PressLadyQuestions == 0 && FVManager.I().Monica.Love != Lady.LoveState.NONE && BoolRND() )
            {
                OutVar.PressLadyQuestions = 1;
            }
            else if( OutVar.PressSilvioQuestions == 0 &&
                FVManager.I().Silvio.Corruption != Dealer.PoliceChiefCorruption.NONE && BoolRND() )
            {
                OutVar.PressSilvioQuestions = 1;
            }
            else if( OutVar.PressSplatterQuestions == 0 && FVManager.I().Splatter.FixedMatchOutcome != FifaPresident.FixedMatchResult.NONE )
            {
                OutVar.PressSplatterQuestions = 1;
            }
        }

        public override void DialogueEndedCall()
        {

        }
    }
}
