/*
 * Pops up one enlarged card image with a title and, for game cards, a follow-up explanation panel
 * with symbols for the dimensions the card alters. ShowCard records the focused card and goes
 * through ShowAnImage, which fades Root in and only allows closing after one second. CloseCard
 * then opens ExplainCard for a focused card; for a plain image it calls CloseExplanation, which
 * hides both panels and clears the focus. A separate panel of symbol meanings toggles on its own,
 * guarded by a flag that its fade callbacks reset. On the HD build each open slows input and
 * forces focus onto the panel, and closing restores the saved selection.
 */
using System.Linq;
using DG.DeExtensions;
using DG.DeInspektor.Attributes;
using DG.Tweening;
using OL;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static OL.TT;

namespace FootballDrama
{
    public class CardImageZoomer : MonoBehaviour
    {
        [SerializeField]
        [DeEmptyAlert]
        CanvasGroup Root = null;

        [SerializeField]
        [DeEmptyAlert]
        Image CardImage = null;

        [SerializeField]
        [DeEmptyAlert]
        TextMeshProUGUI CardTitle = null;


        [DeHeader("Explain")]
        [SerializeField]
        [DeEmptyAlert]
        CanvasGroup Explain = null;

        [SerializeField]
        [DeEmptyAlert]
        TextMeshProUGUI ExplainTitle = null;

        [SerializeField]
        [DeEmptyAlert]
        TextMeshProUGUI Explanation = null;

        [SerializeField]
        [DeEmptyAlert]
        TextMeshProUGUI DimensionsTitle = null;

        /// <summary>
        /// Needs at least six entries, because ExplainCard indexes slots 0 to 5 whatever the card
        /// alters.
        /// </summary>
        [SerializeField]
        CanvasGroup[] ExplainSymbols = null;

        [SerializeField]
        [DeEmptyAlert]
        CanvasGroup InfoSymbolsPanel = null;

        [SerializeField]
        [DeEmptyAlert]
        TextMeshProUGUI InfoSymbolsTitle = null;

        [SerializeField]
        [DeEmptyAlert]
        Transform Rows = null;

        /// <summary>
        /// Set by ShowCard and cleared only by CloseExplanation; while it is set, CloseCard shows
        /// the explanation instead of closing.
        /// </summary>
        CardType                focusedCard;
        Setuppable              setup;
        /// <summary>
        /// Single instance used by other code; a second copy logs and destroys its own GameObject
        /// in Awake.
        /// </summary>
        public static CardImageZoomer I;

        /// <summary>
        /// False for the first second after ShowAnImage, so the tap that opened the card cannot
        /// also close it.
        /// </summary>
        bool closeCardEnabled;
        /// <summary>
        /// True while the info panel fade runs; it blocks new toggles until the fade callback
        /// clears it.
        /// </summary>
        bool openingSymbols;

        void Awake()
        {
            if (I == null) {
                I = this;
                setup = Setuppable.NewInstance();
                // Both panels start hidden and inactive, and ShowAnImage and OpenCloseInfoSymbols
                // later fade them in from alpha 0.
                Root.alpha = 0;
                Root.gameObject.SetActive(false);
                InfoSymbolsPanel.alpha = 0;
                InfoSymbolsPanel.gameObject.SetActive(false);
                return;
            }
            Debug.Log("CardImageZoomer DUPLICATED!");
            Destroy(gameObject);
        }

        void Update()
        {
            if (SimpleGameManager.NotReadyYet()) return;
            // Waits for the game manager and then translates the fixed labels. Each row's current
            // text is the key suffix, so a row reading X becomes I18n.T of CARD_FEEDBACK_LABEL_X;
            // a second pass would look up an already translated label as a key.
            if (setup.NotSetuppedNorSetupping()) {
                setup.SetupCompleted(false);
                var allRows = Rows.GetComponentsInChildren<TextMeshProUGUI>();
                InfoSymbolsTitle.text = I18n.T("WHY_INFO_TITLE");
                foreach (var aText in allRows) {
                    aText.text = I18n.T("CARD_FEEDBACK_LABEL_" + aText.text);
                }
            }
        }

        public void ShowCard(CardType acard)
        {
            PlatformHapticManager.I.TriggerImpactMedium();
            focusedCard = acard;
            ShowAnImage(focusedCard.Image(), focusedCard.Description());
        }

