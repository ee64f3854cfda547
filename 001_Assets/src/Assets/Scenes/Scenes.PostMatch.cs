/*
 * Builds the post-match scene with a title, a score, the shared results and standings panels and a
 * Continue button. The button is created with an empty caption and its label is kept so the
 * manager can set the text. Each panel-switch button then gets a downward navigation link to
 * Continue.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FootballDrama
{
    public static partial class Scenes
    {
        public static void PostMatch()
        {
            Transform canvas = Canvas("PostMatchCanvas");
            Component<FVSceneManager>(canvas, "FVSceneManager");
            PostMatchSceneManager postMatch = Component<PostMatchSceneManager>(canvas, "PostMatchSceneManager");
            postMatch.Title = Text(canvas, "Title");
            postMatch.ScoreText = Text(canvas, "Score");
            AddResultsAndStandings(canvas, null);
            postMatch.ContinueButton = Button(canvas, "Continue", "", postMatch.Continue);
            postMatch.ContinueText = Label(postMatch.ContinueButton);
            // Unity's Navigation is a struct, so it is copied, changed and assigned back; without
            // the assignment the new down link would be lost.
            foreach (string toOtherPanel in new[] { "ResultsPanel/GoToStandings", "StandingsPanel/GoToResults" })
            {
                // These paths must exist under the canvas after AddResultsAndStandings, or Find
                // returns null and the call throws.
                Selectable button = canvas.Find("ResultsAndStandings/" + toOtherPanel).GetComponent<Selectable>();
                Navigation down = button.navigation;
                down.selectOnDown = postMatch.ContinueButton;
                button.navigation = down;
            }
            GoLive();
        }
    }
}
