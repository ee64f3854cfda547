/*
 * Routes fire, cancel, options and direction actions for the dialogue scene according to the
 * current context held by InputCollectRemapRaise.I, so the same button acts differently in
 * dialogue, settings, story-state, results and standings screens. Public methods switch that
 * context and force focus onto a given element, and ManageInput then sends each later action to
 * the reader for that context. A flag and a balloon reference record whether focus sits on a
 * speech balloon, which makes FIRE advance the dialogue through DialogueUIManager instead of
 * calling Fire. Choice-appear events from two managers are subscribed in Start and removed in
 * OnDestroy, so new choices pull focus to the first one.
 */
using DG.Outspoken;
using InputManager;
using UnityEngine;
using UnityEngine.UI;
using DG.Debugging;
using System;
using FootballDrama;

public class DialogueInput : InputScene
{
    #region Members
    /// <summary>
    /// Fallback focus target when FocusOnStoryState receives no week button.
    /// </summary>
    public Transform BtnCloseStoryState;
    /// <summary>
    /// Element focused by FocusOnIntroduction.
    /// </summary>
    public Transform CloseIntroduction;
    #endregion

    #region Private
    /// <summary>
    /// Set only by FocusOnBalloon, and cleared by Start, FocusOnUIElement and SelectFirstChoice; it
    /// decides what FIRE does in the DIALOGUE context.
    /// </summary>
    private bool bOnBalloon;
    /// <summary>
    /// Balloon handed to DialogueUIManager.GoOnClicked when FIRE arrives in balloon mode.
    /// </summary>
    private Transform currentBalloon;
    #endregion

    #region Inherited
    protected override void Start()
    {
        base.Start();
        bOnBalloon = false;
        // Input is switched off on the shared manager when the scene starts.
        InputCollectRemapRaise.I.EnableInput(false);
        // Both subscriptions are paired with removals in OnDestroy.
        DialogueUIManager.I.OnChoiceAppear += SelectFirstChoice;
        SpecialLayoutManager.I.OnChoiceAppear += SelectFirstChoice;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Unsubscribing stops the singletons' events from calling back into this destroyed
        // component.
        DialogueUIManager.I.OnChoiceAppear -= SelectFirstChoice;
        SpecialLayoutManager.I.OnChoiceAppear -= SelectFirstChoice;
    }
    #endregion

    #region Public Methods
    public void FocusOnBalloon(Transform target)
    {
        currentBalloon = target;
        bOnBalloon = true;
    }
    /// <summary>
    /// Focusing any ordinary element leaves balloon mode, so FIRE goes to Fire again.
    /// </summary>
    public override void FocusOnUIElement(Transform target)
    {
        currentBalloon = null;
        bOnBalloon = false;
        InputCollectRemapRaise.I.ForceFocus(target);
    }
    #endregion

    #region Abstract Methods
    protected override void Cancel()
    {
        // Cancel always ends in the INTRO context, whatever the current one is. When leaving
        // SETTINGS, the close callback runs before the context changes. SelectLast then restores
        // the previous selection.
        var currentContext = InputCollectRemapRaise.I.GetCurrentContext();
        InputContext newContext = InputContext.INTRO;
        if (currentContext == InputContext.SETTINGS){
            OnCloseSettings.Invoke();
        }

        InputCollectRemapRaise.I.SetContext(newContext,defaultSelected);
        InputCollectRemapRaise.I.SelectLast();
    }

