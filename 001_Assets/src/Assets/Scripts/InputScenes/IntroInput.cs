/*
 * Routes the intro scene's input actions to behaviour that depends on the current input context
 * held by InputCollectRemapRaise. ManageInput dispatches each action, and left/right goes through
 * ManageHorizontal. Cancel closes the open panel and restores the previous selection. The public
 * methods are hooks that switch the context and move focus when entering the warning, story state,
 * results or standings views. GetDefaultSelected maps each context to the element focused first.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Debugging;
using FootballDrama;
using InputManager;
using UnityEngine.Events;
using TMPro;

public class IntroInput : InputScene
{
    
    /// <summary>
    /// Focus target used by FocusOnStoryState when it is called without a week button.
    /// </summary>
    [Header("Specific class fields")]
    public Transform BtnCloseStoryState;
    /// <summary>
    /// Returned by GetDefaultSelected while the LANGUAGE context is active.
    /// </summary>
    public Transform DefaultLanguageSelected;
    /// <summary>
    /// Focused when GoToWarning enters WARNING, and returned by GetDefaultSelected in that context.
    /// </summary>
    public Transform DefaultWarningSelected;
    /// <summary>
    /// Raised by Cancel when it closes the LANGUAGE or WARNING panel, before the context is reset.
    /// </summary>
    public UnityEvent OnCloseLanguage, OnCloseWarning;

    protected override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Handles left/right, where direction is negative for left and non-negative for right.
    /// </summary>
    void ManageHorizontal(int direction)
    {
        switch(InputCollectRemapRaise.I.GetCurrentContext())
        {
            case InputContext.SETTINGS:
                // In settings, the volume slider and resolution field take the direction as a
                // value change, so focus only moves when neither is focused.
                if(InputCollectRemapRaise.I.GetFocused() == VolumeSlider)
                    ManageVolume(direction);
                else if(InputCollectRemapRaise.I.GetFocused() == ResolutionField)
                    ManageResolution(direction);
                else
                    ChangeFocusHorizontal(direction);
                break;
            case InputContext.RESULTS:
                // The week manager is looked up on each press. A button is clicked only if it
                // exists, is interactable and is active, so nothing happens at the first or last
                // week.
                var weekButtons = FindObjectOfType<WeekButtonManager>();
                if(direction < 0)
                {   
                    if(weekButtons != null && weekButtons.PrevWeekBtn.interactable && weekButtons.PrevWeekBtn.gameObject.activeInHierarchy)
                        weekButtons.PrevWeekBtn.onClick.Invoke();

                }
                else
                {
                    if(weekButtons != null && weekButtons.NextWeekBtn.interactable && weekButtons.NextWeekBtn.gameObject.activeInHierarchy)
                        weekButtons.NextWeekBtn.onClick.Invoke();
                }
                break;
            // Horizontal input is ignored in INFO and COMMANDS.
            case InputContext.INFO:
                break;
            case InputContext.COMMANDS:
                break;
            case InputContext.STORY_STATE: 
                ChangeFocusHorizontal(direction);
                break;
            case InputContext.STANDINGS:
                ChangeFocusByDirection(direction);
                break;
            case InputContext.LANGUAGE: 
                ChangeFocusHorizontal(direction);
                break;
            default: //default should never happen in standings because it's overridden
                ChangeFocusByDirection(direction);
                    break;
        }
    }

    /// <summary>
    /// Top-level dispatch for one input action. FIRE2, FIRE_LEFT, FIRE_RIGHT, CANCEL2 and unknown
    /// actions are ignored.
    /// </summary>
    protected override void ManageInput(InputAction inputAction, int direction)
    {
        switch(inputAction)
        {
            case InputAction.FIRE: 
                Fire();
                break;
            case InputAction.CANCEL: 
                // Results are closed through the week manager's close button, not through Cancel.
                if(InputCollectRemapRaise.I.IsContext(InputContext.RESULTS))
                    ExitFromResults();
                else
                    Cancel();
                break;
            case InputAction.UP:
            case InputAction.DOWN:

                // Standings use vertical focus movement, results ignore up/down, and every other
                // context uses direction-based focus.
                if(InputCollectRemapRaise.I.IsContext(InputContext.STANDINGS))
                    ChangeFocusVertical(direction);
                else if(InputCollectRemapRaise.I.IsContext(InputContext.RESULTS)){}
                else
                    ChangeFocusByDirection(direction);
                break;
            case InputAction.LEFT:
            case InputAction.RIGHT:
                ManageHorizontal(direction);
                break;
            case InputAction.OPTIONS: 
                // Options toggles settings: pressed inside SETTINGS it closes them through Cancel,
                // and anywhere else it opens them.
                if(InputCollectRemapRaise.I.IsContext(InputContext.SETTINGS))
                    Cancel();
                else
                    ManageSettings();
                break;
            case InputAction.FIRE2:
            case InputAction.FIRE_LEFT:
            case InputAction.FIRE_RIGHT:
            case InputAction.CANCEL2:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Closes the panel that matches the current context. STANDINGS, STORY_STATE and INTRO are left
    /// unchanged.
    /// </summary>
    protected override void Cancel()
    {
        if(InputCollectRemapRaise.I.IsContext(InputContext.STANDINGS) ||
        InputCollectRemapRaise.I.IsContext(InputContext.STORY_STATE) ||
        InputCollectRemapRaise.I.IsContext(InputContext.INTRO)) return;
        
        var current = InputCollectRemapRaise.I.GetCurrentContext();
        // Most panels return to INTRO. COMMANDS and INFO return to SETTINGS instead, so closing
        // INFO raises OnCloseInfo and leaves SETTINGS active.
        var next = InputContext.INTRO;
        switch(current)
        {
            case InputContext.SETTINGS:
            Delogger.Log("INPUT", "closing settings with backspace");
                OnCloseSettings.Invoke();
                break;
            case InputContext.LANGUAGE:
                OnCloseLanguage.Invoke();
                break;
            case InputContext.COMMANDS:
                next = InputContext.SETTINGS;
                OnCloseCommands.Invoke();
                break;
            case InputContext.INFO:
                next = InputContext.SETTINGS;
                OnCloseInfo.Invoke();
                break;
            case InputContext.WARNING:
                OnCloseWarning.Invoke();
                break;
        }
        // The context is switched first, then the last saved selection is restored.
        InputCollectRemapRaise.I.SetContext(next, defaultSelected);
        InputCollectRemapRaise.I.SelectLast();
    }

    /// <summary>
    /// The scene always starts input in the INTRO context.
    /// </summary>
    protected override void LateInit()
    {
        InputCollectRemapRaise.I.SetContext(InputContext.INTRO);

    }

    /// <summary>
    /// This is used when a gamepad is plugged or unplugged and no input is made at least with the gamepad on th UI
    /// </summary>
    public void FocusOnStartBtn()
    {
        // Focus on the default element is deferred by one second through a DOTween delayed call.
        DOVirtual.DelayedCall(1f, ()=> FocusOnUIElement(defaultSelected));
    }

    /// <summary>
    /// Focus always moves to the caller. Only when a saved game exists is the selection saved and
    /// the context switched to WARNING; otherwise the context stays unchanged.
    /// </summary>
    public void GoToWarning(Transform caller)
    {
        InputCollectRemapRaise.I.ForceFocus(caller);
        if(LocalAndCloudSaveLoad.I.ExistsSavedGame())
        {
            InputCollectRemapRaise.I.SaveSelection();
            InputCollectRemapRaise.I.SetContext(InputContext.WARNING, DefaultWarningSelected);
        }
    }

    /// <summary>
    /// INTRO, STORY_STATE, RESULTS and STANDINGS fall through to defaultSelected.
    /// </summary>
    public override Transform GetDefaultSelected()
    {
        var ret = defaultSelected;
        switch(InputCollectRemapRaise.I.GetCurrentContext())
        {
            case InputContext.SETTINGS:
                ret = DefaultSettingSelected;
                break;
            case InputContext.LANGUAGE:
                ret = DefaultLanguageSelected;
                break;
            case InputContext.INFO:
                ret = DefaultInfoSelected;
                break;
            case InputContext.COMMANDS:
                ret = DefaultCommandsSelected;
                break;
            case InputContext.WARNING:
                ret = DefaultWarningSelected;
                break;
        } 
        return ret;
    }

    /// <summary>
    /// Unlike Cancel, this switches to INTRO unconditionally, from any context, and then restores
    /// the last selection.
    /// </summary>
    public void ReturnToIntro()
    {
        Delogger.Log("Back to intro", "restore intro");
        InputCollectRemapRaise.I.SetContext(InputContext.INTRO);
        InputCollectRemapRaise.I.SelectLast();
    }

    /// <summary>
    /// A null btnWeek falls back to BtnCloseStoryState. Input is slowed with a factor of 0.8 after
    /// focus is set.
    /// </summary>
    public void FocusOnStoryState(Transform btnWeek = null)
    {
        InputCollectRemapRaise.I.SetContext(InputContext.STORY_STATE);
        if(btnWeek == null)
            FocusOnUIElement(BtnCloseStoryState);
        else
            FocusOnUIElement(btnWeek);

        InputCollectRemapRaise.I.SlowDownInput(.8f);
    }

    /// <summary>
    /// The context is set before focus is forced onto the target.
    /// </summary>
    public void SwitchToReadResults(Transform target)
    {
        InputCollectRemapRaise.I.SetContext(InputContext.RESULTS);
        InputCollectRemapRaise.I.ForceFocus(target);
    }

    public void SwitchToStandings(Transform target)
    {
        InputCollectRemapRaise.I.SetContext(InputContext.STANDINGS);
        InputCollectRemapRaise.I.ForceFocus(target);
    }

    /// <summary>
    /// Does nothing if no WeekButtonManager or close button exists, and the context is left
    /// unchanged.
    /// </summary>
    void ExitFromResults()
    {
        var weekButtons = FindObjectOfType<WeekButtonManager>();
        if(weekButtons != null && weekButtons.CloseResultBtn != null)
            weekButtons.CloseResultBtn.onClick.Invoke();
    }
}
