/*
 * Builds and runs the coach's card deck during a match as a single scene-wide instance. SetupCards
 * creates one card object per deck entry and fills lists that share deck order. Each card's action
 * button calls PickedSelectedCard and its background calls ExplainCard. ShowSpecialCards pauses
 * the match and shows the deck, flipping one sample card the first time. ExplainCard and
 * CloseExplanation flip a card to show or hide its explanation, and the explaining and closing
 * flags keep those animations from overlapping. Picking a card queues a coach move,
 * ConfirmedCardFeedbackRead closes the deck and marks the card as played, and CardResult later
 * shows the outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using DG.DeInspektor.Attributes;
using DG.DeExtensions;
using DG.Debugging;
using OL;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static UnityEngine.EventSystems.EventTrigger;

namespace FootballDrama
{
    public class PlayCard : MonoBehaviour
    {
        [DeHeader("Play card", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
        [SerializeField] [DeEmptyAlert(true)]
        public CanvasGroup CardsContainer;

        [SerializeField] [DeEmptyAlert(true)] private CanvasGroup SpecialCardsContainer;
        [SerializeField] [DeEmptyAlert(true)] private Image NoCardsImage;
        [SerializeField] [DeEmptyAlert(true)] private TextMeshProUGUI CardsContainerTitle;
        /// <summary>
        /// Not read anywhere in this class; the instantiated cards are parented under UIManager
        /// instead.
        /// </summary>
        [SerializeField] [DeEmptyAlert(true)] private UICardRoller CardsContainerPanelRoot;
        [SerializeField] [DeEmptyAlert(true)] private Image SelectedCardImage;
        [SerializeField] [DeEmptyAlert(true)] private TextMeshProUGUI CoachCommentText;
        [SerializeField] [DeEmptyAlert(true)] private Sprite DefaultIntroSprite;
        [SerializeField] [DeEmptyAlert(true)] private Sprite PlayedCard;
        [SerializeField] [DeEmptyAlert(true)] private RectTransform CardPrefab;
        /// <summary>
        /// Parent of every instantiated card; ShowSpecialCards calls Setup on it with the deck size
        /// each time the deck opens.
        /// </summary>
        [SerializeField] [DeEmptyAlert(true)] private UICardRoller UIManager;

        [SerializeField] [DeEmptyAlert(true)] private CanvasGroup DrawnFeedback;
        [SerializeField] [DeEmptyAlert(true)] private Image DrawnSuccessImage;
        [SerializeField] [DeEmptyAlert(true)] private TextMeshProUGUI DrawnSuccessLabel;
        [SerializeField] [DeEmptyAlert(true)] private Image DrawnFailureImage;
        [SerializeField] [DeEmptyAlert(true)] private TextMeshProUGUI DrawnFailureLabel;
        [SerializeField] [DeEmptyAlert(true)] private Image DrawnPendingImage;
        [SerializeField] [DeEmptyAlert(true)] private TextMeshProUGUI DrawnPendingLabel;

        [SerializeField] [DeEmptyAlert(true)] private TextMeshProUGUI DrawnFeedbackText;

        [SerializeField] [DeEmptyAlert(true)] private CanvasGroup InfoSymbolPanel;

        [DeEmptyAlert(true)] [SerializeField] private TextMeshProUGUI InfoTitle;
        [DeEmptyAlert(true)] [SerializeField] private RectTransform InfoRows;


        /// <summary>
        /// cards and typesInCards are filled together in deck order, so one index refers to the
        /// same card in both; typesInCards.IndexOf is used to find that index, which for a type
        /// listed twice is always the first occurrence.
        /// </summary>
        private List<Transform> cards;
        private List<CardType> typesInCards;
        private List<Button> cardButtons;

        /// <summary>
        /// Set by PickedSelectedCard and read later by ConfirmedCardFeedbackRead to find the played
        /// card.
        /// </summary>
        private CardType selected;
        /// <summary>
        /// Once set, the drawn-feedback animation in PickedSelectedCard is skipped for every later
        /// pick made through this instance.
        /// </summary>
        private bool shownDrawnFeedback;

        public Vector3 DefaultScale;
        /// <summary>
        /// Type string of the last explanation that finished opening; it is assigned only at the
        /// end of ExplainCard's animation chain and CloseExplanation never clears it, so it can
        /// name a card that is already closed.
        /// </summary>
        private string openExplanation;
        private GlobalUISettings UI;

        /// <summary>
        /// Singleton reference assigned in Awake; card button listeners call through it rather than
        /// through the captured instance.
        /// </summary>
        public static PlayCard I;

        public List<string> cardTypeList;

        private void Awake()
        {
            if (I == null)
            {
                I = this;
                cards = new List<Transform>();
                typesInCards = new List<CardType>();
                cardButtons = new List<Button>();
                cardTypeList = new List<string>();
            }
            else
            {
                Debug.Log($"PlayCard DUPLICATED!");
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Must run before PickedSelectedCard, which reads UI.FadeMedium from the settings assigned
        /// here; each call appends to the lists, so calling it twice creates a second set of cards.
        /// </summary>
        public void SetupCards(List<CardType> CalcesterGameDeck)
        {
            UI = FVManager.I().UISettings;

            InfoTitle.text = I18n.T("WHY_INFO_TITLE");

            // Each label's current text is treated as a key suffix, so a label reading "X" becomes
            // the translation of "CARD_FEEDBACK_LABEL_X"; running this again would build keys from
            // already translated text.
            foreach (var text in InfoRows.GetComponentsInChildren<TextMeshProUGUI>())
            {
                text.text = I18n.T($"CARD_FEEDBACK_LABEL_{text.text}");
            }

            CardsContainerTitle.text = I18n.T("DECK_YOUR");
            // With an empty deck no cards are built, and NoCardsImage replaces the card area.
            if (CalcesterGameDeck.Count > 0)
            {
                SpecialCardsContainer.gameObject.SetActive(true);
                NoCardsImage.gameObject.SetActive(false);
                CoachCommentText.text = I18n.T("DECK_COACH_IDEA");
                DrawnFailureLabel.text = I18n.T("DRAWN_FAILURE");
                DrawnPendingLabel.text = I18n.T("DRAWN_PENDING");
                DrawnSuccessLabel.text = I18n.T("DRAWN_SUCCESS");
                var cardPosition = 0;
                foreach (var cardType in CalcesterGameDeck)
                {
                    var card = Instantiate(CardPrefab, UIManager.transform);
                    cardTypeList.Add(cardType.Type);
                    // This name is the key that ExplainCard, CloseExplanation, CardResult and
                    // ShowSpecialCards use to find the card again, so duplicate types produce
                    // cards with the same name.
                    card.name = "DECK_CARD_" + cardType.Type;
                    cards.Add(card);
                    var cardImage = OL.TT.FindGameObjectChildWithTag(card.gameObject, "CardImage");
                    cardImage.GetComponent<Image>().overrideSprite = cardType.Image();
                    var cardNavButton = OL.TT.FindGameObjectChildWithTag(card.gameObject, TT.SecondText).GetComponent<Button>();
                    card.GetComponentInChildren<TextMeshProUGUI>().text = cardType.Description();
                    cardNavButton.GetComponentInChildren<TextMeshProUGUI>().text = I18n.T("DO_THIS");
                    typesInCards.Add(cardType);
                    cardButtons.Add(cardNavButton);
                    // Each iteration captures its own cardType, so every button plays the card it
                    // was built for.
                    cardNavButton.onClick.AddListener(() => { I.PickedSelectedCard(cardType.Type); });
                    cardPosition++;

                    // Only registers the button in the HD version, for the MatchReportInput
                    // navigation list.
                    AddCardBtn(cardNavButton.transform);

                    OL.TT.FindGameObjectChildWithTag(card.gameObject, "BackgroundImage")
                        .GetComponent<UIButtonDefault>()
                        .onClick.AddListener(() => { ExplainCard(cardType.Type); });

                    DrawnFeedbackText.text = I18n.T("CARD_DRAWN");
                }
            }
            else
            {
                CoachCommentText.text = I18n.T("DECK_COACH_NO_IDEA");
                SpecialCardsContainer.gameObject.SetActive(false);
                NoCardsImage.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Gate for ConfirmedCardFeedbackRead; it is false while the first drawn-feedback animation
        /// plays and turns true 1.5 s later, or at once on later picks.
        /// </summary>
        bool confirmCloseEnabled;

        /// <summary>
        /// Ignores calls while any open or close animation is running; opening a different card
        /// first closes the one in openExplanation, while reopening the same card skips that close.
        /// </summary>
        public void ExplainCard(string cardType)
        {
            if (explaining || closing)
            {
                return;
            }

            explaining = true;

            if (cardType != openExplanation)
            {
                CloseExplanation(openExplanation, false);
            }

            // Indexing the CardTypes dictionary throws for a type string it does not contain.
            var type = CardType.CardTypes[cardType];
            var Card = OL.TT.Search(SpecialCardsContainer.transform, "DECK_CARD_" + cardType, true).gameObject;
            // Kills the punch tweens tagged "CardAnimation" by either method, then snaps the scale
            // to 1 with a zero-length tween so the new punch starts from rest.
            DOTween.Kill("CardAnimation");
            Card.transform.DOScale(1.0f, 0);
            var CardImageBg = OL.TT.FindGameObjectChildWithTag(Card, "BackgroundImage").GetComponent<Image>();
            CardImageBg.transform.DOScale(1.0f, 0);
            var Explain = OL.TT.FindGameObjectChildWithTag(Card, OL.TT.FourthImage).GetComponent<CanvasGroup>();
            var trigger = Explain.GetComponent<EventTrigger>();
            // Clearing first replaces the click handler from an earlier opening, so exactly one
            // close listener, for this card, exists on the panel.
            trigger.triggers.Clear();
            var entry = new Entry();
            entry.eventID = EventTriggerType.PointerClick;
            entry.callback.AddListener(
                (eventData) => { this.CloseExplanation(cardType, silent: false); });
            trigger.triggers.Add(entry);
            var title = OL.TT.Search(Explain.transform, "ExplainTitle", true).GetComponent<TextMeshProUGUI>();
            var explanation = OL.TT.Search(Explain.transform, "Explanation", true).GetComponent<TextMeshProUGUI>();
            var magicDimensionsTitle = OL.TT.Search(Explain.transform, "DimensionsTitle", true).GetComponent<TextMeshProUGUI>();
            var row = OL.TT.Search(Explain.transform, "ExplainRow", true);
            title.text = type.Description();
            explanation.text = type.Explanation();
            magicDimensionsTitle.text = I18n.T("CARD_EXPLAIN_MAGIC_TITLE");
            var symbols = OL.TT.FindGameObjectsChildrenWithTag(row.gameObject, OL.TT.FifthImage);
            var alteredDimensions = type.GetAlteredDimensions();
            // Always fills six symbol slots, so the row needs at least six tagged images; slot j
            // shows the j-th altered dimension, and with two dimensions slots 0–1 show and slots
            // 2–5 hide their parents. Any dimensions after the sixth are not shown.
            for (var j = 0; j < 6; j++)
            {
                var symbol = symbols[j];
                var symbolText = symbol.transform.parent;
                if (alteredDimensions.Count > j)
                {
                    symbolText.gameObject.SetActive(true);
                    var image = FVManager.I().CardImages
                        .GetSpriteForEffectSymbol(alteredDimensions.ElementAt(j).Key);
                    symbol.GetComponent<Image>().overrideSprite = image;
                }
                else
                {
                    symbolText.gameObject.SetActive(false);
                }
            }


            Card.transform.DOScale(1.0f, 0);
            Card.transform.DOPunchScale(new Vector3(0.05f, 0.05f), 0.1f, vibrato: 2, elasticity: 0.3f).SetId("CardAnimation")
            .OnComplete(() =>
                {
                    CardImageBg.transform.DOScale(1.0f, 0);
                });
            FVAudioManager.Play("WHOOSH");
            // The card turns edge-on (-90° on Y) in 0.1 s, and the explanation fades in while it
            // is edge-on. It then turns back, grows to 1.14 and settles at 1.13. Only after that
            // last tween does explaining clear and openExplanation update, so ExplainCard ignores
            // other cards until then.
            Card.transform.DORotate(new Vector3(0.0f, -90, 0), 0.1f).SetEase(Ease.OutQuad).OnComplete(() =>
            {
                OL.TT.FadeIn(Explain, 0, false, 2f, 0.5f, 1f, null, null);
                Card.transform.DORotate(new Vector3(0.0f, 0, 0), 0.1f).SetEase(Ease.OutQuad);
                Card.transform.DOScale(1.14f, 0.3f).SetEase(Ease.OutExpo).OnComplete(() =>
                {
                    Card.transform.DOScale(1.13f, 0.2f).OnComplete(() =>
                    {
                        explaining = false;
                        openExplanation = cardType;
                    });
                });
            });
        }

        bool explaining;
        bool closing;

        /// <summary>
        /// Returns at once for a null or empty type, which happens when nothing has been opened
        /// yet; silent only suppresses the sound.
        /// </summary>
        public void CloseExplanation(string cardType, bool silent)
        {
            if (cardType.IsNullOrEmpty(true))
            {
                return;
            }

            if (closing)
            {
                return;
            }

            // Stays true until the final scale tween completes, and during that time it blocks
            // both ExplainCard and further closes.
            closing = true;
            var Card = OL.TT.Search(SpecialCardsContainer.transform, "DECK_CARD_" + cardType, true).gameObject;

            if (Card == null)
            {
                closing = false;
                return;
            }

            if (!silent)
            {
                FVAudioManager.Play("WHOOSH2");
            }

            UI = FVManager.I().UISettings;
            var CardImageBg = OL.TT.FindGameObjectChildWithTag(Card, "BackgroundImage").GetComponent<Image>();

            var Explain = OL.TT.FindGameObjectChildWithTag(Card, OL.TT.FourthImage).GetComponent<CanvasGroup>();
            Card.transform.DOPunchScale(new Vector3(0.05f, 0.05f), 0.1f, vibrato: 1, elasticity: 0.3f).SetId("CardAnimation").OnComplete(() =>
            {
                CardImageBg.transform.DOScale(1.0f, 0);
            });

            // Mirrors the opening flip: the explanation fades out while the card is edge-on, and
            // the card then returns to scale 1.
            Card.transform.DORotate(new Vector3(0.0f, -90, 0), 0.1f).SetEase(Ease.OutQuad).OnComplete(() =>
            {
                OL.TT.FadeOut(Explain, 0, null);
                Card.transform.DORotate(new Vector3(0.0f, 0, 0), 0.1f).SetEase(Ease.OutQuad).OnComplete(() =>
                {
                    Card.transform.DOScale(1.0f, 0.2f).SetId("CardAnimation").OnComplete(() =>
                    {
                        Card.transform.DOScale(1.0f, 0);
                        closing = false;
                    });
                });
            });
        }

        /// <summary>
        /// Records the play: it is reported to Rocco, and a TriggerableCoachMove stamped with the
        /// current play minute and the calc side is appended to CoachPendingMoves.
        /// </summary>
        public void PickedSelectedCard(string cardType)
        {
            FocusOnPlayedCardPanel();

            confirmCloseEnabled = false;
            OL.TT.MakeButtonSafeForOneSec();
            selected = CardType.CardTypes[cardType];
            FVManager.I().Rocco.PlayedCard(selected);

            var realState = TheMatch.I.RS;
            var coachCommand = new TriggerableCoachMove();
            coachCommand.GaveOrderAtMinute = realState.PlayMinute();
            coachCommand.Card = selected;
            coachCommand.IsHome = realState.IsCalcHome;
            realState.CoachPendingMoves.Add(coachCommand);
            // Moves the tutorial state to SHOWN_ALSO_CARD_PLAY unless it has already reached
            // SHOWN_ALSO_VUVUZELAS_TIP.
            if (FVState.ShowTutorials != FVState.TutorialState.SHOWN_ALSO_VUVUZELAS_TIP)
            {
                FVState.ShowTutorials = FVState.TutorialState.SHOWN_ALSO_CARD_PLAY;
            }
            // Queues a COACH_MOVE event built from the current possession, pitch position and
            // score.
            MatchEventBuilder.MakeEventHappenAndAddToDisplayQueue(
                new MatchEvent(
                        realState.CalcHasPossession,
                        realState.CurrentPitchState.CurrentPosition(),
                        realState.CurrentMatch.HomeScore,
                        realState.CurrentMatch.VisitorsScore,
                        false,
                        MatchEvent.HowExcitingKind.SO_SO)
                    { Type = MatchEventType.Get("COACH_MOVE") }, realState);
            FVAudioManager.Play("COACH_BENCH");
            // The first pick fades in the drawn-feedback panel and punches the failure, success
            // and pending icons at 0, 0.2 and 0.4 s. Confirming is allowed 1.5 s later, and the
            // method returns, leaving the player to confirm. Later picks confirm immediately.
            if (!shownDrawnFeedback)
            {
                shownDrawnFeedback = true;
                OL.TT.FadeInCallback(DrawnFeedback, UI.FadeMedium, () =>
                {
                    DrawnFailureImage.rectTransform
                        .DOPunchScale(new Vector3(1.5f, 1.5f), 0.5f, 3, 1f);
                    DG.Tweening.DOVirtual.DelayedCall(0.2f,
                        () => { DrawnSuccessImage.rectTransform.DOPunchScale(new Vector3(1.5f, 1.5f), 0.5f, 3, 1f); });
                    DG.Tweening.DOVirtual.DelayedCall(0.4f,
                        () => { DrawnPendingImage.rectTransform.DOPunchScale(new Vector3(1.5f, 1.5f), 0.5f, 3, 1f); });

                    DG.Tweening.DOVirtual.DelayedCall(1.5f, () =>
                    {
                        confirmCloseEnabled = true;
                    });

                    CloseExplanation(cardType, true);
                });
                return;
            }
            confirmCloseEnabled = true;
            ConfirmedCardFeedbackRead();
        }

        /// <summary>
        /// Does nothing until confirmCloseEnabled is true, and clears it so a single pick is
        /// confirmed only once.
        /// </summary>
        public void ConfirmedCardFeedbackRead()
        {
            if (!confirmCloseEnabled)
            {
                return;
            }
            Delogger.Log("CARD", "read it");

            confirmCloseEnabled = false;
            FVAudioManager.FadeOut("COACH_BENCH");
            FVAudioManager.Play("CROWD_APPLAUSE");
            // After the deck fades out, the open explanation is closed and the played card swaps
            // its FirstText for the FirstImage marker.
            CloseSpecialCards(() =>
            {
                CloseExplanation(openExplanation, true);
                var Card = cards[typesInCards.IndexOf(selected)];
                OL.TT.FindGameObjectChildWithTag(Card.gameObject, OL.TT.FirstText).gameObject.SetActive(false);
                OL.TT.FindGameObjectChildWithTag(Card.gameObject, OL.TT.FirstImage).gameObject.SetActive(true);
            });
            // The deck index of the selected card also indexes MatchUIManager.I.CalcCards, so that
            // list needs an entry for every deck position.
            MatchUIManager.I.AtCoachCards = typesInCards.IndexOf(selected);
            var calcCoachCardImage = MatchUIManager.I.CalcCards[MatchUIManager.I.AtCoachCards];
            MatchUIManager.I.UsedACoachCard();

            calcCoachCardImage.rectTransform
                .DOPunchScale(new Vector3(1.5f, 1.5f), 2, 10, 1f);
            MatchUIButtonsManager.I.TurnPlayerButtonsOff(false);
            MatchEventUIWriter.UpdateUIAndDoCallbacks();
            BackToMatch();
        }

        /// <summary>
        /// The first card whose name matches the type hides its played marker and shows SecondImage
        /// on success or ThirdImage on failure; break stops the search there.
        /// </summary>
        public void CardResult(CardType cardType, bool successfull)
        {
            foreach (var card in cards)
                                    if (card.name == "DECK_CARD_" + cardType.Type)
                                    {
                                        OL.TT.FindGameObjectChildWithTag(card.gameObject, OL.TT.FirstImage).gameObject.SetActive(false);
                                        if (successfull)
                                        {
                                            OL.TT.FindGameObjectChildWithTag(card.gameObject, OL.TT.SecondImage)
                                                .gameObject.SetActive(true);
                                        }
                                        else
                                        {
                                            OL.TT.FindGameObjectChildWithTag(card.gameObject, OL.TT.ThirdImage)
                                                .gameObject.SetActive(true);
                                        }

            break;
                                    }

            // The match UI card at the same deck index gets the success or failure sprite.
            MatchUIManager.I.CalcCards[typesInCards.IndexOf(cardType)].overrideSprite = successfull ? MatchUIManager.I.CardSuccessfull : MatchUIManager.I.CardFailed;
        }

        public void ShowSpecialCards()
        {
            // Opening is refused while the Special button is not interactable.
            if (!MatchUIButtonsManager.I.Special.interactable)
            {
                return;
            }
            MatchActionDetailManager.I.Close();
            VoidTapCollector.RestoreScale();
            SettingsManager.I.ThreeDObjectsInOuterSpace();
            // Hides the drawn-feedback panel left from a previous pick, so a reopened deck starts
            // without it.
            DrawnFeedback.alpha = 0;
            DrawnFeedback.gameObject.SetActive(false);

            FVAudioManager.Play("CLICK");
            PlatformHapticManager.I.TriggerImpactMedium();

            this.UIManager.Setup(TheMatch.I.RS.CalcesterGameDeck.Count);
            // The match stays paused until CloseSpecialCards runs.
            TheMatch.I.PauseMatch();
            SelectedCardImage.sprite = DefaultIntroSprite;
            OL.TT.FadeInCallback(this.CardsContainer, 0.5f, () =>
            {
                // Only once, and only when there are cards, the middle card (index Count / 2, so
                // index 2 of 5) is flipped open 0.5 s after the fade and closed 1 s later; its
                // type is recovered by stripping the "DECK_CARD_" prefix from its name.
                if (!flippedSample && cards.Count > 0)
                {
                    flippedSample = true;
                    var sampleCard = cards[cards.Count / 2];
                    DG.Tweening.DOVirtual.DelayedCall(0.5f, () =>
                    {
                        var cardType = sampleCard.name.Substring("DECK_CARD_".Length);
                        ExplainCard(cardType);
                        DG.Tweening.DOVirtual.DelayedCall(1.0f, () =>
                        {
                            CloseExplanation(cardType, false);
                        });
                    });
                }
            });
        }

        /// <summary>
        /// Set when the sample flip is scheduled; until then the no-argument CloseSpecialCards
        /// ignores calls.
        /// </summary>
        bool flippedSample = false;
        bool changingInfo;
        bool openInfo;

        /// <summary>
        /// Closes the deck and then closes whatever explanation openExplanation names.
        /// </summary>
        public void CloseSpecialCards()
        {
            if (!flippedSample)
            {
                return;
            }
            CloseSpecialCards(() =>
            {
                CloseExplanation(openExplanation, true);
            });
        }

        /// <summary>
        /// The match resumes immediately, while the callback runs only after the 0.5 s fade-out
        /// finishes.
        /// </summary>
        public void CloseSpecialCards(Action callback)
        {
            FVAudioManager.Play("CLICK");
            PlatformHapticManager.I.TriggerImpactMedium();
            SettingsManager.I.ThreeDObjectsInInnerSpace();
            OL.TT.FadeOut(this.CardsContainer, 0.5f, callback);
            TheMatch.I.UnpauseMatch();
        }

        /// <summary>
        /// Toggles the info panel, and changingInfo drops any calls made during a fade. openInfo
        /// becomes true when opening starts but false only when closing ends.
        /// </summary>
        public void OpenOrCloseInfo()
        {
            if (changingInfo)
            {
                return;
            }

            changingInfo = true;

            var UI = FVManager.I().UISettings;
            if (openInfo)
            {
                OL.TT.FadeOut(InfoSymbolPanel, UI.FadeFast, () =>
                {
                    openInfo = false;
                    changingInfo = false;
                });
            }
            else
            {
                openInfo = true;
                OL.TT.FadeInCallback(InfoSymbolPanel, UI.FadeFast, () =>
                {
                    changingInfo = false;
                });
            }
        }

        /// <summary>
        /// In the HD version, the card button is added to MatchReportInput's CardsBtn list, looked
        /// up with FindObjectOfType on each call.
        /// </summary>
        void AddCardBtn(Transform btn)
        {
            if (FVManager.I().IsHDVersion)
            {
                FindObjectOfType<MatchReportInput>().CardsBtn.Add(btn);
            }
        }

        /// <summary>
        /// In the HD version, asks MatchReportInput to focus its played-card close control.
        /// </summary>
        void FocusOnPlayedCardPanel()
        {
            if (FVManager.I().IsHDVersion)
            {
                FindObjectOfType<MatchReportInput>().FocusOnClosePlayedCard();
            }
        }

        /// <summary>
        /// In the HD version, passes the return to the match on to MatchReportInput.
        /// </summary>
        void BackToMatch()
        {
            if (FVManager.I().IsHDVersion)
            {
                FindObjectOfType<MatchReportInput>().BackToMatch();
            }
        }
    }
}
