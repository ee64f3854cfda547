/*
 * Press actor that, before each press dialogue, loads dialogue variables: the latest match's
 * result, cards played, opponent name and goal difference, plus the championship phase, week and
 * league position. It also raises at most one new press question flag per call.
 * GetDeclarationForWeek picks the week's newspaper reaction image.
 */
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
            List<IdImage> reactions = FVI.CardImages.GazzettinoReaction;
            // atWeek counts from 1 and should be at least 1. Weeks past the end of the list reuse
            // the last image, so 10 images and week 14 give index 9.
            return reactions[Mathf.Min(reactions.Count - 1, atWeek - 1)];
        }

        public override void DialogueSetupCall()
        {
            FVManager.I().Rocco.UpdateSituation();

            Match.ResultType result;
            Match latestMatch = FVManager.I().LatestCompletedCalcMatch;
            if(latestMatch != null)
            {
                result = latestMatch.CalcResult();
                // Counts every card played, whether it succeeded or failed.
                OutVar.SpecialIncomingIntValue = latestMatch.NumberOfCalcCardsPlayedSuccess + latestMatch.NumberOfCalcCardsPlayedFailure;
                OutVar.SpecialIncomingStringValue = latestMatch.Opponent().DisplayName;
                // Our score minus the opponent's, so 3-1 gives 2 and 0-2 gives -2.
                OutVar.SpecialIncomingIntValueTwo = latestMatch.CalcScore() - latestMatch.OpponentScore();
            }
            else
            {
                result = (Match.ResultType) Random.Range(0, 3);
            }
            OutVar.SwitchIncoming = (int) result;

            OutVar.SwitchIncomingTwo = (int) FVManager.I().Rocco.CurrentChampionshipPhase;

            OutVar.SpecialIncomingIntValueFour = FVI.AtChampionshipWeek;

            OutVar.SpecialIncomingIntValueThree =
                ChampionshipGenerator.CurrentStandingOf(ClubInstance.ClubName.Calchester_Assembled).Position;

            // Flags are tried in the order Lady, Silvio, Splatter, and only one can be raised per
            // call. The first two also need BoolRND, so a lost roll moves on to the next flag. The
            // Splatter flag is raised as soon as an outcome is fixed.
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
