/*
 * Turns finished matches into ClassifiedGame records and later picks standout games from them.
 * ClassifyMatch runs once per match and appends a record to the shared static ClassifiedMatches
 * list, which must already be assigned before the first call. SetupDialogue then sorts copies of
 * that list by several scores and writes the Result string of each chosen game into its own OutVar
 * slot. ClassifiedGame holds the raw numbers and derives the Unlikelyhood, Guidance and Woods
 * scores used for ranking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Outspoken;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace FootballDrama
{
    public static class MemorableMatchesManager
    {
        public static List<ClassifiedGame> ClassifiedMatches;

        public static void ClassifyMatch(TheMatchRunningState RS)
        {
            ClassifiedGame classifiedMatch = new ClassifiedGame();

            classifiedMatch.Result = RS.CurrentMatch.Result();
            // Positive when the Calc side scored more: 3 goals to 1 gives a GoalDelta of 2.
            classifiedMatch.GoalDelta = RS.CalcScore() - RS.CurrentMatch.OpponentScore();
            classifiedMatch.Points = (int)RS.CurrentMatch.CalcResult();
            classifiedMatch.CalcPower = RS.Calc.MatchStatePersistent.TotalScore();
            classifiedMatch.OppPower = RS.Opposition.MatchStatePersistent.TotalScore();
            classifiedMatch.CalcWoods = RS.CalcLocalMatchState.NumberOfWoods;
            classifiedMatch.OppWoods = RS.OppLocalMatchState.NumberOfWoods;
            classifiedMatch.SuccessfullCards = RS.CurrentMatch.NumberOfCalcCardsPlayedSuccess;
            classifiedMatch.FailedCards = RS.CurrentMatch.NumberOfCalcCardsPlayedFailure;
            
            ClassifiedMatches.Add(classifiedMatch);
        }

        
        public static void SetupDialogue()
        {
            // Expects at least one classified match, since every category reads index 0. termsUsed
            // collects the picks so later categories can avoid repeating an earlier game.
            List<ClassifiedGame> termsUsed = new List<ClassifiedGame>();
            
            List<ClassifiedGame> byGoalDelta = new List<ClassifiedGame>(ClassifiedMatches);
            byGoalDelta.Sort((x, y) => y.GoalDelta - x.GoalDelta);
            ClassifiedGame best = byGoalDelta[0];
            termsUsed.Add(best);
            OutVar.SpecialIncomingStringValueFive = best.Result;
            
            var byWorstGoalDelta = new List<ClassifiedGame>(ClassifiedMatches);
            // Ascending order puts the heaviest defeat first. Worst is not checked against
            // termsUsed, so with a single match, best and worst are the same game.
            byWorstGoalDelta.Sort((x, y) => x.GoalDelta - y.GoalDelta);
            ClassifiedGame worst = byWorstGoalDelta[0];
            termsUsed.Add(worst);
            OutVar.SpecialIncomingStringValueSix = worst.Result;
            
            
            var byUnlikelyhood = new List<ClassifiedGame>(ClassifiedMatches);
            byUnlikelyhood.Sort((x, y) => y.Unlikelyhood() - x.Unlikelyhood());
            var mostUnlikely = byUnlikelyhood[0];
            // Only the top entry is swapped for the runner-up. If the runner-up was also picked
            // earlier, it is still used.
            if (termsUsed.Contains(mostUnlikely) & (byUnlikelyhood.Count > 1))
                mostUnlikely = byUnlikelyhood[1];
            
            termsUsed.Add(mostUnlikely);
            OutVar.SpecialIncomingStringValueTwo = mostUnlikely.Result;
            
            
            var byGuidance = new List<ClassifiedGame>(ClassifiedMatches);
            byGuidance.Sort((x, y) => y.Guidance() - x.Guidance());
            var mostGuidance = byGuidance[0];
            if (termsUsed.Contains(mostGuidance) && (byGuidance.Count > 1))
                mostGuidance = byGuidance[1];

            termsUsed.Add(mostGuidance);
            OutVar.SpecialIncomingStringValueThree = mostGuidance.Result;
            
            var byWoods = new List<ClassifiedGame>(ClassifiedMatches);
            byWoods.Sort((x, y) => y.Woods() - x.Woods());
            var mostWoods = byWoods[0];
            if (termsUsed.Contains(mostWoods) && (byWoods.Count > 1))
                mostWoods = byWoods[1];
            
            termsUsed.Add(mostWoods);
            OutVar.SpecialIncomingStringValueFour = mostWoods.Result;
        }
        
        
    }

    public class ClassifiedGame
    {
        
        public string Result;
        public int Points;
        public int GoalDelta;
        public int SuccessfullCards;
        public int FailedCards;
        public int CalcPower;
        public int OppPower;

        public int CalcWoods;
        public int OppWoods;
        
        private int CompareByGoalDelta(System.Object obj)
        {
            ClassifiedGame other = (ClassifiedGame)obj;
            
            return GoalDelta - other.GoalDelta;
        }

        /// <summary>
        /// Rewards beating a stronger side. With GoalDelta 1, OppPower 50 and CalcPower 40 the
        /// score is 3 + 10 = 13, while the same win against a side of power 30 gives 3 - 10 = -7.
        /// </summary>
        public int Unlikelyhood()
        {
            // subsumes goal delta and intial power delta
            return GoalDelta * 3 + (OppPower - CalcPower);
        }
        
        /// <summary>
        /// A successful card weighs three times a failed one: 2 successes and 1 failure give 7.
        /// </summary>
        public int Guidance()
        {
            return SuccessfullCards * 3 + FailedCards;
        }

        public int Woods()
        {
            return CalcWoods + OppWoods;
        }
    }
}
