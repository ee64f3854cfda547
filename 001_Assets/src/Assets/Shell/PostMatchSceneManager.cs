/*
 * Drives the results screen after a match. Start fills in the week title and Calchester's score,
 * opens that week's results, subscribes to the shared input events and focuses the Continue button
 * under the RESULTS context. Input then moves focus, clicks the focused button or steps through
 * weeks, and Continue ends the story step once. A static helper builds Calchester's result when a
 * debug jump skips the match.
 */
using DG.Tweening;
using InputManager;
using OL;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FootballDrama
{
    /// <summary>
    /// The PostMatch scene: Calchester's result, the week's other results and the standings, then the next story step.
    /// </summary>
    public class PostMatchSceneManager : MonoBehaviour
    {
        public TextMeshProUGUI Title;
        public TextMeshProUGUI ScoreText;
        public TextMeshProUGUI ContinueText;
        public Button ContinueButton;

        bool leaving;

        void Start()
        {
            FVManager fvm = FVManager.I();
            Title.text = I18n.T("WEEK") + " " + fvm.AtChampionshipWeek;
            ScoreText.text = fvm.LatestCompletedCalcMatch != null ? fvm.LatestCompletedCalcMatch.Result() : "";
            ContinueText.text = I18n.T("CONTINUE");
            ResultsAndStandingManager.I.OpenResultsAtWeek(fvm.AtChampionshipWeek);
            InputCollectRemapRaise.I.GameEvent += ReceiveInput;
            InputCollectRemapRaise.I.SetContext(InputContext.RESULTS, ContinueButton.transform);
            // Input stays blocked for the first second of the scene.
            InputCollectRemapRaise.I.SlowDownInput(1f);
        }

        void OnDestroy()
        {
            // The input singleton may already be destroyed when this scene unloads, so the check
            // avoids touching it.
            if (InputCollectRemapRaise.I != null)
                InputCollectRemapRaise.I.GameEvent -= ReceiveInput;
        }

        void ReceiveInput(InputAction inputAction, int direction)
        {
            switch (inputAction)
            {
                case InputAction.FIRE:
                    Transform focused = InputCollectRemapRaise.I.GetFocused();
                    Button button = focused != null ? focused.GetComponent<Button>() : null;
                    // Only an interactable, active Button reacts; a focus on anything else does
                    // nothing.
                    if (button != null && button.interactable && button.gameObject.activeInHierarchy)
                        button.onClick.Invoke();
                    break;
                case InputAction.UP:
                case InputAction.DOWN:
                    // Loops at the ends and skips non-interactable selectables.
                    InputCollectRemapRaise.I.FocusNextByMapVertical(direction, true, false);
                    break;
                case InputAction.LEFT:
                    ResultsAndStandingManager.I.PreviousWeek();
                    break;
                case InputAction.RIGHT:
                    ResultsAndStandingManager.I.NextWeek();
                    break;
            }
        }

        public void Continue()
        {
            // Guards against a second press advancing the story twice before the scene changes.
            if (leaving)
                return;
            leaving = true;
            ContinueButton.interactable = false;
            PlotManager.EndCurrentSetNextStoryStepAndChangeScene();
        }

        /// <summary>When a debug jump skips the match: the jumped match's result and the week's other results</summary>
        public static void JumpedMatchFixForDebug()
        {
            FVManager fvm = FVManager.I();
            // Weeks are 1-based, so week 3 reads AllFixtures[2]; only fixtures with Calchester on
            // either side are used.
            foreach (ClubInstance.ClubName[] fixture in fvm.AllFixtures[fvm.AtChampionshipWeek - 1])
            {
                bool calcHome = fixture[0] == ClubInstance.ClubName.Calchester_Assembled;
                if (!calcHome && fixture[1] != ClubInstance.ClubName.Calchester_Assembled)
                    continue;
                // Random.Range with ints excludes the maximum, so each side scores 0 to 3 unless a
                // jump result forces 2-0 or 0-2.
                int calc = Random.Range(0, 4);
                int opponent = Random.Range(0, 4);
                if (fvm.DialogueJumpMatch == FVState.JumpedMatchResult.JUMP_WINNING)
                {
                    calc = 2;
                    opponent = 0;
                }
                else if (fvm.DialogueJumpMatch == FVState.JumpedMatchResult.JUMP_LOSING)
                {
                    calc = 0;
                    opponent = 2;
                }
                Match match = new Match();
                match.HomeID = fixture[0];
                match.VisitorsID = fixture[1];
                // Scores map back to sides: with Calchester away and JUMP_WINNING, HomeScore is 0
                // and VisitorsScore is 2.
                match.HomeScore = calcHome ? calc : opponent;
                match.VisitorsScore = calcHome ? opponent : calc;
                fvm.LatestCompletedCalcMatch = match;
            }
            ChampionshipGenerator.FillUpThisWeekMatches();
        }
    }
}
