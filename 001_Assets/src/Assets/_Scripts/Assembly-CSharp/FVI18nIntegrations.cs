/*
 * Replaces match placeholders in text that is already translated, using the latest completed match
 * or, if there is none, the current one.
 */
using OL;
using UnityEngine;

namespace FootballDrama
{
    public static class FVI18nIntegrations
    {
        public static string AfterMatchT(string alreadyTranslatedText)
        {
            var fv = FVManager.I();
            var latestMatch = fv.LatestCompletedCalcMatch;
            if (latestMatch == null) latestMatch = TheMatch.I.RS.CurrentMatch;
            alreadyTranslatedText = alreadyTranslatedText.Replace("CALC_COACH", "<b>" + fv.Rocco.GetName() + "</b>");
            alreadyTranslatedText = alreadyTranslatedText.Replace("OPPONENT_COACH", "<b>" + latestMatch.Opponent().Trainer + "</b>");
            // Uses the absolute goal difference, so 1-3 and 3-1 both give 2; the coach names above
            // are wrapped in bold tags.
            alreadyTranslatedText = alreadyTranslatedText.Replace("GOAL_PASSIVE", Mathf.Abs(latestMatch.CalcScore() - latestMatch.OpponentScore()).ToString());
            alreadyTranslatedText = alreadyTranslatedText.Replace("OPPONENTS", latestMatch.Opponent().DisplayName);
            return alreadyTranslatedText;
        }
    }
}
