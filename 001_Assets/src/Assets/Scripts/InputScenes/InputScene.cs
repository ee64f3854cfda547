/*
 * Base class for scenes that read actions from InputCollectRemapRaise and drive a settings menu
 * owned by SettingsManager. Start subscribes ReceiveInput to the input event, copies menu
 * references from SettingsManager and wires their buttons, then calls LateInit after 0.25 seconds.
 * Actions reach the subclass's ManageInput only while bReadInput is true. Moving between the
 * settings, info, commands and language screens saves the current selection, switches the input
 * context and focuses a default element. Returning restores the last selection.
 */
using System.Security.Cryptography;
using DG.Debugging;
using DG.Tweening;
using DG.Outspoken;
using InputManager;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using FootballDrama;

public abstract class InputScene : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// Step applied per directional press in ManageVolume, so a value of 0.5 becomes 0.6 on a
    /// positive direction.
    /// </summary>
    [Header("Volume settings")] public float DeltaVolume = 0.1f;

    public Button SettingsObj;
    public Button CloseSettingsbtn;
    /// <summary>
    /// This field and the hidden ones below are filled from SettingsManager in InitSettings.
    /// </summary>
    [HideInInspector] public Transform DefaultSettingSelected;
    [HideInInspector] public Transform DefaultInfoSelected;
    [HideInInspector] public Transform DefaultCommandsSelected;
    [HideInInspector] public Transform CommandsBtn;
    [HideInInspector] public Transform VolumeSlider;
    [HideInInspector] public Transform ResolutionField;
    [HideInInspector] public Button PrevResBtn;
    [HideInInspector] public Button NextResBtn;
    /// <summary>
    /// ManageSettings invokes this, and InitSettings attaches a listener that calls
    /// SettingsManager.CloseSettings.
    /// </summary>
    [HideInInspector] public UnityEvent OnCloseSettings;
    [HideInInspector] public UnityEvent OnCloseInfo;

    [HideInInspector] public UnityEvent OnCloseCommands;

    #endregion

    #region Members
    [Header("Class fields")]
    [SerializeField] protected bool bReadInput;
    [SerializeField] protected Transform defaultSelected;
    #endregion

    #region Abstract
    protected abstract void Cancel();
    /// <summary>
    /// Receives each action with its direction, which is positive, negative or zero.
    /// </summary>
    protected abstract void ManageInput(InputAction inputAction, int direction);
    /// <summary>
    /// Runs once, 0.25 seconds after Start, through LateInitExec.
    /// </summary>
    protected abstract void LateInit();
    #endregion

    #region Inherited
    protected virtual void Start()
    {
        bReadInput = true;
        // Removed again in OnDestroy. The null check there covers the input singleton already
        // being destroyed.
        InputCollectRemapRaise.I.GameEvent += ReceiveInput;
        InitSettings();
        // InitSettings runs first, so the copied settings references are in place when LateInit
        // runs.
        StartCoroutine(LateInitExec());
    }
    protected virtual void OnDestroy()
    {
        if (InputCollectRemapRaise.I != null)
        {
            InputCollectRemapRaise.I.GameEvent -= ReceiveInput;
        }
    }
    #endregion

    #region Events
    private void InitSettings()
    {
        // Without a SettingsManager nothing is copied or wired, and the fields keep their
        // inspector values.
        if (!SettingsManager.I)
        {
            return;
        }

        if (!SettingsObj)
        {
            // When no button is assigned, this searches the scene for an object by name.
            var optionsObj = GameObject.Find("OpenSettings");
            if (optionsObj)
            {
                SettingsObj = (UIButtonDefault)optionsObj.GetComponent<Button>();
            }
        }

        CloseSettingsbtn = SettingsManager.I.CloseSettingsbtn;
        DefaultSettingSelected = SettingsManager.I.DefaultSettingSelected;
        DefaultInfoSelected = SettingsManager.I.DefaultInfoSelected;
        VolumeSlider = SettingsManager.I.VolumeSlider;
        ResolutionField = SettingsManager.I.ResolutionField;
        PrevResBtn = SettingsManager.I.PrevResBtn;
        NextResBtn = SettingsManager.I.NextResBtn;

        // On Switch, or when Switch is emulated, the commands screen uses a different close button
        // as its default selection.
        DefaultCommandsSelected = Application.platform == RuntimePlatform.Switch || LocalAndCloudSaveLoad.EmulateSwitch ? SettingsManager.I.CloseCommandsBtnOW : SettingsManager.I.CloseCommandsBtn;
        CommandsBtn = SettingsManager.I.CommandsBtn;

        // These listeners chain the screens. The settings default opens info, the info and
        // commands defaults return to settings, and the commands button opens commands.
        if (DefaultSettingSelected)
        {
            DefaultSettingSelected.GetComponent<Button>().onClick.AddListener(() =>
            {
                GoToInfo();
            });
        }

        if (DefaultInfoSelected)
        {
            DefaultInfoSelected.GetComponent<Button>().onClick.AddListener(() =>
            {
                ReturnToSettings();
            });
        }

        if (CommandsBtn)
        {
            CommandsBtn.GetComponent<Button>().onClick.AddListener(() =>
            {
                GoToCommands();
            });
        }

        if (DefaultCommandsSelected)
        {
            DefaultCommandsSelected.GetComponent<Button>().onClick.AddListener(() =>
            {
                ReturnToSettings();
            });
        }

        // Every InputScene adds these listeners in its own Start.
        OnCloseSettings.AddListener(() =>
        {
            SettingsManager.I.CloseSettings();
        });

        OnCloseInfo.AddListener(() =>
        {
            SettingsManager.I.CloseInfo();
        });

        OnCloseCommands.AddListener(() =>
        {
            SettingsManager.I.CloseCommands();
        });

        if(SettingsObj!=null)
        {
            SettingsObj.onClick.AddListener(() =>
            {
                GoToSettings();
            });
        }
    }

    private void ReceiveInput(InputAction inputAction, int direction)
    {
        if (bReadInput)
        {
            ManageInput(inputAction, direction);
        }
    }

    protected virtual void ManageSettings()
    {
        // Only the INTRO and SETTINGS contexts respond, so the options input does nothing in any
        // other context.
        switch (InputCollectRemapRaise.I.GetCurrentContext())
        {
            case InputContext.INTRO:
                SettingsObj.onClick.Invoke();
                break;
            case InputContext.SETTINGS:
                Delogger.Log("INPUT","Close settings via options");
                // Fires the UnityEvent and also clicks the close button, so listeners attached to
                // either one run.
                OnCloseSettings.Invoke();
                CloseSettingsbtn.onClick.Invoke();
                break;
        }
    }

    protected void ManageVolume(int direction)
    {
        // Acts only while the slider holds focus, and a zero direction changes nothing.
        if (InputCollectRemapRaise.I.GetFocused() == VolumeSlider)
        {
            var volumeSlider = VolumeSlider.GetComponent<Slider>();
            if (volumeSlider)
            {
                if (direction > 0)
                {
                    volumeSlider.value += DeltaVolume;
                }
                else if (direction < 0)
                {
                    volumeSlider.value -= DeltaVolume;
                }
            }
        }
    }

    protected void ManageResolution(int direction)
    {
        // Positive direction clicks the next-resolution button and negative clicks the previous
        // one, only while the field is focused.
        if (InputCollectRemapRaise.I.GetFocused() == ResolutionField)
        {
            if (direction > 0)
            {
                NextResBtn.onClick.Invoke();
            }
            else if (direction < 0)
            {
                PrevResBtn.onClick.Invoke();
            }
        }
    }

    public void GoToSettings()
    {
        // Saving first lets ReturnToSettings restore this selection through SelectLast.
        InputCollectRemapRaise.I.SaveSelection();
        InputCollectRemapRaise.I.SetContext(InputContext.SETTINGS, DefaultSettingSelected);
    }

    public void GoToLanguage(Transform caller)
    {
        // Focus moves onto the caller before saving, so the stored selection is the button that
        // opened the language screen.
        InputCollectRemapRaise.I.ForceFocus(caller);
        InputCollectRemapRaise.I.SaveSelection();
        InputCollectRemapRaise.I.SetContext(InputContext.LANGUAGE);
    }


    public void GoToInfo()
    {
        InputCollectRemapRaise.I.SaveSelection();
        InputCollectRemapRaise.I.SetContext(InputContext.INFO, DefaultInfoSelected);
    }

    public void GoToCommands()
    {
        InputCollectRemapRaise.I.SaveSelection();
        InputCollectRemapRaise.I.SetContext(InputContext.COMMANDS, DefaultCommandsSelected);
    }

    public virtual void Fire()
    {
        if (InputCollectRemapRaise.I.HasFocus())
        {
            var selectedButton = InputCollectRemapRaise.I.GetFocused().GetComponent<Button>();
            if (selectedButton)
            {
                // Focus moves to the button even when the click below is skipped.
                InputCollectRemapRaise.I.ForceFocus(selectedButton.transform);

                // A click fires only if the button is interactable and active in the hierarchy.
                if (selectedButton.interactable && selectedButton.gameObject.activeInHierarchy)
                {
                    selectedButton.onClick.Invoke();
                }
            }
        }
    }

    public void ReturnToSettings()
    {
        Debug.Log("Return to settings");
        // The context switches before SelectLast restores the selection saved on leaving settings.
        InputCollectRemapRaise.I.SetContext(InputContext.SETTINGS);
        InputCollectRemapRaise.I.SelectLast();
    }

    #endregion

    #region Virtual methods
    public virtual Transform GetDefaultSelected()
    {
        return defaultSelected;
    }

    /// <summary>
    /// Positive moves to the next element in the map and negative to the previous one. Zero does
    /// nothing.
    /// </summary>
    public virtual void ChangeFocusByDirection(int direction)
    {
        if (direction > 0)
        {
            InputCollectRemapRaise.I.FocusNextByMap(false);
        }
        else if (direction < 0)
        {
            InputCollectRemapRaise.I.FocusPreviousByMap(false);
        }
    }
    #endregion

    #region Public methods
    public void ChangeFocusHorizontal(int direction)
    {
        InputCollectRemapRaise.I.FocusNextByMapHorizontal(direction, false, false);
    }

    public void ChangeFocusVertical(int direction)
    {
        InputCollectRemapRaise.I.FocusNextByMapVertical(direction, false, false);
    }



    public void EnableInput(bool enabled)
    {
        bReadInput = enabled;
    }

    public void FocusOnUIElement(float timeToWait, Transform target)
    {
        // Uses a DOTween delayed call, so the focus changes after timeToWait seconds without a
        // coroutine.
        DOVirtual.DelayedCall(timeToWait, () =>
        {
            InputCollectRemapRaise.I.ForceFocus(target);
        });
    }

    public virtual void FocusOnUIElement(Transform target)
    {
        InputCollectRemapRaise.I.ForceFocus(target);
    }
    #endregion

    #region Private Methods
    private IEnumerator LateInitExec()
    {
        yield return new WaitForSeconds(0.25f);
        LateInit();
    }
    #endregion
}
