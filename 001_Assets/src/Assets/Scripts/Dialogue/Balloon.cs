/*
 * Draws one dialogue line as a balloon. Awake finds the background, text and feedback labels by
 * child path. Setup fills in the text and colour and sizes the background from the text length.
 * When a newer line arrives, SetReadAndGetHeight dims this balloon, registers it once in
 * DialogueUIManager's OldBalloons and returns its height, so the caller can shift older balloons
 * with MoveUp. AddFeedback appends effect lines under the balloon.
 */
using DG.Tweening;
using OL;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FootballDrama
{
    // one line of the dialogue: its text on a coloured background, left or right as its actor
    public class Balloon : MonoBehaviour
    {
        public enum EffectType
        {
            KARMA,
            CHAOS,
            NPC
        }

        public CanvasGroup BalloonGroup;
        public Image BackgroundImage;
        public TextMeshProUGUI Text;
        public TextMeshProUGUI Feedback;

        const float LineHeight = 40f;
        const int CharsPerLine = 38;
        float targetY;

        void Awake()
        {
            BalloonGroup = GetComponent<CanvasGroup>();
            BackgroundImage = transform.Find("Background").GetComponent<Image>();
            Text = transform.Find("Background/Text").GetComponent<TextMeshProUGUI>();
            Feedback = transform.Find("Feedback").GetComponent<TextMeshProUGUI>();
        }

        public void Setup(bool isLeft, bool focused, Color colour, string content, bool addTrigger)
        {
            Text.text = content;
            BackgroundImage.color = colour;
            Feedback.text = "";
            var background = (RectTransform) BackgroundImage.transform;
            // The height grows by one LineHeight for every CharsPerLine characters (integer
            // division), plus one extra line. For example, 80 characters give 80/38 = 2, so the
            // height is 40*(1+2)+40 = 160. An empty string gives 80.
            background.sizeDelta = new Vector2(background.sizeDelta.x, LineHeight * (1 + content.Length / CharsPerLine) + LineHeight);
            if (addTrigger)
            {
                // A click forwards this balloon's transform to DialogueUIManager.GoOnClicked,
                // which checks whether the dialogue may advance.
                GetComponent<Button>().onClick.AddListener(() => DialogueUIManager.I.GoOnClicked(transform));
            }
        }

        // the balloon becomes an old one, dimmed, that moves up as new ones come
        public float SetReadAndGetHeight()
        {
            BalloonGroup.DOFade(0.6f, 0.3f);
            // The Contains check keeps a balloon listed only once, even if it is marked read more
            // than once.
            if (!DialogueUIManager.I.OldBalloons.Contains(this))
                DialogueUIManager.I.OldBalloons.Add(this);
            return ((RectTransform) BackgroundImage.transform).sizeDelta.y;
        }

        public void MoveUp(float by)
        {
            // Each move adds to targetY rather than reading the current position, so moves that
            // arrive while a tween is still running add up.
            targetY += by;
            ((RectTransform) transform).DOAnchorPosY(targetY, 0.3f);
        }

        public void AddFeedback(EffectType type, int delta)
        {
            // A plus sign is added only for positive deltas, since negatives already carry their
            // minus sign. For example, CHAOS with 3 gives the translated "FEEDBACK_CHAOS" text
            // followed by " +3"; a delta of 0 shows as "0".
            string line = I18n.T("FEEDBACK_" + type) + " " + (delta > 0 ? "+" : "") + delta;
            // The first line replaces an empty or whitespace label; each later line is appended
            // after two spaces.
            Feedback.text = Feedback.text.IsNullOrWhitespace() ? line : Feedback.text + "  " + line;
            Feedback.transform.DOPunchScale(new Vector3(0.3f, 0.3f), 0.3f);
            FVAudioManager.Play("POP");
        }
    }
}
