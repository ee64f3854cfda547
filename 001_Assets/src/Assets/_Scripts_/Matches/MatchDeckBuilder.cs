/*
 * Runs the pre-match deck-picking screen: SetupCards shuffles the full deck, shows an intro with
 * typed-out text, and then builds one card button per deck entry in rows of CardPerRow. Clicking a
 * card toggles it in selectedMatchCards, with at most five picks. The fifth pick opens a
 * confirmation panel that lists the picks, and DoPlay passes a copy of them to
 * TheMatch.I.RS.SetupMatchAfterCards before fading into the match panel. When IsHDVersion is set,
 * the Select* methods move cardIndex through cardList (-1 means the Done button has focus) and
 * AdjustScroll keeps that row in view. Awake must run first because it creates cardList, and
 * SetupCards must run before the rest because it creates selectedMatchCards and UI.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.DeInspektor.Attributes;
using DG.DeExtensions;
using OL;
using DG.DeAudio;
using DG.Tweening;
using DG.Debugging;

namespace FootballDrama {
  public class MatchDeckBuilder : MonoBehaviour {
    [DeHeader("Intro", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11), DeEmptyAlert]
    public CanvasGroup IntroPanel;
    [DeEmptyAlert] public CanvasGroup IntroPanelContents;
    [DeEmptyAlert] public TextMeshProUGUI IntroText;
    [DeEmptyAlert] public TextMeshProUGUI IntroTextSub;
    [DeEmptyAlert] public Transform IntroCloseButton;

    [DeHeader("Pick", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
    public int CardPerRow;
    public RectTransform PickerPanel;
    public TextMeshProUGUI PickerTitle;
    public TextMeshProUGUI PickerCardsAvailable;
    public TextMeshProUGUI PickerButtonOkText;

    public RectTransform Viewport;
    public RectTransform DeckRowsContainer;
    public RectTransform DeckBuilderRowPrefab;
    public RectTransform DeckBuilderCardPrefab;
    public ScrollRect DeckBuilderScroll;

    [DeHeader("Explain", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
    [SerializeField, DeEmptyAlert] private CanvasGroup Explain;
    [SerializeField, DeEmptyAlert] private TextMeshProUGUI ExplainTitle;
    [SerializeField, DeEmptyAlert] private TextMeshProUGUI Explanation;
    [SerializeField, DeEmptyAlert] private TextMeshProUGUI DimensionsTitle;
    /// <summary>
    /// ExplainCard reads indices 0 to 5, so it needs at least six entries.
    /// </summary>
    [SerializeField] CanvasGroup[] ExplainSymbols;

    [DeHeader("Picked feedback", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
    public CanvasGroup PickedPanel;

    public TextMeshProUGUI Title;
    /// <summary>
    /// DescribeAllSelectedCards fills the first five rows, and the array length sets when the
    /// buttons appear.
    /// </summary>
    public RectTransform[] CardRows;

    public CanvasGroup ButtonsContainer;

    public Button Cancel;
    public Button Play;
    public Button DoneBtn;

    public CanvasGroup MessagePanel;
    public TextMeshProUGUI MessageText;

    public CanvasGroup NoCardsFeedbackPanel;
    public TextMeshProUGUI NoCardsFeedbackText;

    FVManager FVI;
    GlobalUISettings UI;
    /// <summary>
    /// Holds the Type strings of the picked cards. CardClicked caps it at five, and SetupCards
    /// recreates it.
    /// </summary>
    List<string> selectedMatchCards;

    /// <summary>
    /// Holds the deck cards in layout order, so a cardIndex value maps to a card here. The filler
    /// card from DrawCards is not added.
    /// </summary>
    List<RectTransform> cardList;
    public static MatchDeckBuilder I;
    /// <summary>
    /// Counts the cards made by DrawCards and is used for the "available" figures in the picker
    /// text.
    /// </summary>
    int totalMatchCards;
    RectTransform lastRowBuilt;
    /// <summary>
    /// Counts the cards placed in lastRowBuilt. Once it reaches CardPerRow, the next card starts a
    /// new row.
    /// </summary>
    int numberOfChildrenlastRow;

    /// <summary>
    /// Index into cardList of the focused card, or -1 while the Done button has focus.
    /// </summary>
    public int cardIndex;

    void Awake() {
      // The first instance becomes the singleton, and any later instance destroys its own
      // GameObject.
      if (I == null) {
        I = this;
        IntroCloseButton.gameObject.SetActive(false);
        // When the safe area is more than 100 pixels shorter than the screen, 100 is added to the
        // top padding so the first row sits lower.
        if (Screen.height - Screen.safeArea.height > 100) {
          DeckRowsContainer.GetComponent<VerticalLayoutGroup>().padding.top += 100;
        }
        cardList = new List<RectTransform>();
      } else {
        Debug.Log(GetType().Name + " DUPLICATED!");
        Destroy(gameObject);
      }
    }

    // OWN INPUT : ---------------------------------------------------------

    public void SelectPrevCard() {
      // Going back from the Done button focuses the last card and resets the Play button tint.
      if (cardIndex == -1) {
        cardIndex = cardList.Count - 1;
        RestorePlayBtn();
      }
      else {
        int prevIndex = cardIndex - 1;
        // At the first card, going back does nothing.
        if (prevIndex < 0) {
          return;
        }
        RestoreCurrentCard();
        cardIndex = prevIndex;
      }
      AdjustScroll();
      SelectCard(cardList[cardIndex].transform);
    }

    public void SelectNextCard() {
      // With the Done button focused there is no next card. Past the last card, focus moves to
      // Done.
      if (cardIndex == -1) { return; }
      RestoreCurrentCard();
      int nextIndex = cardIndex + 1;
      if (nextIndex >= cardList.Count) {
        SelectDoneBtn();
        return;
      }
      cardIndex = nextIndex;
      AdjustScroll();
      SelectCard(cardList[cardIndex].transform);
    }

    public void SelectDownCard() {
      if (cardIndex == -1) { return; }

      RestoreCurrentCard();
      // Example with 4 per row and 10 cards: rowsInDeck is 3, so the last row starts at index 8.
      // Index 9 goes to Done. Index 8 is not past 8, so it steps to 12 and the loop below clamps
      // it to 9. Index 5 goes to 9.
      int nextIndex = cardIndex + CardPerRow;
      int numberCompleteRows = cardList.Count / CardPerRow;
      int remainder = cardList.Count % CardPerRow;
      int extraRow = remainder == 0 ? 0 : 1;
      int rowsInDeck = numberCompleteRows + extraRow;


      // last row:
      if (cardIndex > ((rowsInDeck - 1) * CardPerRow)) {
        //if here, we in the last row
        SelectDoneBtn();
        return;
      }
      // When the row below is shorter, the target steps back to the last card. If that lands on or
      // before the current card, focus goes to Done.
      while (nextIndex >= cardList.Count) {
        nextIndex--;
        if (nextIndex <= cardIndex) {
          SelectDoneBtn();
          return;
        }
      }
      cardIndex = nextIndex;
      AdjustScroll();
      SelectCard(cardList[cardIndex]);
    }

    public void SelectUpCard() {
      // From the Done button, up selects the last card, just as previous does.
      if (cardIndex == -1) {
        cardIndex = cardList.Count - 1;
        RestorePlayBtn();
      }
      else {
        int prevIndex = cardIndex - CardPerRow;
        // Going up from the top row moves focus to the Done button.
        if (prevIndex < 0) {
          RestoreCurrentCard();
          SelectDoneBtn();
          AdjustScroll();
          return;
        }
        RestoreCurrentCard();
        cardIndex = prevIndex;
      }
      AdjustScroll();
      SelectCard(cardList[cardIndex]);
    }

    // END OWN INPUT : -----------------------------------------------------
    public void AdjustScroll() {
      float posToSet = 0;
      // Row height is the prefab height plus 45, or plus 120 when IsHDVersion is set.
      float rowHeight = DeckBuilderRowPrefab.GetComponent<RectTransform>().sizeDelta.y  + 30 + 15;
      if (FVManager.I().IsHDVersion) {
        rowHeight = DeckBuilderRowPrefab.GetComponent<RectTransform>().sizeDelta.y + (60 * 2);
      }

      // cardIndex / CardPerRow is integer division, so Ceil receives a whole number and the result
      // is the floored row. For example, index 6 with 4 per row gives row 1.
      float rowAtIndex = Mathf.Ceil(cardIndex / CardPerRow);
      float parentHeight = DeckRowsContainer.sizeDelta.y;
      float soughtHeight = (rowHeight) * (rowAtIndex);
      // A normalized position of 1 is the top. Example: a row height of 245 and a container of 800
      // give 1 - 245/555 ≈ 0.56 for row 1.
      posToSet = (1 - (soughtHeight / (parentHeight - rowHeight)));
      // A tween is started only when the target differs from the current position.
      if (posToSet != DeckBuilderScroll.verticalNormalizedPosition) {
        DeckBuilderScroll.DOVerticalNormalizedPos(posToSet, 0.2f);
      }
    }

    public void SelectDoneBtn() {
      // Setting -1 tells the other Select* methods that the Done button has focus.
      cardIndex = -1;
      MatchReportInput input = GameObject.FindObjectOfType<MatchReportInput>();
      if (input) {
        input.FocusOnUIElement(DoneBtn.transform);
      }
    }

    public void SelectCard(Transform card) {
      // Highlighting happens only when IsHDVersion is set and a MatchReportInput exists. It shows
      // the card's child tagged TT.ThirdImage.
      if (FVManager.I().IsHDVersion) {
        MatchReportInput input = GameObject.FindObjectOfType<MatchReportInput>();
        if (input) {

          input.FocusOnUIElement(card);
          Image img = card.GetComponent<Image>();
          GameObject selectedFeedback = TT.FindGameObjectChildWithTag(card.gameObject, TT.ThirdImage);
          if (img) {
            selectedFeedback.gameObject.SetActive(true);
          }
        }
      }
    }

    /// <summary>
    /// Entry point of the screen. The shuffle reorders CalcesterFullDeck in place, so the card
    /// layout and cardList follow the new order.
    /// </summary>
    public void SetupCards() {
      UI = FVManager.I().UISettings;
      Cancel.GetComponentInChildren<TextMeshProUGUI>().text = OL.I18n.T("CARD_SELECT_CANCEL");
      Play.GetComponentInChildren<TextMeshProUGUI>().text = OL.I18n.T("CARD_SELECT_OK");
      PickerButtonOkText.text = OL.I18n.T("PICKER_DONE");

      NoCardsFeedbackPanel.alpha = 0;
      NoCardsFeedbackPanel.gameObject.SetActive(false);
      MessagePanel.alpha = 0;
      MessagePanel.gameObject.SetActive(false);
      PickedPanel.alpha = 0;
      PickedPanel.gameObject.SetActive(false);

      selectedMatchCards = new List<string>();
      numberOfChildrenlastRow = 0;
      TT.Shuffle(TheMatch.I.RS.CalcesterFullDeck);

      IntroCards();
    }

    void IntroCards() {
      // With an empty deck there is nothing to pick, so play starts at once with an empty
      // selection.
      if (TheMatch.I.RS.CalcesterFullDeck.Count == 0) {
        DoPlay();
        return;
      }
      MatchUIManager.I.PanelTransitionIn();
      PickerPanel.gameObject.SetActive(true);
      if (FVManager.I().IsHDVersion) {
        // Input is re-enabled one second after the panel opens.
        DOVirtual.DelayedCall(1, () => {
          InputManager.InputCollectRemapRaise.I.EnableInput(true);
        });
      }

      FocusOnCloseIntro();
      IntroPanel.gameObject.SetActive(true);
      IntroPanel.alpha = 1;
      IntroPanelContents.DOFade(1, UI.FadeMedium);
      IntroText.text = "";
      IntroTextSub.text = "";
      TT.RevealCharactersConfig intro = new TT.RevealCharactersConfig(IntroText, OL.I18n.T("BUILD_DECK_INTRO"), FVManager.I().UISettings.TextCharWriteSpeedFast, FVManager.I().UISettings.TextCharInducedPause);
      IntroTextSub.text = OL.I18n.T("BUILD_DECK_INTRO_SUB");
      // The cards are built only after the intro text has finished revealing and its pause has
      // passed, at the same moment the close button appears.
      intro.CallbackOnCompletionAfterPause = () => {
        IntroCloseButton.gameObject.SetActive(true);
        DrawCards();
      };
      TT.RevealCharacters(intro);

    }

    /// <summary>
    /// Fades out the intro contents, then the panel, and deactivates the panel once it has faded.
    /// The music group fade here is undone by DoPlay's FadeIn.
    /// </summary>
    public void CloseInfo() {
      TT.FadeOut(IntroPanelContents, FVManager.I().UISettings.FadeFast, () => {
        IntroPanel.DOFade(0, FVManager.I().UISettings.FadeFast).OnComplete(() => {
          IntroPanel.gameObject.SetActive(false);
        });
      });
      DeAudioManager.FadeTo(DeAudioGroupId.Music, 0.4f, 1.5f);
    }

    void DrawCards() {
      // One row more than needed is reserved. Example: 10 cards at 4 per row gives ceil(2.5)+1 = 4
      // rows. The condition below is false only for an empty deck, which IntroCards has already
      // diverted.
      float numberRows2Build = Mathf.Ceil(TheMatch.I.RS.CalcesterFullDeck.Count / (float)CardPerRow) + 1;
      if (numberRows2Build > 1) {
        float rowH = DeckBuilderRowPrefab.GetComponent<RectTransform>().sizeDelta.y;
        if (FVManager.I().IsHDVersion) {
          if (numberRows2Build == 2)
            rowH += 150;
          if (numberRows2Build == 3) {
            rowH += 100;
          }
        }
        DeckRowsContainer.sizeDelta = new Vector2(0, numberRows2Build * rowH);
      }
      lastRowBuilt = null;

      foreach (CardType element in TheMatch.I.RS.CalcesterFullDeck) {
        // A new row is created for the first card and whenever the current row already holds
        // CardPerRow cards.
        if (lastRowBuilt == null || numberOfChildrenlastRow > CardPerRow - 1) {
          lastRowBuilt = Instantiate(DeckBuilderRowPrefab, DeckRowsContainer);
          numberOfChildrenlastRow = 0;
        }
        RectTransform newCard = InstantiateCard(element);
        totalMatchCards++;
        numberOfChildrenlastRow++;
        cardList.Add(newCard);
      }
      Delogger.Log("CARD", "Start deck building");
      if (FVManager.I().IsHDVersion) {
        Delogger.Log("INPUT", "true");
        InputManager.InputCollectRemapRaise.I.EnableInput(true);
      }
      PickerTitle.text = OL.I18n.T("BUILD_DECK_SELECT_TITLE");
      PickerCardsAvailable.text = OL.I18n.T("BUILD_DECK_SELECT_TITLE_%%", totalMatchCards.ToString());

      // When IsHDVersion is off and the deck count is odd and above 1, an invisible copy of the
      // first card is added to fill the last row. It is not counted in totalMatchCards or added to
      // cardList.
      if (TheMatch.I.RS.CalcesterFullDeck.Count > 1 && !TT.IsEven(TheMatch.I.RS.CalcesterFullDeck.Count) && !FVManager.I().IsHDVersion) {
        RectTransform newCard = InstantiateCard(TheMatch.I.RS.CalcesterFullDeck[0]);
        newCard.name = "Filler";
        newCard.GetComponent<Image>().enabled = false;
        foreach (Transform child in newCard.transform) {
          child.gameObject.SetActive(false);
        }
      }
    }

    /// <summary>
    /// Parents the card under lastRowBuilt, so a row must exist first. A null type returns the bare
    /// prefab with no listeners.
    /// </summary>
    RectTransform InstantiateCard(CardType cardType) {
      RectTransform instantiatedCard = Instantiate(DeckBuilderCardPrefab, lastRowBuilt);

      if (cardType == null) { return instantiatedCard; }

      string type = cardType.Type + "";
      // The GameObject name doubles as the lookup key. Both listeners read the name when clicked,
      // and CardClicked finds the card with GameObject.Find by that name.
      instantiatedCard.name = type;
      instantiatedCard.GetComponentInChildren<TextMeshProUGUI>().text = cardType.Description();

      Sprite sprite = cardType.Image();
      if (sprite != null) {
        TT.FindGameObjectChildWithTag(instantiatedCard.gameObject, "CardImage").GetComponent<Image>().overrideSprite = sprite;
      }

      instantiatedCard.GetComponent<Button>().onClick.AddListener(delegate { CardClicked(instantiatedCard.name); });

      TT.FindGameObjectChildWithTag(instantiatedCard.gameObject, TT.SecondImage).GetComponent<UIButtonDefault>().onClick.AddListener(delegate { ExplainCard(instantiatedCard.name); });
      return instantiatedCard;
    }


    /// <summary>
    /// The key must be present in CardType.CardTypes. Up to six altered dimensions are shown, in
    /// dictionary enumeration order, and any dimensions beyond six are not shown.
    /// </summary>
    public void ExplainCard(string cardType) {
      CardType cT = CardType.CardTypes[cardType];
      GameObject ExplainSmallCard = TT.FindGameObjectChildWithTag(Explain.gameObject, TT.FirstImage);
      ExplainSmallCard.transform.SetLocalScale(0.3f);

      ExplainTitle.text = cT.Description();
      Explanation.text = cT.Explanation();
      DimensionsTitle.text = OL.I18n.T("CARD_EXPLAIN_MAGIC_TITLE");
      Explain.alpha = 0;
      Explain.gameObject.SetActive(true);
      Dictionary<string, TT.RelativeFinNum> dims = cT.GetAlteredDimensions();

      for (int i = 0; i < 6; i++) {
        CanvasGroup symbol = ExplainSymbols[i];
        if (dims.Count > i) {

          symbol.gameObject.SetActive(true);
          GameObject symbolImage = TT.FindGameObjectChildWithTag(symbol.gameObject, TT.SecondImage);
          Sprite sprite = FVManager.I().CardImages.GetSpriteForEffectSymbol(dims.ElementAt(i).Key);
          symbolImage.GetComponent<Image>().overrideSprite = sprite;
          symbol.alpha = 1;

        }
        else {
          symbol.gameObject.SetActive(false);
        }
      }


      TT.FadeInCallback(Explain, UI.FadeFast);
      ExplainSmallCard.transform.DOScale(1, 0.3f);
      FVAudioManager.Play("WHOOSH");
      // Flips the small card by turning it edge-on to -90 degrees and back, then gives it a scale
      // punch.
      ExplainSmallCard.transform.DORotate(new Vector3(0, -90, 0), 0.1f).SetEase(Ease.OutQuad).OnComplete(() => {
        ExplainSmallCard.transform.DORotate(new Vector3(0, 0, 0), 0.1f).SetEase(Ease.OutQuad).OnComplete(() => {
          ExplainSmallCard.transform.DOPunchScale(new Vector3(0.1f, 0.1f), 0.2f, 1, 0.5f);
        });
      });
    }

    public void CloseExplanation() {
      TT.FadeOut(Explain, UI.FadeFast);
      FVAudioManager.Play("PRRR");
    }
    /// <summary>
    /// Toggles a card: removes it if already picked, otherwise adds it unless five are picked
    /// already.
    /// </summary>
    public void CardClicked(string cardType) {
      FVAudioManager.Play("BAR");
      PlatformHapticManager.I.TriggerImpactMedium();
      CardType cT = CardType.CardTypes[cardType];
      GameObject card = GameObject.Find(cardType);

      if (selectedMatchCards.Contains(cT.Type)) {
        selectedMatchCards.Remove(cT.Type);
        TT.FindGameObjectChildWithTag(card, "Specific/CardSelected").gameObject.SetActive(false);
        card.transform.DOPunchScale(new Vector3(-0.05f, -0.05f), 0.2f, 1, 0.5f);
      }
      //check not full deck
      else if (selectedMatchCards.Count == 5) {
        DoMessage(OL.I18n.T("CARD_UNSELECT"), true);
      }
      else {
        selectedMatchCards.Add(cT.Type);
        TT.FindGameObjectChildWithTag(card, "Specific/CardSelected").gameObject.SetActive(true);
        card.transform.DOPunchScale(new Vector3(-0.05f, -0.05f), 0.2f, 1, 0.5f);
        // The fifth pick (Count 5 > 4) opens the confirmation at once.
        if (selectedMatchCards.Count > 4) {
          DoOfferPlay();
        }
      }


      // Example: with 12 cards and 3 picked, the text gets "3" and "9".
      PickerCardsAvailable.text = OL.I18n.T("BUILD_DECK_SELECT_TITLE_%%_%%", selectedMatchCards.Count.ToString(), (totalMatchCards - selectedMatchCards.Count).ToString());
    }

    void DescribeAllSelectedCards() {
      MessageText.text = "";
      // With no picks, only the empty-selection feedback is shown, and the method returns before
      // the rows and buttons are touched.
      if (selectedMatchCards.Count == 0) {
        Title.text = OL.I18n.T("NO_CARDS_PICKED_FOR_MATCH_TITLE"); ;
        NoCardsFeedbackText.text = OL.I18n.T("NO_CARDS_PICKED_FOR_MATCH");
        TT.FadeIn(NoCardsFeedbackPanel, 0.5f, false, 2, 0.5f, 1, null);
        return;
      }
      if (selectedMatchCards.Count == 1) {
        Title.text = OL.I18n.T("CARD_PICKED_FOR_MATCH");
      }
      else {
        Title.text = OL.I18n.T("CARDS_PICKED_FOR_MATCH");
      }

      NoCardsFeedbackPanel.alpha = 0;
      NoCardsFeedbackPanel.gameObject.SetActive(false);
      ButtonsContainer.alpha = 0;

      // Five rows are filled, and each shown line fades in 0.15 s after the one before: 0, 0.15,
      // 0.3, 0.45 and 0.6 s.
      for (int i = 0; i < 5; i++) {
        RectTransform row = CardRows[i];
        GameObject CardLayoutLine = TT.FindGameObjectChildWithTag(row.gameObject, "CardLayoutLine");

        if (selectedMatchCards.Count > i) {
          CardLayoutLine.GetComponent<CanvasGroup>().alpha = 0;
          CardLayoutLine.gameObject.SetActive(true);
          TextMeshProUGUI label = row.GetComponentInChildren<TextMeshProUGUI>();
          Image image = TT.FindGameObjectChildWithTag(row.gameObject, "CardLayoutLineImage").GetComponentInChildren<Image>();

          CardType cT = CardType.CardTypes[selectedMatchCards[i]];
          label.text = cT.Description();
          Sprite thumb = cT.Thumb();
          if (thumb != null) {
            image.overrideSprite = thumb;
          }

          DOVirtual.DelayedCall(i * 0.15f, () => {
            CardLayoutLine.GetComponent<CanvasGroup>().DOFade(1, UI.FadeFast);
            CardLayoutLine.transform.DOPunchScale(new Vector3(0.06f, 0.06f, 0), 0.15f, 10, 20);
            image.SetAlpha(1);
            FVAudioManager.Play("PRRR");
          });
        }
        else {
          CardLayoutLine.gameObject.SetActive(false);
        }
      }
      // With 5 rows the buttons fade in after 1 s, after the last line has started.
      DOVirtual.DelayedCall(CardRows.Length * 0.2f, () => {
        ButtonsContainer.DOFade(1, UI.FadeFast);
        ButtonsContainer.transform.DOPunchScale(new Vector3(0.06f, 0.06f, 0), 0.15f, 10, 20);
        FVAudioManager.Play("PRRR");
      });
    }

    public void DoMessage(string text, bool alsoClose) {
      MessageText.text = text;
      // alsoClose is passed through to TT.FadeIn.
      TT.FadeIn(MessagePanel, 0.4f, alsoClose, 2, 0.3f, 1);
    }

    /// <summary>
    /// Closes the confirmation. When IsHDVersion is set, it gives deck input back and focuses the
    /// first card, so cardList must not be empty.
    /// </summary>
    public void ClosePicked() {

      TT.FadeOut(PickedPanel, 0.2f);
      if (FVManager.I().IsHDVersion) {
        MatchReportInput input = GameObject.FindObjectOfType<MatchReportInput>();
        cardIndex = 0;
        input.SwitchToDeckBuilderInput();
        SelectCard(cardList[0].transform);
        AdjustScroll();
      }
    }

    public void DoOfferPlay() {
      // When IsHDVersion is set, focus goes to Play after 0.1 s and input switches to the confirm
      // mode.
      DescribeAllSelectedCards();
      Cancel.gameObject.SetActive(true);
      Play.gameObject.SetActive(true);
      TT.FadeIn(PickedPanel, 0.4f, false, 2, 0.5f, 1);
      if (FVManager.I().IsHDVersion) {

        MatchReportInput input = GameObject.FindObjectOfType<MatchReportInput>();
        input.FocusOnUIElement(0.1f, Play.transform);
        input.SwitchToDeckConfirm();
      }
    }

    public void DoPlay() {

      // Match input replaces deck input, and input is disabled before the transition starts.
      if (FVManager.I().IsHDVersion) {
        MatchReportInput input = GameObject.FindObjectOfType<MatchReportInput>();
        input.SwitchToMatchInput();
        Delogger.Log("INPUT", "false");
        InputManager.InputCollectRemapRaise.I.EnableInput(false);
      }
      TT.MakeButtonSafeForOneSec();
      // The selection is copied into a new list, so later changes to selectedMatchCards don't
      // reach the match setup.
      List<string> finalDeck = new List<string>();
      finalDeck.AddRange(selectedMatchCards);
      TheMatch.I.RS.SetupMatchAfterCards(finalDeck);
      MatchUIManager.I.OpenClosePanel.gameObject.SetActive(true);

      // While OpenClosePanel is fully shown, BuildDeck ends, the deck panel is swapped for the
      // match panel, the music fades back in and the stadium is covered. The panel then fades out.
      MatchUIManager.I.OpenClosePanel.DOFade(1, 0.3f).OnComplete(() => {
        TheMatch.I.BuildDeck.End();
        MatchUIManager.I.OpenClosePanel.DOFade(0, 0.3f).OnComplete(() => {
          MatchUIManager.I.OpenClosePanel.gameObject.SetActive(false);
        });
        MatchUIManager.I.DeckPanel.gameObject.SetActive(false);
        DeAudioManager.FadeIn(DeAudioGroupId.Music, 1.5f);
        MatchUIManager.I.MatchPanel.alpha = 0;
        MatchUIManager.I.MatchPanel.gameObject.SetActive(true);
        PitchManager.I.CoverStadium();
        MatchUIManager.I.MatchPanel.DOFade(1, 0.5f);
        PickedPanel.DOFade(0, 0.5f).OnComplete(() => {
          PickedPanel.gameObject.SetActive(false);
        });
      });
    }
    /// <summary>
    /// On HD, focus starts on the intro close control.
    /// </summary>
    void FocusOnCloseIntro() {
      if (FVManager.I().IsHDVersion) {
        MatchReportInput input = GameObject.FindObjectOfType<MatchReportInput>();
        input.FocusOnCloseDeckIntro();
      }
    }
    /// <summary>
    /// Needs a valid cardIndex: every caller checks for -1 or a range before calling. Resets the
    /// tint and hides the selection highlight.
    /// </summary>
    void RestoreCurrentCard() {

      Image img = cardList[cardIndex].GetComponent<Image>();
      GameObject selectedFeedback = TT.FindGameObjectChildWithTag(img.gameObject, TT.ThirdImage);
      if (img) {
        img.color = Color.white;
        selectedFeedback.gameObject.SetActive(false);
      }
    }

    /// <summary>
    /// Resets the Play button tint when navigation leaves it for the last card.
    /// </summary>
    void RestorePlayBtn() {
      Image img = Play.GetComponent<Image>();
      if (img) {
        img.color = Color.white;
      }
    }

    /// <summary>
    /// Only acts when IsHDVersion is set. It focuses the first card, so DrawCards must have filled
    /// cardList first.
    /// </summary>
    public void StartDeckBuilding() {
      if (FVManager.I().IsHDVersion) {
        MatchReportInput input = GameObject.FindObjectOfType<MatchReportInput>();
        input.SwitchToDeckBuilderInput();
        cardIndex = 0;
        SelectCard(cardList[0]);
        AdjustScroll();
      }
    }
  }
}
