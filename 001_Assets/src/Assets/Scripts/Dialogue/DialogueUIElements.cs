using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FootballDrama
{
    // the Dialogues scene's UI objects the dialogue UI draws on
    public class DialogueUIElements : MonoBehaviour
    {
        /// <summary>
        /// The last instance to wake replaces any earlier one.
        /// </summary>
        public static DialogueUIElements I;

        [Header("Introduction")]
        public CanvasGroup IntroductionCoverGroup;
        public CanvasGroup Cover;
        public CanvasGroup Introduction;
        public Image IntroductionImage;
        public TextMeshProUGUI IntroductionTitle;
        public TextMeshProUGUI IntroductionShortDesc;
        public float IntroFixedDisplay;
        public float IntroFadeoutTime;
        public CanvasGroup DialogueIntroduction;
        public CanvasGroup DialogueIntroductionBackground;

        [Header("Actors")]
        public Image FirstActorImage;
        public Image SecondActorImage;
        public TextMeshProUGUI FirstActorName;
        public TextMeshProUGUI SecondActorName;
        public float PixelsToSlideActorIn;
        public CanvasGroup DialogueActorsAndBalloons;
        public Image DialogueContainer;
        public float ShakeActorDuration;

        [Header("Balloons")]
        public Transform BalloonsContainer;
        public Balloon BalloonPrefab;
        /// <summary>
        /// Passed to the balloon insert as the delay before a chosen line's balloon fades in.
        /// </summary>
        public float BeforeFadingInNewBalloon;
        /// <summary>
        /// Passed as the delay before the callback that follows the fade-in, which for a choice is
        /// DialogueManager.Choose.
        /// </summary>
        public float AfterFadedInNewCallbackDelay;
        /// <summary>
        /// The game-time interval between two checks in DialogueUIManager.Update, which shakes the
        /// balloon or choices that are waiting for input.
        /// </summary>
        public float BalloonShakeAfterTime;

        [Header("Choices")]
        public CanvasGroup ChoicesContainer;
        public Selectable[] ChoiceNode;
        public float ChoiceFadeInTime;

        [Header("Full screen")]
        public CanvasGroup FullScreenDialogue;
        public TextMeshProUGUI FullScreenText;
        public Image PopupImage;
        public CanvasGroup PopupImageContainer;
        public Transform InventoryRoot;
        public Button MoraleSpecialLayout;

        void Awake()
        {
            I = this;
        }
    }
}
