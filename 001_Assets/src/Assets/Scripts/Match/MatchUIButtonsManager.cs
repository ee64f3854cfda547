/*
 * Holds the player's four match buttons: it disables or hides them while events play and gives
 * them back, labelled for the next choice. Setup disables them and sets the starting labels.
 * DoRestore reads the running state's possession to pick the labels, shows all four, allows Risk
 * and Special only when the state permits, and sets the ball animation for the kind of choice.
 */
using OL;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FootballDrama
{
    /// <summary>The player's match buttons: control, risk, a card, the action's detail.</summary>
    public class MatchUIButtonsManager : MonoBehaviour
    {
        public static MatchUIButtonsManager I;

        public Button Control;
        public Button Risk;
        public Button Special;
        public Button Detail;
        public TextMeshProUGUI ControlText;
        public TextMeshProUGUI RiskText;

        void Awake()
        {
            I = this;
        }

        public void Setup()
        {
            // false keeps the buttons visible but not clickable until DoRestore runs.
            TurnPlayerButtonsOff(false);
            ControlText.text = I18n.T("BUTTON_CONTROL");
            RiskText.text = I18n.T("BUTTON_RISK");
        }

        /// <summary>No choice can be made while events are shown; hide also takes the buttons off the screen.</summary>
        public void TurnPlayerButtonsOff(bool hide)
        {
            foreach (var b in new[] {Control, Risk, Special, Detail})
            {
                b.interactable = false;
                if (hide) b.gameObject.SetActive(false);
            }
        }

        /// <summary>Gives the buttons back for the next choice, named after the ball's state.</summary>
        public void DoRestore(TheMatchRunningState RS)
        {
            var state = RS.GetPossessionState();
            var shooting = TheMatch.IsShooting(state);
            // When defending, the two buttons become mark and tackle. When attacking in a shooting
            // state, they become team play and hero.
            if (!RS.CalcHasPossession)
            {
                ControlText.text = I18n.T("BUTTON_MARK");
                RiskText.text = I18n.T("BUTTON_TACKLE");
            }
            else
            {
                ControlText.text = I18n.T(shooting ? "BUTTON_TEAM" : "BUTTON_CONTROL");
                RiskText.text = I18n.T(shooting ? "BUTTON_HERO" : "BUTTON_RISK");
            }
            foreach (var b in new[] {Control, Risk, Special, Detail})
                b.gameObject.SetActive(true);
            Control.interactable = true;
            Detail.interactable = true;
            // Special is usable only while the deck holds more cards than those already played
            // plus those still waiting to take effect. For example, a deck of 5 with 2 played and
            // 1 pending gives 5 > 3, so it is enabled.
            Risk.interactable = !RS.RiskIsBlocked();
            Special.interactable = RS.CalcesterGameDeck.Count > RS.CardsPlayedInThisSession.Count + RS.CoachPendingMoves.Count;

            // Falls back to the manoeuvre animation for any state not listed below.
            var animation = BallAnimationManager.AnimationState.CHOOSE_MANOUVRE;
            if (state == TheMatchRunningState.PossState.INITIATIVE) animation = BallAnimationManager.AnimationState.PICK_SHOT;
            else if (state == TheMatchRunningState.PossState.PENALTY) animation = BallAnimationManager.AnimationState.PICK_PENALTY;
            else if (state == TheMatchRunningState.PossState.FREE_KICK) animation = BallAnimationManager.AnimationState.PICK_FREE_KICK;
            else if (state == TheMatchRunningState.PossState.SIDE_ATTACK) animation = BallAnimationManager.AnimationState.PICK_SIDE_ATTACK;
            BallAnimationManager.I.SetAnimationTo(animation);
        }
    }
}
