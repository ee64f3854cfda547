/*
 * Shows a panel explaining the current match situation: the possession state, or defence when the
 * calc side does not have the ball, along with both teams' last computed total power. Each call to
 * OpenOrClose switches the panel between shown and hidden. In the HD version, input is moved to
 * the team-detail button while the panel is open and back to match input when it closes.
 */
using OL;
using TMPro;
using UnityEngine;

namespace FootballDrama
{
    /// <summary>Explains the choice the player is about to make and the teams' powers.</summary>
    public class MatchActionDetailManager : MonoBehaviour
    {
        public static MatchActionDetailManager I;

        public CanvasGroup Panel;
        public TextMeshProUGUI Text;

        void Awake()
        {
            I = this;
            // Starts hidden and transparent, so the first OpenOrClose opens it with a fade.
            Panel.alpha = 0f;
            Panel.gameObject.SetActive(false);
        }

        public void OpenOrClose()
        {
            if (Panel.gameObject.activeSelf)
            {
                Close();
                return;
            }
            var RS = TheMatch.I.RS;
            // The text key comes from the name of the possession state, or from DEFENCE when the
            // calc side does not have the ball.
            Text.text = I18n.T("ACTION_DETAIL_" + (RS.CalcHasPossession ? RS.GetPossessionState().ToString() : "DEFENCE"))
                        + "\n" + I18n.T("MATCH_POWER") + " " + RS.LastComputedTotalPowerCalc + " - " + RS.LastComputedTotalPowerOpp;
            Panel.gameObject.SetActive(true);
            TT.FadeInCallback(Panel, FVManager.I().UISettings.FadeFast);
            if (FVManager.I().IsHDVersion)
                FindObjectOfType<MatchReportInput>().PushBtnTeamDetail();
        }

        public void Close()
        {
            // Calling Close on a hidden panel does nothing, so it is harmless to call more than
            // once. The panel hides at once, without a fade.
            if (!Panel.gameObject.activeSelf) return;
            Panel.gameObject.SetActive(false);
            if (FVManager.I().IsHDVersion)
                FindObjectOfType<MatchReportInput>().SwitchToMatchInput();
        }
    }
}
