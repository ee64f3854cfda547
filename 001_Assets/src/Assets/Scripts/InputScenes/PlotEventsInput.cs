/*
 * Routes input for a plot-event screen through four phases: closing a result, opening a song,
 * opening the restart menu, and moving around that menu. The public Switch methods move focus to
 * the matching button, set the phase and call SlowDownInput(0.5f). ManageInput then handles each
 * action according to the current phase. LateInit resets the screen to CloseResult and, on the
 * platforms RunningOnConsole lists, hides and removes the first restart button. Only the
 * RestartMenu phase reacts to anything other than FIRE.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PlotEventsInput : InputScene
{

    #region enum
    public enum PlotEventInputPhase
    {
      CloseResult,
      OpenSong,
      OpenRestart,
      RestartMenu
    }
    #endregion

    #region properties
    [Header("UI elements")]
    public Button OpenSongBtn;
    public Button OpenRestart;
    public List<Button> RestartBtns;
    public UnityEvent OnCloseRestartMenu;

    [SerializeField]
    private PlotEventInputPhase inputPhase;
    /// <summary>
    /// Index into RestartBtns of the focused button; SelectOtherRestartBtn keeps it between 0 and
    /// Count - 1.
    /// </summary>
    private int restartBtnsIndex = 0;
    #endregion

    #region protected
    protected override void Cancel()
    {
        
    }

    protected override void LateInit()
    {
        inputPhase = PlotEventInputPhase.CloseResult;
        restartBtnsIndex = 0;

        // The button is hidden before it is removed, so it leaves the screen and the list. Index 0
        // then refers to what was the second button.
        if (RunningOnConsole())
        {
            RestartBtns[restartBtnsIndex].gameObject.SetActive(false);
            RestartBtns.RemoveAt(0);
        }
    }

    protected override void Start()
    {
        base.Start();
        InputManager.InputCollectRemapRaise.I.EnableInput(false);
        FocusOnUIElement(defaultSelected);
    }

    protected override void ManageInput(InputManager.InputAction inputAction, int direction)
    {
        switch(inputPhase)
        {
            case PlotEventInputPhase.CloseResult:
                if(inputAction == InputManager.InputAction.FIRE)
                {
                    Fire();
                }
                break;
            case PlotEventInputPhase.OpenSong:
                if (inputAction == InputManager.InputAction.FIRE)
                {
                    Fire();
                }
                break;
            case PlotEventInputPhase.OpenRestart:
                if (inputAction == InputManager.InputAction.FIRE)
                {
                    // FIRE does something here only while the restart button is active in the
                    // hierarchy, so pressing FIRE while it is hidden has no effect.
                    if(OpenRestart.gameObject.activeInHierarchy)
                    {
                        Fire();
                    }
                }
                break;
            case PlotEventInputPhase.RestartMenu:
                ReadRestartMenuInput(inputAction);
                break;
        }
    }
    #endregion

    #region private
    private void ReadRestartMenuInput(InputManager.InputAction inputAction)
    {
        switch (inputAction)
        {
            case InputManager.InputAction.FIRE:
                Fire();
                break;
            // Listeners of OnCloseRestartMenu run first, then focus and phase go back to the
            // restart button.
            case InputManager.InputAction.CANCEL:
                OnCloseRestartMenu.Invoke();
                SwitchToOpenRestartInput();
                break;
            case InputManager.InputAction.UP:
            case InputManager.InputAction.LEFT:
                SelectOtherRestartBtn(-1);
                break;
            case InputManager.InputAction.DOWN:
            case InputManager.InputAction.RIGHT:
                SelectOtherRestartBtn(1);
                break;
            // These actions are taken and ignored while the restart menu is open.
            case InputManager.InputAction.FIRE2:
            case InputManager.InputAction.FIRE_LEFT:
            case InputManager.InputAction.FIRE_RIGHT:
            case InputManager.InputAction.CANCEL2:

                break;
        }
    }

    /// <summary>
    /// Steps through the buttons with wrap-around. With 3 buttons at index 2, direction 1 gives 3,
    /// which wraps to 0. At index 0, direction -1 gives -1, which wraps to 2. An empty list changes
    /// nothing.
    /// </summary>
    private void SelectOtherRestartBtn(int direction)
    {
        if (RestartBtns.Count > 0)
        {
            restartBtnsIndex += direction;
            if (restartBtnsIndex >= RestartBtns.Count)
            {
                restartBtnsIndex = 0;
            }
            else if (restartBtnsIndex < 0)
            {
                restartBtnsIndex = RestartBtns.Count - 1;
            }

            FocusOnUIElement(RestartBtns[restartBtnsIndex].transform);
        }
    }
    #endregion

    #region public

    public void SwitchToOpenSongInput()
    {
            FocusOnUIElement(OpenSongBtn.transform);
            inputPhase = PlotEventInputPhase.OpenSong;
            InputManager.InputCollectRemapRaise.I.SlowDownInput(0.5f);
    }

    public void SwitchToOpenRestartInput()
    {
        FocusOnUIElement(OpenRestart.transform);
        inputPhase = PlotEventInputPhase.OpenRestart;
        InputManager.InputCollectRemapRaise.I.SlowDownInput(0.5f);
    }

    public void SwitchToRestartMenuInput()
    {
        // Opening the menu always focuses the first button, whatever was selected last time.
        restartBtnsIndex = 0;
        FocusOnUIElement(RestartBtns[restartBtnsIndex].transform);
        inputPhase = PlotEventInputPhase.RestartMenu;
        InputManager.InputCollectRemapRaise.I.SlowDownInput(0.5f);
    }
    #endregion

    /// <summary>
    /// Compares Application.platform with PS4, XboxOne, Switch and WindowsEditor, so running in the
    /// Windows editor also takes the console path.
    /// </summary>
    private bool RunningOnConsole()
    {
        List<RuntimePlatform> platforms = new List<RuntimePlatform>();
        platforms.Add(RuntimePlatform.PS4);
        platforms.Add(RuntimePlatform.XboxOne);
        platforms.Add(RuntimePlatform.Switch);
        platforms.Add(RuntimePlatform.WindowsEditor);
        return platforms.Contains(Application.platform);
    }
}