        public void ShowAnImage(Sprite image, string content, bool useSmall = false)
        {
            var UI = FVManager.I().UISettings;
            // The delayed call at the end turns this back on one second later.
            closeCardEnabled = false;
            Root.alpha = 0;
            Root.gameObject.SetActive(true);
            if (FVManager.I().IsHDVersion) {
                InputManager.InputCollectRemapRaise.I.SlowDownInput(0.5f);
                // SelectLast in CloseExplanation restores this saved selection.
                InputManager.InputCollectRemapRaise.I.SaveSelection();
                InputManager.InputCollectRemapRaise.I.ForceFocus(Root.transform);
            }
            // The child tagged SecondImage is the small variant; in small mode CardImage stays at
            // alpha 0 and only this child shows.
            var smallImg = FindGameObjectChildWithTag(CardImage.gameObject, TT.SecondImage).GetComponent<Image>();
            if (useSmall) {
                CardImage.SetAlpha(0);
                // A null image keeps whichever sprite was shown before.
                if (image != null) {
                    smallImg.overrideSprite = image;
                }
                smallImg.gameObject.SetActive(true);
            } else {
                smallImg.gameObject.SetActive(false);
                CardImage.SetAlpha(0);
                // The scale is read before the shrink so the bounce returns to the authored size;
                // CardImage's object must also carry a CanvasGroup, whose transform is the same
                // one.
                Vector3 OriginalScale = CardImage.GetComponent<CanvasGroup>().transform.localScale;
                // Shrinks to 0.4 over 0.2 s, then fades in and bounces back to the original scale
                // over 0.3 s.
                CardImage.transform.DOScale(0.4f, 0.2f).SetEase(Ease.OutBounce).OnComplete(() => {
                    CardImage.DOFade(1f, 0.2f);
                    CardImage.transform.DOScale(OriginalScale, 0.3f).SetEase(Ease.OutBounce);
                });
                if (image != null) {
                    CardImage.overrideSprite = image;
                }
            }
            CardTitle.text = content;
            FadeIn(Root, UI.FadeFast);
            DOVirtual.DelayedCall(1f, () => {
                closeCardEnabled = true;
            });
        }

        public void CloseCard()
        {
            // Ignored during the first second after opening.
            if (!closeCardEnabled) return;
            PlatformHapticManager.I.TriggerImpactMedium();
            // A focused card gets its explanation instead of closing; focusedCard stays set, so
            // only CloseExplanation hides the view.
            if (focusedCard != null) {
                ExplainCard(focusedCard);
                return;
            }
            CloseExplanation();
        }

        public void ExplainCard(CardType card)
        {
            var fv = FVManager.I();
            var UI = fv.UISettings;
            ExplainTitle.text = card.Description();
            Explanation.text = card.Explanation();
            DimensionsTitle.text = I18n.T("CARD_EXPLAIN_MAGIC_TITLE");
            Explain.alpha = 0;
            Explain.gameObject.SetActive(true);
            // Only the first six altered dimensions get a symbol, in the collection's enumeration
            // order, and the other slots are turned off; with two altered dimensions, slots 0 and
            // 1 show and slots 2 to 5 are hidden.
            var alteredDimensions = card.GetAlteredDimensions();
            for (int i = 0; i <= 5; i++) {
                var aSymbol = ExplainSymbols[i];
                if (alteredDimensions.Count > i) {
                    aSymbol.gameObject.SetActive(true);
                    var aImageGo = FindGameObjectChildWithTag(aSymbol.gameObject, SecondImage);
                    var sprite = FVManager.I().CardImages.GetSpriteForEffectSymbol(alteredDimensions.ElementAt(i).Key);
                    aImageGo.GetComponent<Image>().overrideSprite = sprite;
                    aSymbol.alpha = 1.0f;
                } else {
                    aSymbol.gameObject.SetActive(false);
                }
            }
            if (FVManager.I().IsHDVersion) {
                InputManager.InputCollectRemapRaise.I.SlowDownInput(0.5f);
                InputManager.InputCollectRemapRaise.I.ForceFocus(Explain.transform);
            }
            Vector3 OriginalScale = Explain.transform.localScale;
            // Snaps to 0.4 scale at once; after 0.05 s it fades in, plays the whoosh, bounces back
            // in 0.1 s and ends with a punch.
            Explain.transform.DOScale(0.4f, 0.0f);
            DOVirtual.DelayedCall(0.05f, () => {
                FadeInCallback(Explain, UI.FadeMedium);
                FVAudioManager.Play("WHOOSH");
                Explain.transform.DOScale(OriginalScale, 0.1f).SetEase(Ease.OutBounce).OnComplete(() => {
                    Explain.transform.DOPunchScale(new Vector3(0.1f, 0.1f), 0.2f, 1, 0.5f);
                });
            });
        }

        public void CloseExplanation()
        {
            // With the focus cleared, the next CloseCard closes directly.
            focusedCard = null;
            FadeOut(Root, FVManager.I().UISettings.FadeFast);
            FadeOut(Explain, FVManager.I().UISettings.FadeFast);
            FVAudioManager.Play("PRRR");
            if (FVManager.I().IsHDVersion) {
                InputManager.InputCollectRemapRaise.I.SlowDownInput(0.5f);
                // Restores the selection saved when the card opened.
                InputManager.InputCollectRemapRaise.I.SelectLast();
            }
        }

        public void OpenCloseInfoSymbols()
        {
            if (openingSymbols) return;
            openingSymbols = true;
            PlatformHapticManager.I.TriggerImpactMedium();
            FVAudioManager.Play("CLICK");
            var UI = FVManager.I().UISettings;
            // An alpha below 0.1 counts as hidden and fades in; any higher alpha fades out.
            if (InfoSymbolsPanel.alpha < 0.1f) {
                FadeInCallback(InfoSymbolsPanel, UI.FadeFast, () => { openingSymbols = false; });
            } else {
                FadeOut(InfoSymbolsPanel, UI.FadeFast, () => { openingSymbols = false; });
            }
        }
    }
}
