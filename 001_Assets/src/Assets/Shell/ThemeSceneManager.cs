/*
 * Plays the theme cards. Each key in ThemeKeys is translated and faded in, then replaced after
 * CardDuration seconds by a delayed call tagged with this component, and the last card ends the
 * scene. FIRE or CANCEL, or a debug jump outside production, ends it at once.
 */
using DG.Tweening;
using InputManager;
using OL;
using TMPro;
using UnityEngine;

namespace FootballDrama
{
    /// <summary>
    /// The Theme scene: the game's theme told in a few title cards over the music; FIRE skips; then the next story step.
    /// </summary>
    public class ThemeSceneManager : MonoBehaviour
    {
        public CanvasGroup ThemePanel;
        public TextMeshProUGUI ThemeText;
        public string[] ThemeKeys = { "THEME_TITLE", "THEME_TEXT" };
        public float CardDuration = 4f;

        bool ended;

        void Start()
        {
            FVManager fvm = FVManager.I();
            InputCollectRemapRaise.I.GameEvent += ReceiveInput;
            InputCollectRemapRaise.I.EnableInput();
            if (fvm.DialogueJumpTheme && !fvm.Production)
            {
                End();
                return;
            }
            ShowCard(0);
        }

        /// <summary>
        /// With two keys and 4 s per card, card 0 shows at 0 s, card 1 at 4 s, and End runs at 8 s.
        /// </summary>
        void ShowCard(int index)
        {
            if (ended)
                return;
            if (index >= ThemeKeys.Length)
            {
                End();
                return;
            }
            ThemeText.text = I18n.T(ThemeKeys[index]);
            ThemePanel.alpha = 0;
            ThemePanel.DOFade(1f, FVManager.I().UISettings.FadeMedium);
            DOVirtual.DelayedCall(CardDuration, () => ShowCard(index + 1)).SetId(this);
        }

        void OnDestroy()
        {
            // Kills the delayed calls tagged with this component so none runs after the object is
            // gone.
            DOTween.Kill(this);
            if (InputCollectRemapRaise.I != null)
                InputCollectRemapRaise.I.GameEvent -= ReceiveInput;
        }

        void ReceiveInput(InputAction inputAction, int direction)
        {
            if (inputAction == InputAction.FIRE || inputAction == InputAction.CANCEL)
                End();
        }

        void End()
        {
            // The flag makes End run once, so a skip and the timer cannot both advance the story.
            if (ended)
                return;
            ended = true;
            DOTween.Kill(this);
            TT.FadeOut(ThemePanel, FVManager.I().UISettings.FadeFast);
            PlotManager.EndCurrentSetNextStoryStepAndChangeScene();
        }
    }
}
