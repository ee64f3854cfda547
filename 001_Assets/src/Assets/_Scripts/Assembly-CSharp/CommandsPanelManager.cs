/*
 * Fills the button captions of two parallel command panels, one laid out for two inputs and one
 * for a single input, with translated text.
 */
using OL;
using TMPro;
using UnityEngine;

namespace FootballDrama
{
    public class CommandsPanelManager : MonoBehaviour
    {

       [Header("Command panel for two inputs")]
       public TextMeshProUGUI CommandsTxt;
       public TextMeshProUGUI ControlTxt;
       public TextMeshProUGUI RiskTxt;
       public TextMeshProUGUI DeckTxt;
       public TextMeshProUGUI MatchDetailsTxt;
       public TextMeshProUGUI HomeDetailsTxt;
       public TextMeshProUGUI VisitorsDetailsTxt;
       public TextMeshProUGUI SpeedUpTxt;

       [Header("Command panel for one input")]
       public TextMeshProUGUI CommandsTxtOW;
       public TextMeshProUGUI ControlTxtOW;
       public TextMeshProUGUI RiskTxtOW;
       public TextMeshProUGUI DeckTxtOW;
       public TextMeshProUGUI MatchDetailsTxtOW;
       public TextMeshProUGUI HomeDetailsTxtOW;
       public TextMeshProUGUI VisitorsDetailsTxtOW;
       public TextMeshProUGUI SpeedUpTxtOW;

        /// <summary>
        /// Writes each I18n key to both panels so that either one shows the same captions. All
        /// sixteen label fields must be assigned, because each one is written without a null check.
        /// The texts change only when this runs, so it has to run again after the language changes.
        /// </summary>
        public void TranslateButtons()
        {
            CommandsTxt.text = I18n.T("COMMANDS");
            CommandsTxtOW.text = I18n.T("COMMANDS");

            ControlTxt.text = I18n.T("BUTTON_CONTROL");
            ControlTxtOW.text = I18n.T("BUTTON_CONTROL");

            RiskTxt.text = I18n.T("BUTTON_RISK");
            RiskTxtOW.text = I18n.T("BUTTON_RISK");

            DeckTxt.text = I18n.T("BUTTON_DECK");
            DeckTxtOW.text = I18n.T("BUTTON_DECK");

            MatchDetailsTxt.text = I18n.T("BUTTON_MATCH_DETAILS");
            MatchDetailsTxtOW.text = I18n.T("BUTTON_MATCH_DETAILS");

            HomeDetailsTxt.text = I18n.T("BUTTON_HOME_DETAILS");
            HomeDetailsTxtOW.text = I18n.T("BUTTON_HOME_DETAILS");

            VisitorsDetailsTxt.text = I18n.T("BUTTON_VISITORS_DETAILS");
            VisitorsDetailsTxtOW.text = I18n.T("BUTTON_VISITORS_DETAILS");

            SpeedUpTxt.text = I18n.T("BUTTON_SPEED_UP");
            SpeedUpTxtOW.text = I18n.T("BUTTON_SPEED_UP");
        }
    }
}
