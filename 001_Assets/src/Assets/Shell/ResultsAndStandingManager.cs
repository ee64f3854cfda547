using System.Collections.Generic;
using System.Text;
using OL;
using TMPro;
using UnityEngine;

namespace FootballDrama
{
    /// <summary>
    /// The results of a week of the championship and the standings, opened from the story state's week grid.
    /// </summary>
    public class ResultsAndStandingManager : MonoBehaviour
    {
        public CanvasGroup ResultsPanel;
        public TextMeshProUGUI ResultsTitle;
        public TextMeshProUGUI ResultsText;
        public TextMeshProUGUI ToStandingsLabel;
        public CanvasGroup StandingsPanel;
        public TextMeshProUGUI StandingsTitle;
        public TextMeshProUGUI StandingsText;
        public TextMeshProUGUI ToResultsLabel;
        public WeekButtonManager Weeks;

        public static ResultsAndStandingManager I;

        int atWeek = 1;

        void Awake()
        {
            I = this;
            Show(ResultsPanel, false);
            Show(StandingsPanel, false);
        }

        public void OpenResultsAtWeek(int week)
        {
            FVManager fvm = FVManager.I();
            int weeks = fvm.AllFixtures.Count;
            // Clamping makes stepping past the ends reopen the edge week: on week 1, PreviousWeek
            // asks for 0 and shows week 1 again.
            atWeek = Mathf.Clamp(week, 1, weeks);
            ResultsTitle.text = I18n.T("WEEK") + " " + atWeek;
            ToStandingsLabel.text = I18n.T("STANDINGS");
            StringBuilder text = new StringBuilder();
            List<ClubInstance.ClubName[]> round = fvm.AllFixtures[atWeek - 1];
            for (int i = 0; i < round.Count; i++)
            {
                Match played = fvm.PlayedMatches[atWeek - 1, i];
                // An unplayed fixture shows a dash, so lines read "Home  2 - 1  Away" or "Home  -
                // Away".
                string score = played != null ? played.HomeScore + " - " + played.VisitorsScore : "-";
                text.AppendLine(ClubName(round[i][0]) + "  " + score + "  " + ClubName(round[i][1]));
            }
            // TrimEnd drops the newline that AppendLine leaves after the last line.
            ResultsText.text = text.ToString().TrimEnd();
            if (Weeks != null)
            {
                // The arrows are disabled at the edge weeks, where a step would only reopen the
                // same week.
                Weeks.PrevWeekBtn.interactable = atWeek > 1;
                Weeks.NextWeekBtn.interactable = atWeek < weeks;
            }
            Show(StandingsPanel, false);
            Show(ResultsPanel, true);
        }

        public void PreviousWeek()
        {
            OpenResultsAtWeek(atWeek - 1);
        }

        public void NextWeek()
        {
            OpenResultsAtWeek(atWeek + 1);
        }

        public void CloseResults()
        {
            Show(ResultsPanel, false);
            if (Weeks != null)
                Weeks.SwitchToStoryState();
        }

        public void OpenStandings()
        {
            StandingsTitle.text = I18n.T("STANDINGS");
            ToResultsLabel.text = I18n.T("RESULTS");
            StringBuilder text = new StringBuilder();
            foreach (ChampionshipGenerator.Standing standing in ChampionshipGenerator.CurrentStandings())
            {
                // A row reads, for example, "1. Name  10 pt  3-1-0  8:2": position, points,
                // won-drawn-lost, then goals scored and conceded.
                text.AppendLine(standing.Position + ". " + ClubName(standing.Name) + "  " + standing.Points + " pt  "
                    + standing.Won + "-" + standing.Draw + "-" + standing.Lost + "  " + standing.GoalsScored + ":" + standing.GoalsConceded);
            }
            StandingsText.text = text.ToString().TrimEnd();
            Show(ResultsPanel, false);
            Show(StandingsPanel, true);
        }

        /// <summary>From the standings back to the results of the week seen last</summary>
        public void BackToResults()
        {
            OpenResultsAtWeek(atWeek);
            if (Weeks != null)
                Weeks.SwitchToResults();
        }

        static string ClubName(ClubInstance.ClubName club)
        {
            ClubInstance instance;
            // Uses the display name when the instance table exists and holds the club, otherwise
            // the enum name.
            return ClubInstance.ClubInstances != null && ClubInstance.ClubInstances.TryGetValue(club, out instance) ? instance.DisplayName : club.ToString();
        }

        static void Show(CanvasGroup panel, bool show)
        {
            // Alpha and active state change together, so a hidden panel neither shows nor receives
            // UI events.
            panel.alpha = show ? 1 : 0;
            panel.gameObject.SetActive(show);
        }
    }
}
