/*
 * Routes each input action from the input manager to the match screen's buttons, panels and card
 * views, based on a current phase. The base class calls ManageInput, which switches on inputPhase
 * and hands the action to a reader for that phase. In the Match phase, ReadMatchInput makes a
 * second choice based on the input manager's current context: settings, info or commands, or live
 * match. The public Push and SwitchTo methods set the phase, and UI events or other match code
 * call them. Most of them save the old phase in prevInputPhase, and many also force focus onto a
 * close button and call SlowDownInput.
 */
using DG.DeInspektor.Attributes;
using DG.Debugging;
using FootballDrama;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


public class MatchReportInput : InputScene
    {
        #region enum
        /// <summary>
        /// Selects which reader ManageInput uses. LateInit starts every session in Default, and
        /// PushBtnTeamDetail flips between OpenDetail and OpenInfo.
        /// </summary>
        public enum MatchReportInputPhase
        {
            Default,
            Tutorial,
            Match,
            MatchTeamInfo,
            MatchPlayCard,
            MatchCardConfirm,
            MatchCardEffect,
            MatchEmulator,
            HalfTime,
            DeckBuilder,
            ConfirmDeckBuilder,
            WonCard,
            OpenDetail,
            OpenInfo
        }
        #endregion

        #region properties

        /// <summary>
        /// Targets for ForceFocus or FocusOnUIElement when the matching panel opens, so a pad or
        /// keyboard lands on its close control.
        /// </summary>
        [Header("UI elements helpful for the flow")]
        public UICardRoller CardRoller;
        public MatchDeckBuilder DeckBuilder;
        public Transform CloseInfoPanel;
        public Transform CloseCardEffect;
        public Transform CloseTeamStats;
        public Transform CloseDeckBuilderIntro;
        public Transform CloseSingleMatch;
        public Transform ClosePlayedCard;
        public Transform CloseHalfTime;
        public Transform CloseCaptainHint;
        public Transform ExplainCardPanel;
        public Transform ExplainWonCard;
        public Transform CloseWonCard;
        public Transform InfoDetail;

        /// <summary>
        /// Card buttons indexed by ChangeCardFocus. SwitchToDeckBuilderInput empties the list.
        /// </summary>
        [Header("List of instanciated cards")]
        public List<Transform> CardsBtn;

        /// <summary>
        /// The gameplay readers invoke these buttons' onClick only while the button is
        /// interactable, so pad and keyboard input follows the same enabled state as pointer
        /// clicks.
        /// </summary>
        [Header("Buttons action in scene")]
        public Button ControlBtnAction;
        public Button RiskBtnAction;
        public Button CardBtnAction;
        public Button CloseCardBtn;
        public Button LeftCardBtn;
        public Button RightCardBtn;
        public Button DetailBtnAction;
        public Button RedTeamBtnAction;
        public Button BlueTeamBtnAction;        
        public Button CloseTeamBtn;
        public Button SpeedUpBtnAction;

        /// <summary>
        /// Effects played directly by the PUNCH_LEFT and PUNCH_RIGHT actions, with no button click
        /// in between.
        /// </summary>
        public WhackCommentators PunchLeft;
        public WhackCommentators PunchRight;

        /// <summary>
        /// Last index passed to ChangeCardFocus. It is stored even when the index is out of range
        /// for CardsBtn.
        /// </summary>
        private int activeCard = 0;
        /// <summary>
        /// True while a deck builder card explanation was opened with FIRE2. While it is set, FIRE
        /// and the four directions do nothing in ReadDeckBuilderInput.
        /// </summary>
        private bool bIsLookingCard = false;

        /// <summary>
        /// Serialized, so it shows in the inspector, but LateInit overwrites it with Default.
        /// </summary>
        [SerializeField]
        private MatchReportInputPhase inputPhase;
        /// <summary>
        /// Holds one level of history, not a stack. Two saving switches in a row lose the earlier
        /// phase.
        /// </summary>
        private MatchReportInputPhase prevInputPhase;
        #endregion

        #region public
        /// <summary>
        /// Toggles between OpenDetail and OpenInfo. From any other phase it enters OpenDetail and
        /// focuses InfoDetail with no delay. prevInputPhase is saved before every toggle. Example:
        /// going Match to OpenDetail to OpenInfo leaves prev at OpenDetail, not Match.
        /// </summary>
        public void PushBtnTeamDetail()
        {
            prevInputPhase = inputPhase;
            if (inputPhase == MatchReportInputPhase.OpenDetail)
            {
                inputPhase = MatchReportInputPhase.OpenInfo;
            }
            else if (inputPhase == MatchReportInputPhase.OpenInfo)
            {
                inputPhase = MatchReportInputPhase.OpenDetail;
            }
            else
            {
                inputPhase = MatchReportInputPhase.OpenDetail;

                FocusOnUIElement(0f, InfoDetail);
            }
        }

        public void PushBtnDeck()
        {
            // Pressing the deck button while the Special button is not interactable leaves both
            // the phase and the history unchanged.
            if(!MatchUIButtonsManager.I.Special.interactable)
            {
                return;
            }

            prevInputPhase = inputPhase;
            inputPhase = MatchReportInputPhase.MatchPlayCard;
            InputManager.InputCollectRemapRaise.I.SlowDownInput(0.7f);
        }

        /// <summary>
        /// Unlike PushBtnDeck, this does not save prevInputPhase.
        /// </summary>
        public void PushBtnTeam()
        {
            inputPhase = MatchReportInputPhase.MatchTeamInfo;
            InputManager.InputCollectRemapRaise.I.SlowDownInput(0.7f);
        }

        public void PushBtnCloseTeam()
        {
            inputPhase = MatchReportInputPhase.Match;
            InputManager.InputCollectRemapRaise.I.SlowDownInput(0.7f);
        }

        /// <summary>
        /// Focus returns to the control button before the phase becomes Match. prevInputPhase is
        /// left untouched.
        /// </summary>
        public void PushBtnCloseCard()
        {
            InputManager.InputCollectRemapRaise.I.ForceFocus(ControlBtnAction.transform);
            inputPhase = MatchReportInputPhase.Match;
        }

        public void PushBtnInfoDetail()
        {
            inputPhase = MatchReportInputPhase.OpenInfo;
        }
        #endregion

        #region manage input
        /// <summary>
        /// Reached only from ReadMatchInput when the context is SETTINGS. direction is forwarded as
        /// given to the volume, resolution or focus helper.
        /// </summary>
        private void ReadSettingsInput(InputManager.InputAction inputAction, int direction)
        {
            switch (inputAction)
            {
                case InputManager.InputAction.FIRE:
                    Fire();
                    break;
                case InputManager.InputAction.LEFT:
                case InputManager.InputAction.RIGHT:
                    // LEFT and RIGHT adjust the focused volume slider or resolution field. On any
                    // other element they move focus sideways.
                    if (InputManager.InputCollectRemapRaise.I.GetFocused() == VolumeSlider)
                    {
                        ManageVolume(direction);
                    }
                    else if (InputManager.InputCollectRemapRaise.I.GetFocused() == ResolutionField)
                    {
                        ManageResolution(direction);
                    }
                    else
                    {
                        ChangeFocusHorizontal(direction);
                    }
                    break;
                case InputManager.InputAction.UP:
                case InputManager.InputAction.DOWN:
                    ChangeFocusByDirection(direction);
                    break;
                case InputManager.InputAction.CANCEL:
                // Both CANCEL and OPTIONS close settings: they raise OnCloseSettings first, then
                // simulate a click on the close button.
                case InputManager.InputAction.OPTIONS:

                    OnCloseSettings.Invoke();
                    CloseSettingsbtn.onClick.Invoke();

                    break;
            }
        }

        /// <summary>
        /// Second-level dispatch for the Match phase, based on the input manager's context rather
        /// than on inputPhase. A context not listed here ignores the action.
        /// </summary>
        private void ReadMatchInput(InputManager.InputAction inputAction, int direction)
        {
            switch (InputManager.InputCollectRemapRaise.I.GetCurrentContext())
            {
                case InputManager.InputContext.SETTINGS:
                    ReadSettingsInput(inputAction, direction);
                    break;
                case InputManager.InputContext.INFO:
                // In the INFO and COMMANDS contexts only FIRE and CANCEL act, and both activate
                // the focused element through Fire.
                case InputManager.InputContext.COMMANDS:
                    Delogger.Log("INPUT", "close commands!");
                    if (inputAction == InputManager.InputAction.FIRE || inputAction == InputManager.InputAction.CANCEL)
                    {
                        Delogger.Log("INPUT", "FIRE close commands!");
                        Fire();
                    }
                    break;
                case InputManager.InputContext.MATCH:
                    ReadPlayMatchInput(inputAction);
                    break;
            }
        }

        /// <summary>
        /// Each face button shares a handler with a direction: FIRE/LEFT for control, FIRE2/UP for
        /// detail, CANCEL/RIGHT for risk, and CANCEL2/DOWN for card. Every case checks interactable
        /// before it clicks.
        /// </summary>
        private void ReadPlayMatchInput(InputManager.InputAction inputAction)
        {
            switch (inputAction)
            {
                case InputManager.InputAction.FIRE:
                case InputManager.InputAction.LEFT:
                    if (ControlBtnAction.interactable)
                    {
                        Delogger.Log("INPUT", "push fire-control btn");
                        ControlBtnAction.onClick.Invoke();
                    }
                    break;
                case InputManager.InputAction.FIRE2:
                case InputManager.InputAction.UP:
                    // Detail needs its object active in the hierarchy as well as the control
                    // button interactable.
                    if (DetailBtnAction.gameObject.activeInHierarchy && ControlBtnAction.interactable)
                    {
                        DetailBtnAction.onClick.Invoke();
                    }
                    break;
                case InputManager.InputAction.CANCEL:
                case InputManager.InputAction.RIGHT:
                    if (RiskBtnAction.interactable)
                    {
                        Delogger.Log("INPUT", "push risk-cancel btn");
                        RiskBtnAction.onClick.Invoke();
                    }
                    break;
                case InputManager.InputAction.CANCEL2:
                case InputManager.InputAction.DOWN:
                    // The card button fires only when card, risk and control are all interactable.
                    if (CardBtnAction.interactable && RiskBtnAction.interactable && ControlBtnAction.interactable)
                    {
                        CardBtnAction.onClick.Invoke();
                    }
                    break;
                case InputManager.InputAction.FIRE_LEFT:
                    // IsCalcHome sets which side each shoulder action maps to. When it is true,
                    // FIRE_LEFT clicks red and FIRE_RIGHT clicks blue; when it is false they swap.
                    // The interactable check always tests the button named for the action's own
                    // side, whichever button is then clicked.
                    if (RedTeamBtnAction.interactable && ControlBtnAction.interactable)
                    {
                        if (TheMatch.I.RS.IsCalcHome)
                        {
                            RedTeamBtnAction.onClick.Invoke();
                        }
                        else
                        {
                            BlueTeamBtnAction.onClick.Invoke();
                        }
                    }
                    break;
                case InputManager.InputAction.FIRE_RIGHT:
                    if (BlueTeamBtnAction.interactable && ControlBtnAction.interactable)
                    {
                        if (TheMatch.I.RS.IsCalcHome)
                        {
                            BlueTeamBtnAction.onClick.Invoke();
                        }
                        else
                        {
                            RedTeamBtnAction.onClick.Invoke();
                        }
                    }
                    break;
                case InputManager.InputAction.PUNCH_LEFT:
                    // Punches need the risk and control buttons interactable, and they only play
                    // the commentator effect.
                    if (RiskBtnAction.interactable && ControlBtnAction.interactable)
                    {
                        Delogger.Log("INPUT", "push punch left btn");
                        PunchLeft.PlayEfx();
                    }
                    break;
                case InputManager.InputAction.PUNCH_RIGHT:
                    if (RiskBtnAction.interactable && ControlBtnAction.interactable)
                    {
                        Delogger.Log("INPUT", "push punch right btn");
                        PunchRight.PlayEfx();
                    }
                    break;
                case InputManager.InputAction.SPEED_UP:
                    {
                        if (SpeedUpBtnAction.interactable)
                        {
                            Delogger.Log("INPUT", "push speed up btn");
                            SpeedUpBtnAction.onClick.Invoke();
                        }
                    }
                    break;
                case InputManager.InputAction.OPTIONS:
                    // OPTIONS opens settings by clicking SettingsObj, and only while that object
                    // is active in the hierarchy.
                    if (SettingsObj.gameObject.activeInHierarchy)
                    {
                        SettingsObj.onClick.Invoke();
                    }
                    break;
            }
        }

        /// <summary>
        /// Any of the four confirm or cancel actions closes the team panel through its button.
        /// </summary>
        private void ReadTeamInfoInput(InputManager.InputAction inputAction)
        {
            switch (inputAction)
            {
                case InputManager.InputAction.FIRE:
                case InputManager.InputAction.CANCEL:
                case InputManager.InputAction.FIRE2:
                case InputManager.InputAction.CANCEL2:
                    if (CloseTeamBtn.interactable)
                    {
                        CloseTeamBtn.onClick.Invoke();
                    }
                    break;
            }
        }

        /// <summary>
        /// In the card hand, FIRE activates the focused card, FIRE2 toggles its explanation, CANCEL
        /// closes the hand, and LEFT and RIGHT scroll through the hand.
        /// </summary>
        private void PlayCardInput(InputManager.InputAction inputAction)
        {
            switch (inputAction)
            {
                case InputManager.InputAction.FIRE:
                    Fire();
                    break;
                case InputManager.InputAction.FIRE2:
                    PlayCardExplain();
                    break;
                case InputManager.InputAction.CANCEL:
                    if (CloseCardBtn.interactable)
                    {
                        CloseCardBtn.onClick.Invoke();
                    }
                    break;
                case InputManager.InputAction.LEFT:
                    if (LeftCardBtn.interactable)
                    {
                        LeftCardBtn.onClick.Invoke();
                    }
                    break;
                case InputManager.InputAction.RIGHT:
                    if (RightCardBtn.interactable)
                    {
                        RightCardBtn.onClick.Invoke();
                    }
                    break;
                    
            }
        }

        /// <summary>
        /// Only FIRE acts while a card effect is shown.
        /// </summary>
        private void CardEffectInput(InputManager.InputAction inputAction)
        {
            switch (inputAction)
            {
                case InputManager.InputAction.FIRE:
                    Fire();
                    break;
            }
        }

        /// <summary>
        /// Deck builder navigation. FIRE2 toggles a card explanation, and while one is open the
        /// other actions are blocked by bIsLookingCard.
        /// </summary>
        private void ReadDeckBuilderInput(InputManager.InputAction inputAction)
        {
            switch (inputAction)
            {
                case InputManager.InputAction.FIRE:
                    if (!bIsLookingCard)
                    {
                        Fire();
                    }
                    break;
                case InputManager.InputAction.FIRE2:
                    // FIRE2 does nothing when the Done button has focus. Otherwise the focused
                    // transform's name is taken as the card name for ExplainCard.
                    Transform focusedBtn = InputManager.InputCollectRemapRaise.I.GetFocused();
                    if (focusedBtn != MatchDeckBuilder.I.DoneBtn.transform)
                    {
                        // Whether to close is decided by ExplainCardPanel being active, not by
                        // bIsLookingCard, and the flag is then brought back into step with the
                        // panel.
                        if (ExplainCardPanel.gameObject.activeInHierarchy)
                        {
                            DeckBuilder.CloseExplanation();
                            bIsLookingCard = false;
                        }
                        else
                        {
                            bIsLookingCard = true;
                            string cardName = focusedBtn.name;

                            DeckBuilder.ExplainCard(cardName);
                        }
                    }
                    break;
                case InputManager.InputAction.LEFT:
                    if (!bIsLookingCard)
                    {
                        DeckBuilder.SelectPrevCard();
                    }
                    break;
                case InputManager.InputAction.RIGHT:
                    if (!bIsLookingCard)
                    {
                        DeckBuilder.SelectNextCard();
                    }
                    break;
                case InputManager.InputAction.UP:
                    if (!bIsLookingCard)
                    {
                        DeckBuilder.SelectUpCard();
                    }
                    break;
                case InputManager.InputAction.DOWN:
                    if (!bIsLookingCard)
                    {
                        DeckBuilder.SelectDownCard();
                    }
                    break;
            }
        }

        /// <summary>
        /// Only FIRE and the horizontal directions are read here. LEFT and RIGHT step focus through
        /// the input manager's focus map.
        /// </summary>
        private void ReadConfirmDeckBuilderInput(InputManager.InputAction inputAction)
        {
            switch (inputAction)
            {
                case InputManager.InputAction.FIRE:
                    Fire();
                    break;
                case InputManager.InputAction.LEFT:
                    InputManager.InputCollectRemapRaise.I.FocusNextByMap();
                    break;
                case InputManager.InputAction.RIGHT:
                    InputManager.InputCollectRemapRaise.I.FocusPreviousByMap();
                    break;
            }
        }

        /// <summary>
        /// FIRE2, CANCEL and UP click the detail button, the same one that FIRE2 and UP click in
        /// match play, so the same keys toggle the view.
        /// </summary>
        private void ReadOpenDetailInput(InputManager.InputAction inputAction)
        {
            switch (inputAction)
            {
                case InputManager.InputAction.FIRE:
                    Fire();
                    break;
                case InputManager.InputAction.FIRE2:
                case InputManager.InputAction.CANCEL:
                case InputManager.InputAction.UP:
                    DetailBtnAction.onClick.Invoke();
                    break;
            }

            // Runs after every action in this phase, including actions the switch ignores.
            InputManager.InputCollectRemapRaise.I.SlowDownInput(0.5f);
        }

        private void ReadOpenInfoInput(InputManager.InputAction inputAction)
        {
            switch (inputAction)
            {
                case InputManager.InputAction.FIRE:
                case InputManager.InputAction.CANCEL:
                    Fire();
                    break;
            }
        }

        /// <summary>
        /// LEFT and RIGHT scroll the card roller, and FIRE activates the focused element.
        /// </summary>
        private void ReadDefaultInput(InputManager.InputAction inputAction)
        {
            switch (inputAction)
            {
                case InputManager.InputAction.FIRE:
                    Fire();
                    break;
                case InputManager.InputAction.LEFT:
                    CardRoller.MoveLeft();
                    break;
                case InputManager.InputAction.RIGHT:
                    CardRoller.MoveRight();
                    break;
            }
        }
        #endregion

        #region private

        /// <summary>
        /// Toggles the explanation of the hand card that holds the focused element. It relies on
        /// the focused element sitting three levels below the card root, and on the card having
        /// children named Explain and Top. If nothing is focused, it does nothing.
        /// </summary>
        private void PlayCardExplain()
        {
            Delogger.Log("INPUT", "Explain card");

            var focus = InputManager.InputCollectRemapRaise.I.GetFocused();
            if (focus)
            {
                Transform card = focus.parent.parent.parent;
                Transform explanation = card.Find("Explain");

                if (explanation != null && explanation.gameObject.activeInHierarchy)
                {
                    // Removes the DECK_CARD_ prefix, so a card object named DECK_CARD_X closes the
                    // explanation keyed X.
                    string cardExplanationToClose = card.name.Replace("DECK_CARD_", "");
                    PlayCard.I.CloseExplanation(cardExplanationToClose, false);
                    return;
                }
                // When no explanation is visible, it clicks the first UIButtonDefault under Top,
                // which opens the explanation through that button's own handler.
                Transform top = card.Find("Top");
                if (top)
                {
                    UIButtonDefault topBtn = top.GetComponentInChildren<UIButtonDefault>();
                    if (topBtn)
                    {
                        topBtn.onClick.Invoke();
                    }
                }
            }
        }

        /// <summary>
        /// Cancel actions are handled inside each phase reader instead of here.
        /// </summary>
        protected override void Cancel()
        {
        }

        /// <summary>
        /// Resets the phase to Default, clears the deck builder flag and sets the MATCH context.
        /// prevInputPhase is kept as it was.
        /// </summary>
        protected override void LateInit()
        {
            inputPhase = MatchReportInputPhase.Default;
            bIsLookingCard = false;

            InputManager.InputCollectRemapRaise.I.SetContext(InputManager.InputContext.MATCH);
        }

        /// <summary>
        /// Main dispatcher called by the base class. direction reaches only the Match reader, which
        /// passes it to the settings controls. A phase with no case here ignores the action.
        /// </summary>
        protected override void ManageInput(InputManager.InputAction inputAction, int direction)
        {
            switch (inputPhase)
            {
                case MatchReportInputPhase.Default:
                    ReadDefaultInput(inputAction);
                    break;
                case MatchReportInputPhase.Match:
                    ReadMatchInput(inputAction, direction);
                    break;
                case MatchReportInputPhase.MatchTeamInfo:
                    ReadTeamInfoInput(inputAction);
                    break;
                case MatchReportInputPhase.MatchPlayCard:
                    PlayCardInput(inputAction);
                    break;
                case MatchReportInputPhase.MatchCardEffect:
                    CardEffectInput(inputAction);
                    break;
                case MatchReportInputPhase.DeckBuilder:
                    ReadDeckBuilderInput(inputAction);
                    break;
                case MatchReportInputPhase.ConfirmDeckBuilder:
                    ReadConfirmDeckBuilderInput(inputAction);
                    break;
                case MatchReportInputPhase.HalfTime:
                    // HalfTime, Tutorial and WonCard each accept only FIRE, which activates the
                    // focused close or continue control.
                    if (inputAction == InputManager.InputAction.FIRE)
                    {
                        Fire();
                    }
                    break;
                case MatchReportInputPhase.MatchEmulator:
                    // SPEED_UP or FIRE stops the emulator replay, but only while Replaying is
                    // true. Otherwise the action is ignored.
                    if ((inputAction == InputManager.InputAction.SPEED_UP || inputAction == InputManager.InputAction.FIRE) && EmulatorManagerForWorld.I.Replaying)
                    {
                        EmulatorManagerForWorld.I.StopReplay();
                        InputManager.InputCollectRemapRaise.I.SlowDownInput(0.4f);
                    }
                    break;
                case MatchReportInputPhase.Tutorial:
                    if (inputAction == InputManager.InputAction.FIRE)
                    {
                        Fire();
                    }
                    break;
                case MatchReportInputPhase.WonCard:
                    if (inputAction == InputManager.InputAction.FIRE)
                    {
                        Fire();
                    }
                    break;
                case MatchReportInputPhase.OpenDetail:
                    ReadOpenDetailInput(inputAction);
                    break;
                case MatchReportInputPhase.OpenInfo:
                    ReadOpenInfoInput(inputAction);
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Forces focus only when the index is inside CardsBtn. Example: with 3 cards, index 3 or
        /// -1 is stored in activeCard but focus does not move.
        /// </summary>
        public void ChangeCardFocus(int index)
        {
            activeCard = index;
            if(activeCard >= 0 && activeCard < CardsBtn.Count)
            {
                InputManager.InputCollectRemapRaise.I.ForceFocus(CardsBtn[activeCard]);
            }
        }

        public void FocusOnCloseInfoPanel()
        {
            InputManager.InputCollectRemapRaise.I.ForceFocus(CloseInfoPanel);
        }

        /// <summary>
        /// Along with the focus change, calls SlowDownInput with 4f; SwitchToCardEffectInput also
        /// runs this.
        /// </summary>
        public void FocusOnCloseCardEffect()
        {
            InputManager.InputCollectRemapRaise.I.ForceFocus(CloseCardEffect);
            InputManager.InputCollectRemapRaise.I.SlowDownInput(4f);
        }

        public void FocusOnCloseTeamStats()
        {
            InputManager.InputCollectRemapRaise.I.ForceFocus(CloseTeamStats);
        }

        public void FocusOnCloseSingleMatch()
        {
            InputManager.InputCollectRemapRaise.I.ForceFocus(CloseSingleMatch);
        }

        public void FocusOnCloseDeckIntro()
        {
            InputManager.InputCollectRemapRaise.I.ForceFocus(CloseDeckBuilderIntro);
        }

        public void FocusOnClosePlayedCard()
        {
            InputManager.InputCollectRemapRaise.I.ForceFocus(ClosePlayedCard);
            // Along with the focus change, calls SlowDownInput with 3f.
            InputManager.InputCollectRemapRaise.I.SlowDownInput(3f);
        }

        public void FocusOnCloseWonCard()
        {
            // SlowDownInput gets the focus delay plus 0.1f, so with 0.5f the call is 0.6f, a
            // little longer than the wait before focus reaches CloseWonCard.
            float focusDelay = 0.5f;
            FocusOnUIElement(focusDelay, CloseWonCard);
            InputManager.InputCollectRemapRaise.I.SlowDownInput(focusDelay + 0.1f);
        }

        public void FocusOnCaptainHint()
        {
            InputManager.InputCollectRemapRaise.I.ForceFocus(CloseCaptainHint);
            InputManager.InputCollectRemapRaise.I.SlowDownInput(1f);
        }

        /// <summary>
        /// Saves the phase, enters Match, puts focus on the control button, and then calls
        /// EnableInput as the last step.
        /// </summary>
        public void SwitchToMatchInput()
        {
            prevInputPhase = inputPhase;
            inputPhase = MatchReportInputPhase.Match;
            InputManager.InputCollectRemapRaise.I.ForceFocus(ControlBtnAction.transform);
            
            InputManager.InputCollectRemapRaise.I.EnableInput();
        }

        public void SwitchToDeckBuilderInput()
        {
            prevInputPhase = inputPhase;
            inputPhase = MatchReportInputPhase.DeckBuilder;
            // Emptying the list means ChangeCardFocus moves no focus until CardsBtn has entries
            // again.
            CardsBtn.Clear();
        }

        public void SwitchToDeckConfirm()
        {
            prevInputPhase = inputPhase;
            inputPhase = MatchReportInputPhase.ConfirmDeckBuilder;
        }

        public void SwitchToCardEffectInput()
        {
            prevInputPhase = inputPhase;
            inputPhase = MatchReportInputPhase.MatchCardEffect;
            FocusOnCloseCardEffect();
        }

        public void SwitchToEmulatorInput()
        {
            Delogger.Log("INPUT", "Emulator input");

            prevInputPhase = inputPhase;
            inputPhase = MatchReportInputPhase.MatchEmulator;
        }

        /// <summary>
        /// The focus on the half time close button is scheduled with a 0.5f delay.
        /// </summary>
        public void SwitchToHalfTime()
        {
            prevInputPhase = inputPhase;
            inputPhase = MatchReportInputPhase.HalfTime;
            FocusOnUIElement(0.5f, CloseHalfTime);
        }
        
        public void SwitchToTutorial(Transform target)
        {
            // The context is set to MATCH before entering Tutorial, and the tutorial target gets
            // focus after a 1f delay.
            InputManager.InputCollectRemapRaise.I.SetContext(InputManager.InputContext.MATCH);

            prevInputPhase = inputPhase;
            inputPhase = MatchReportInputPhase.Tutorial;
            FocusOnUIElement(1f, target);
            InputManager.InputCollectRemapRaise.I.SlowDownInput(1f);
        }

        /// <summary>
        /// The focus on the won card explanation is scheduled with a 1f delay.
        /// </summary>
        public void SwitchToWonCard()
        {
            prevInputPhase = inputPhase;
            inputPhase = MatchReportInputPhase.WonCard;
            FocusOnUIElement(1f, ExplainWonCard);
        }

        /// <summary>
        /// Restores one saved step and does not clear the history, so calling it twice leaves the
        /// same phase.
        /// </summary>
        public void SwitchToPrevInputPhase()
        {
            inputPhase = prevInputPhase;
        }

        public void BackToMatch()
        {
            // Acts only from MatchPlayCard or MatchCardEffect. In every other phase the call does
            // nothing.
            if (inputPhase == MatchReportInputPhase.MatchPlayCard || inputPhase == MatchReportInputPhase.MatchCardEffect)
            {
                Delogger.Log("INPUT", "Back to input");

                SwitchToMatchInput();
            }
        }

        /// <summary>
        /// Changes only the input manager's context and leaves inputPhase alone.
        /// </summary>
        public void ReturnToMatchContext()
        {
            InputManager.InputCollectRemapRaise.I.SetContext(InputManager.InputContext.MATCH);
        }

        /// <summary>
        /// True only for the Match phase itself, not for overlay phases such as team info or card
        /// play.
        /// </summary>
        public bool IsMatchPhase()
        {
            return inputPhase == MatchReportInputPhase.Match;
        }
    }
