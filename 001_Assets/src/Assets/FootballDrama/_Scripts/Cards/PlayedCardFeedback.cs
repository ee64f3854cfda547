/*
 * Shows a simpler card-feedback panel. An intro fades in and then out, after which sixteen named
 * card properties are checked and only the non-zero ones are shown, each pulsing in one second
 * after the previous one. The panel fades out eight seconds after the wait that precedes the intro
 * fade-out, however many rows there are.
 */
using DG.DeAudio;
using DG.DeExtensions;
using DG.DeInspektor.Attributes;
using DG.Tweening;
using OL;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FootballDrama
{
    public class PlayedCardFeedback : MonoBehaviour {

        #region Scene references
        [DeHeader("Feedback", "FFFFFFFF", "4C7353FF", FontStyle.Bold, 11)]
        [SerializeField,DeEmptyAlert] 
        CanvasGroup FeedbackPanel;
        [SerializeField, DeEmptyAlert] 
        CanvasGroup FeedbackIntro;
        [SerializeField, DeEmptyAlert] 
        RectTransform FeedbackEffectsRoot;

        #endregion


       
        /// <summary>
        /// delay starts at 1 and CheckPanel increments it before scheduling, so the first non-zero
        /// row pulses 2 s after the intro fade completes, the next at 3 s, and so on.
        /// </summary>
        public void ShowFeedback( CardType currentCard) {

            GlobalUISettings UI = FVManager.I().UISettings;
           
            FeedbackIntro.gameObject.SetActive(true);
            FeedbackIntro.alpha = 1;

            var delay = 1f;

            FeedbackPanel.FadeInCallback( UI.FadeFast, () =>
            {
                DOVirtual.DelayedCall (UI.FadeFast, () => {
                    FeedbackIntro.FadeOut (UI.FadeFast, () => {
                        CheckPanel (ref delay, "DominanceBonusIfSucceeds", currentCard.DominanceBonusIfSucceeds);
                        CheckPanel (ref delay, "PassingSkillDelta", currentCard.PassingSkillDelta);
                        CheckPanel (ref delay, "AthleticConditionDelta", currentCard.AthleticConditionDelta);
                        CheckPanel (ref delay, "KarmaLevelDelta", currentCard.KarmaLevelDelta);
                        CheckPanel (ref delay, "ChaosLevelDelta", currentCard.ChaosLevelDelta);
                        CheckPanel (ref delay, "TechnicalSkillDelta", currentCard.TechnicalSkillDelta);
                        CheckPanel (ref delay, "TacticalSkillDelta", currentCard.TacticalSkillDelta);
                        CheckPanel (ref delay, "StaminaDelta", currentCard.StaminaDelta);
                        CheckPanel (ref delay, "AerialDelta", currentCard.AerialDelta);
                        CheckPanel (ref delay, "AttackDelta", currentCard.AttackDelta);
                        CheckPanel (ref delay, "MidfieldDelta", currentCard.MidfieldDelta);
                        CheckPanel (ref delay, "DefenseDelta", currentCard.DefenseDelta);
                        CheckPanel (ref delay, "GoalkeepingDelta", currentCard.GoalkeepingDelta);
                        CheckPanel (ref delay, "FreeKickPenaltyDelta", currentCard.FreeKickPenaltyDelta);
                        CheckPanel (ref delay, "TeamHarmonyDelta", currentCard.TeamHarmonyDelta);
                        CheckPanel (ref delay, "RobustnessLikelihoodDelta", currentCard.RobustnessLikelihoodDelta) ;

                    });
                    // This timer starts when the intro starts fading out, not after the rows have
                    // shown.
                    DOVirtual.DelayedCall (8f, () => {
                        FeedbackPanel.FadeOut (UI.FadeFast);
                    }, true);
                }, true);
            });
        }

        /// <summary>
        /// Finds the row by GameObject name under FeedbackEffectsRoot, so objectName must equal a
        /// child's name; the same name forms the localisation key.
        /// </summary>
        void CheckPanel(ref float delay, string objectName, TT.RelativeFinNum change)
        {
            GlobalUISettings UI = FVManager.I().UISettings;

            Transform row = FeedbackEffectsRoot.Search (objectName);
            TextMeshProUGUI label = row.gameObject.FindGameObjectChildWithTag ("CardFeedback/Label").GetComponent<TextMeshProUGUI> ();
            TextMeshProUGUI value = row.gameObject.FindGameObjectChildWithTag ("CardFeedback/Value").GetComponent<TextMeshProUGUI> ();

            label.text = I18n.T("CARD_FEEDBACK_LABEL_" + objectName);

            var rootCG = row.GetComponent<CanvasGroup> ();

            // Zero changes hide the row and leave delay unchanged, so the rows that are shown stay
            // one second apart. Positive values get a '+': 2 shows '+2' and -3 shows '-3'.
            if ((int)change != 0) {
                rootCG.gameObject.SetActive (true);
                delay++;
                value.text = (int) change > 0 ? "" + '+' + (int)change : "" + (int)change;
                DOVirtual.DelayedCall (delay, () => {
                    // Three yoyo loops fade in, out and in again, so the row ends visible.
                    rootCG.DOFade (1, UI.FadeFast).SetLoops(3, LoopType.Yoyo);
                }, true);
            } else
            { 
                rootCG.gameObject.SetActive (false);
            }
        }
    }
}