    protected override void ManageInput(InputAction inputAction, int direction)
    {
        // A global flag drops every action before context dispatch.
        if (OutVar.DisableInput) return;
        switch (InputCollectRemapRaise.I.GetCurrentContext())
        {
            // These contexts ignore all actions here.
            case InputContext.WARNING:
            case InputContext.MATCH:
            case InputContext.LANGUAGE:
                break;

            case InputContext.DIALOGUE:
                ReadDialogueInput(inputAction, direction);
                break;
            case InputContext.SETTINGS:
                ReadInputSettings(inputAction, direction);
                break;
            case InputContext.INFO:
            case InputContext.COMMANDS:
                // In INFO and COMMANDS, FIRE and CANCEL both call Fire, and every other action is
                // ignored.
                if (inputAction == InputAction.FIRE || inputAction == InputAction.CANCEL)
                {
                    Fire();
                }
                break;
            case InputContext.STORY_STATE:
                ReadStoryStateInput(inputAction, direction);
                break;
            case InputContext.RESULTS:
                ReadResultsInput(inputAction, direction);
                break;
            case InputContext.STANDINGS:
                ReadStandingsInput(inputAction, direction);
                break;
        }
    }

    protected override void LateInit()
    {
        // DIALOGUE is the context this scene starts in.
        InputCollectRemapRaise.I.SetContext(InputContext.DIALOGUE);
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Leaves balloon mode so that FIRE acts on the chosen option rather than the balloon.
    /// </summary>
    private void SelectFirstChoice(Transform firstChoice)
    {
        bOnBalloon = false;
        InputCollectRemapRaise.I.ForceFocus(firstChoice);
    }

    /// <summary>
    /// Horizontal moves use direction-based focus in DIALOGUE and horizontal focus in STORY_STATE,
    /// and do nothing in any other context.
    /// </summary>
    private void ManageHorizontal(int direction)
    {
        if (InputCollectRemapRaise.I.IsContext(InputContext.DIALOGUE))
        {
            ChangeFocusByDirection(direction);
        }
        else if (InputCollectRemapRaise.I.IsContext(InputContext.STORY_STATE))
        {
            ChangeFocusHorizontal(direction);
        }
    }

    private void ManageFire()
    {
    }

    private void ReadInputSettings(InputAction inputAction, int direction)
    {
        switch (inputAction)
        {
            case InputAction.FIRE:
                Fire();
                break;
            case InputAction.LEFT:
            case InputAction.RIGHT:
                {
                    // Left and right adjust the volume slider or resolution field when one of them
                    // is focused; otherwise they move focus sideways.
                    if (InputCollectRemapRaise.I.GetFocused() == VolumeSlider)
                    {
                        ManageVolume(direction);
                    }
                    else if (InputCollectRemapRaise.I.GetFocused() == ResolutionField)
                    {
                        ManageResolution(direction);
                    }
                    else
                    {
                        ChangeFocusHorizontal(direction);
                    }

                    break;
                }
            case InputAction.UP:
            case InputAction.DOWN:
                {
                    ChangeFocusByDirection(direction);
                    break;
                }
            case InputAction.CANCEL:
            case InputAction.OPTIONS:

                // CANCEL and OPTIONS both run the close callback and then press the close-settings
                // button.
                OnCloseSettings.Invoke();
                CloseSettingsbtn.onClick.Invoke();

                break;
        }
    }

    private void ReadDialogueInput(InputAction inputAction, int direction)
    {
        switch (inputAction)
        {
            case InputAction.FIRE:
                // In balloon mode, FIRE advances the dialogue through the balloon instead of
                // calling Fire.
                if (!bOnBalloon)
                {
                    Fire();
                }
                else
                {
                    DialogueUIManager.I.GoOnClicked(currentBalloon);
                }
                break;
            case InputAction.UP:
            case InputAction.DOWN:
                ChangeFocusByDirection(direction);
                break;
            case InputAction.LEFT:
            case InputAction.RIGHT:
                ManageHorizontal(direction);
                break;
            case InputAction.OPTIONS:
                // OPTIONS opens settings by pressing the settings button.
                SettingsObj.onClick.Invoke();
                break;
        }
    }

    private void ReadStoryStateInput(InputAction inputAction, int direction)
    {
        switch (inputAction)
        {
            case InputAction.FIRE:
                Fire();
                break;

            case InputAction.UP:
            case InputAction.DOWN:
                // Story state moves vertically with ChangeFocusVertical, unlike the
                // direction-based move used in dialogue.
                ChangeFocusVertical(direction);
                break;
            case InputAction.LEFT:
            case InputAction.RIGHT:
                ManageHorizontal(direction);
                break;
        }
    }

    private void ReadResultsInput(InputAction inputAction, int direction)
    {
        // The scene is searched on every action, and the result may be null, so each branch below
        // checks it before use.
        var weekButtons = UnityEngine.Object.FindObjectOfType<WeekButtonManager>();

        switch (inputAction)
        {
            case InputAction.FIRE:
                Fire();
                break;

            case InputAction.LEFT:   //see previous week
                // The button is pressed only when it is interactable and active in the hierarchy;
                // otherwise LEFT does nothing.
                if (weekButtons != null && weekButtons.PrevWeekBtn.interactable && weekButtons.PrevWeekBtn.gameObject.activeInHierarchy)
                    weekButtons.PrevWeekBtn.onClick.Invoke();
                break;
            case InputAction.RIGHT:  //see next week
                if (weekButtons != null && weekButtons.NextWeekBtn.interactable && weekButtons.NextWeekBtn.gameObject.activeInHierarchy)
                    weekButtons.NextWeekBtn.onClick.Invoke();

                break;

            // CANCEL leaves results only by pressing the close button, so the context change comes
            // from that button's handlers.
            case InputAction.CANCEL:  //close results
                if (weekButtons != null && weekButtons.CloseResultBtn != null)
                {
                    weekButtons.CloseResultBtn.onClick.Invoke();
                }
                break;
        }
    }
    /// <summary>
    /// All four directions go to direction-based focus in standings.
    /// </summary>
    private void ReadStandingsInput(InputAction inputAction, int direction)
    {
        switch (inputAction)
        {
            case InputAction.FIRE:
                Fire();
                break;

            case InputAction.UP:
            case InputAction.DOWN:
            case InputAction.LEFT:
            case InputAction.RIGHT:
                ChangeFocusByDirection( direction );
                break;
        }
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Restores the DIALOGUE context and reselects the last selected element.
    /// </summary>
    public void ReturnToDialogue()
    {
        InputCollectRemapRaise.I.SetContext(InputContext.DIALOGUE);
        InputCollectRemapRaise.I.SelectLast();
    }

    public void SwitchToReadResults(Transform target)
    {
        // The context is set before focus is forced, so the next action is read by
        // ReadResultsInput.
        InputCollectRemapRaise.I.SetContext(InputContext.RESULTS);
        InputCollectRemapRaise.I.ForceFocus(target);
    }
    public void SwitchToStandings(Transform target)
    {
        InputCollectRemapRaise.I.SetContext(InputContext.STANDINGS);
        InputCollectRemapRaise.I.ForceFocus(target);
    }
    /// <summary>
    /// A null week button falls back to the close button. Both paths go through FocusOnUIElement,
    /// which clears balloon mode.
    /// </summary>
    public void FocusOnStoryState(Transform btnWeek = null)
    {
        InputCollectRemapRaise.I.SetContext(InputContext.STORY_STATE);

        if (btnWeek == null)
        {
            FocusOnUIElement(BtnCloseStoryState);            
            Delogger.Log("INPUT", "Focus on close btn " + BtnCloseStoryState.name);
        }

        else
            FocusOnUIElement(btnWeek);

        // Input is slowed with 0.5 here, against 2.5 when the introduction is shown.
        InputCollectRemapRaise.I.SlowDownInput(0.5f);
    }

    public void FocusOnIntroduction()
    {
        // Focus is forced without changing the input context.
        InputCollectRemapRaise.I.ForceFocus(CloseIntroduction);
        InputCollectRemapRaise.I.SlowDownInput(2.5f);
    }
    #endregion
}
