/*
 * Runs the in-game settings overlay through one shared instance, I, which opens and closes the
 * settings panel. Opening pauses play, switches the music to a muffled mixer snapshot and pushes
 * tagged objects back in Z; closing undoes each of these. Once the game manager is ready, Update
 * runs a one-time setup that translates labels, adapts the panel to mobile, desktop or Switch and,
 * on the first desktop start, goes full screen. The resolution picker moves atRes over
 * Screen.resolutions, with -1 meaning full screen, and ApplySettings applies the choice. Other
 * handlers cover the about and commands panels, volume, language, auto speed-up, restart, quit and
 * external pages.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using DG.DeAudio;
using OL;
using DG.DeExtensions;
using DG.DeInspektor.Attributes;

namespace FootballDrama
{
	/// <summary>
	/// Other code reaches this controller through the static I, so only the first instance should
	/// stay alive.
	/// </summary>
	public class SettingsManager : MonoBehaviour 
	{
	    [DeHeader("Settings", "FFFFFFFF", "4C7353AA"), DeEmptyAlert]
        [SerializeField] private Transform	SettingsButton;
        [DeEmptyAlert]
        [SerializeField] private RectTransform OutlineBorder;
        [DeEmptyAlert]
        [SerializeField] private CanvasGroup SettingsPanel;
        [DeEmptyAlert]
        [SerializeField] private TextMeshProUGUI InfoText;
        [DeEmptyAlert]
        [SerializeField] private TextMeshProUGUI Review;
        [DeEmptyAlert]
        [SerializeField] private RectTransform ReviewButton;
        [DeEmptyAlert]
        [SerializeField] private RectTransform MoreButton;
        [DeEmptyAlert]
        [SerializeField] private TextMeshProUGUI More;
        [DeEmptyAlert]
        [SerializeField] private TextMeshProUGUI LanguageTitle;
        [DeEmptyAlert]
        [SerializeField] private RectTransform VideoResolutionSection;
        [DeEmptyAlert]
        [SerializeField] private TextMeshProUGUI VideoResolution;
        [DeEmptyAlert]
        [SerializeField] private TextMeshProUGUI VideoResolutionIntro;
        [DeEmptyAlert]
        [SerializeField] private TextMeshProUGUI AudioIntro;
        [DeEmptyAlert]
        [SerializeField] private Slider AudioSlider;
        [DeEmptyAlert]
        [SerializeField] private Image AudioOff;
        [DeEmptyAlert]
        [SerializeField] private RectTransform Apply;
        [DeEmptyAlert]
        [SerializeField] private TextMeshProUGUI ApplyText;
        [DeEmptyAlert]
        [SerializeField] private TextMeshProUGUI SpeedUpText;
        [DeEmptyAlert]
        [SerializeField] private TextMeshProUGUI CommandsText;
        [DeEmptyAlert]
        [SerializeField] private TextMeshProUGUI RestartText;
        [DeEmptyAlert]
        [SerializeField] private Transform QuitButton;
        [DeEmptyAlert]
        [SerializeField] private TextMeshProUGUI QuitText;
        [DeEmptyAlert]
        [SerializeField] private Image OutlinePanelBorder;
        [DeEmptyAlert]
        [SerializeField] private TextMeshProUGUI RestoreTutorial;
	    
        [DeHeader("About", "FFFFFFFF", "4C7353AA")] 
        [DeEmptyAlert]
        [SerializeField] private CanvasGroup InfoPanel;
        [DeEmptyAlert]
        [SerializeField] private TextMeshProUGUI AboutText;
        [DeEmptyAlert]
        [SerializeField] private ScrollRect InfoScrollView;
        
        [DeHeader("Commands", "FFFFFFFF", "4C7353AA")] 
        [DeEmptyAlert]
        [SerializeField] private CanvasGroup CommandsPanel;
        [SerializeField] private CanvasGroup CommandsPanelOneWay;

        [DeHeader("Navigation", "FFFFFFFF", "4C7353AA")] 
        public Button CloseSettingsbtn;
        public Transform DefaultSettingSelected;
        public Transform DefaultInfoSelected;
        public Transform VolumeSlider;
        public Transform ResolutionField;
        public Button PrevResBtn;
        public Button NextResBtn;
        public Transform CloseCommandsBtn;
        public Transform CloseCommandsBtnOW;
	    public Transform CommandsBtn;
	    public GameObject IconConsole;
	    public GameObject IconConsoleRight;
	    public UIButtonDefault MoreGamesBtn;
	    public UIButtonDefault RestartBtn;
	    public UIButtonDefault TutorialBtn;

	    public static SettingsManager I;
        
        [DeHeader("PURE FOLLY CONSOLE", "FFFFFFFF", "4C7353AA"), DeEmptyAlert]
        [SerializeField] private TextMeshProUGUI LineConfirmLabel;
        [DeEmptyAlert]
        [SerializeField] private TextMeshProUGUI LineSettingsLabel;
	    
	    /// <summary>
	    /// Set when the panel starts opening and cleared only in the fade-out callback.
	    /// OpenSettings ignores input while it is set, and CloseSettings runs only when it is set,
	    /// so a click during a fade cannot start a second transition.
	    /// </summary>
	    private bool justClicked = false;
	    
	    /// <summary>
	    /// Pending index into Screen.resolutions, or -1 for full screen at the last listed entry.
	    /// Only the label changes until ApplySettings is called.
	    /// </summary>
	    public int atRes;

	    /// <summary>
	    /// Gate for the one-time setup block in Update.
	    /// </summary>
	    OL.Setuppable Setup;
	    
	    /// <summary>
	    /// Kept after opening so ThreeDObjectsInInnerSpace can restore the same objects that were
	    /// moved.
	    /// </summary>
	    GameObject[] objectsTurnedOff;
	    
	    /// <summary>
	    /// Changed only through the static TurnOffSettingsClick and TurnOnSettingsClick. While it
	    /// is true, OpenSettings does nothing.
	    /// </summary>
	    bool settingsDisabled = false;
	    
        /// <summary>
        /// Holds AutoSpeedUp while the info panel forces it off, so CloseInfo can put it back.
        /// </summary>
        bool speedUpValue;

	    void Awake()
	    {
            if(I == null)
            {
                I = this;
                Setup = Setuppable.NewInstance();
            } else
            {
                Debug.Log("SettingsManager DUPLICATED!");
                Destroy(gameObject);
            }
            if(Application.isMobilePlatform && OutlineBorder != null)
            {
                OutlinePanelBorder.gameObject.SetActive(false);
                OutlinePanelBorder.GetComponent<Image>().SetAlpha(0);
            }
	    }

	    void Update()
	    {
            // Setup waits until SimpleGameManager reports it is ready.
            if(SimpleGameManager.NotReadyYet())
            {
                return;
            }
	        if(Setup.IsToBeSetupped())
	        {
	            Setup.Setupping();
                // Cleared so the first OpenSettings after setup is accepted.
                justClicked = false;
                TranslateLabels();
	            // If it's not HDV, could be macos, windows or linux
	            if(!Application.isMobilePlatform)
	            {
                    VideoResolutionSection.gameObject.SetActive(true);
                    // At start, set resolution to full screen
                    if(!FVState.DidGoToFullScreenAtStart)
                    {
                        // Set in FVState so later setups take the fullscreen or windowed label
                        // branches instead of forcing the resolution again.
                        FVState.DidGoToFullScreenAtStart = true;
	                    // Example: with 5 listed resolutions, entry 4 is applied in full screen
	                    // with its refresh rate, and atRes then becomes -1 so the picker and
	                    // ApplySettings treat the state as full screen.
	                    atRes = Screen.resolutions.Length-1;
                        Resolution resolution = Screen.resolutions[atRes];
                        Screen.SetResolution(resolution.width, resolution.height, true, resolution.refreshRate);
                        atRes = -1;
                        VideoResolution.text = I18n.T("FULLSCREEN");
                        // A vSyncCount of 1 waits for every vertical blank.
                        QualitySettings.vSyncCount = 1;
	                } 
                    else if(Screen.fullScreen)
                    {
                        VideoResolution.text = I18n.T("FULLSCREEN");
                    } 
                    else
                    {
	                    VideoResolution.text = Screen.width + " x " + Screen.height;
	                }
	                // On desktop the review button is hidden.
	                ReviewButton.gameObject.SetActive(false);
	            } 
                else
                {
	                // On mobile the resolution picker, Apply and Quit are all hidden.
	                VideoResolutionSection.gameObject.SetActive(false);
	                Apply.gameObject.SetActive(false);
	                QuitButton.gameObject.SetActive(false);
	            }
	            // Hide quit game if it's console
	            if(Application.platform == RuntimePlatform.Switch)
	            {
	                QuitButton.gameObject.SetActive(false);
	            }
	            // After 1.5 seconds, with time scale ignored, the slider is synced to the stored
	            // global volume.
	            DOVirtual.DelayedCall(1.5f, () => {
	                AudioSlider.value = DeAudioManager.globalVolume;
	            }, true);
	            Setup.SetupCompleted();
	        }
	    }
	
	    /// <summary>
	    /// Reads every label from I18n.T by key. It is called at setup, on each OpenSettings and
	    /// after a language change, so the text follows the current language. The commands label is
	    /// set only on the HD version, and the three optional labels are null-checked.
	    /// </summary>
	    void TranslateLabels()
	    {
            // The build version goes between the title and the translated about text.
            AboutText.text = "Football Drama v. " + OL.SimpleGameManager.Build + "\n\n" + I18n.T("ABOUT_TEXT");
	        InfoText.text = I18n.T("SETTINGS_INFO");
	        Review.text = I18n.T("SETTINGS_REVIEW");
	        More.text = I18n.T("SETTINGS_MORE_GAMES");
	        ApplyText.text = I18n.T("SETTINGS_APPLY");
	        // The key is built from the current state, either SPEED_UP_ENABLED or
	        // SPEED_UP_DISABLED.
	        SpeedUpText.text = I18n.T("SPEED_UP_" + (FVManager.I().AutoSpeedUp ? "ENABLED" : "DISABLED"));
	        if(FVManager.I().IsHDVersion)
	        {
	            CommandsText.text = I18n.T("COMMANDS");
	        }
	        VideoResolutionIntro.text = I18n.T("VIDEORES_INTRO");
	        AudioIntro.text = I18n.T("AUDIO_INTRO");
	        LanguageTitle.text = I18n.T("SETTINGS_LANGUAGE");
	        QuitText.text = I18n.T("SETTINGS_QUIT");
            RestartText.text = I18n.T("SETTINGS_RESTART");
            if(RestoreTutorial != null)
            {
                RestoreTutorial.text = I18n.T("RESTORE_TUTORIAL");
            }
	        if(LineConfirmLabel != null)
	        {
	            LineConfirmLabel.text = I18n.T("CONFIRM");
	        }
	        if(LineSettingsLabel != null)
	        {
	            LineSettingsLabel.text = I18n.T("SETTINGS_QUIT");
	        }
        }

	    /// <summary>
	    /// Works as a toggle. It opens when the panel alpha is about 0 and otherwise calls
	    /// CloseSettings. It returns early while justClicked or settingsDisabled is set.
	    /// </summary>
	    public void OpenSettings()
	    {
	        GlobalUISettings uiS = FVManager.I().UISettings;
	        if(justClicked)
	        {
	            return;
	        }
	        if(settingsDisabled)
	        {
	            return;
	        }
	        TranslateLabels();
	        // Set opacity back
	        if(IconConsole != null)
	        {
	            IconConsole.GetComponent<CanvasGroup>().alpha = 1;
	        }
	        if(IconConsoleRight != null)
	        {
	            IconConsoleRight.GetComponent<CanvasGroup>().alpha = 1;
	        }
            // When ads are enabled, the review and more-games buttons are hidden.
            if(FVManager.I().AdEnabled)
            {
                ReviewButton.gameObject.SetActive(false);
	            MoreButton.gameObject.SetActive(false);
            }
	        if(SettingsPanel.alpha.Approximately(0))
	        {
	            // Music moves to the cutoff snapshot over 0.5 seconds, and CloseSettings moves it
	            // back to startingSnapshot.
	            DeAudioManager.GetMixerGroup(DeAudioGroupId.Music).audioMixer.FindSnapshot("musicCutoffSnapshot").TransitionTo(0.5f);
	            ThreeDObjectsInOuterSpace();
	            // Set before the fades start, so repeated clicks during the opening are ignored.
	            justClicked = true;
                OutlineBorder.gameObject.SetActive(true);
	            OutlineBorder.GetComponent<CanvasGroup>().DOFade(1, 0.4f);
                // Play stays paused until the fade-out callback in CloseSettings calls Run.
                FVManager.I().FrameworkAndPlayState.Pause();
	            TT.FadeInCallback(SettingsPanel, uiS.FadeMedium, () => {
	            });
	        } 
	        else
	        {
	            CloseSettings();
	        }
	    }

	    /// <summary>
	    /// Finds the active objects tagged Specific/TurnOffOnSettings, sets each one's local Z to
	    /// -20 and keeps the array for the later restore.
	    /// </summary>
	    public void ThreeDObjectsInOuterSpace()
	    {
	        // Move gameobjects in the settings panels children ON OUTER SPACE
            objectsTurnedOff = GameObject.FindGameObjectsWithTag("Specific/TurnOffOnSettings");
	        foreach(var obj in objectsTurnedOff)
	        {
	            obj.transform.SetLocalZ(-20f);
	        }
	    }
	
	    /// <summary>
	    /// Does nothing unless a successful open set justClicked. The steps go in this order: icons
	    /// hidden, music snapshot restored, objects moved back, outline faded, then panel faded.
	    /// Play resumes and justClicked clears only when the fade-out ends, so reopening is blocked
	    /// until the panel is fully hidden.
	    /// </summary>
	    public void CloseSettings()
	    {
	        if(!justClicked)
	        {
	            return;
	        }
	        // Set opacity to 0 so they are ignored by raycasts
	        if(IconConsole != null)
	        {
	            IconConsole.GetComponent<CanvasGroup>().alpha = 0;
	        }
	        if(IconConsoleRight != null)
	        {
	            IconConsoleRight.GetComponent<CanvasGroup>().alpha = 0;
	        }
	        DeAudioManager.GetMixerGroup(DeAudioGroupId.Music).audioMixer.FindSnapshot("startingSnapshot").TransitionTo(0.5f);
	        ThreeDObjectsInInnerSpace();
	        GlobalUISettings uiS = FVManager.I().UISettings;
	        OutlineBorder.GetComponent<CanvasGroup>().DOFade(0, 0.4f);
	        TT.FadeOut(SettingsPanel, uiS.FadeFast, () => {
                FVManager.I().FrameworkAndPlayState.Run();
	            justClicked = false;
	        });
	    }

	    /// <summary>
	    /// Sets local Z to 0 whatever its earlier value. The null check covers a close before any
	    /// open.
	    /// </summary>
	    public void ThreeDObjectsInInnerSpace()
	    {
	        // Put back gameobjects to their original 2D state.
	        if(objectsTurnedOff != null)
	        {
	            foreach(var obj in objectsTurnedOff)
	            {
	                obj.transform.SetLocalZ(0f);
	            }
	        }
	    }

	    /// <summary>
	    /// Applies the index chosen with NextResolution, where -1 means full screen.
	    /// </summary>
	    public void ApplySettings()
	    {
            GoToResolution(atRes);
	    }

	    /// <summary>
	    /// When less is true the index moves toward 0. Leaving -1 jumps to the last index when less
	    /// is true and to 0 otherwise, and stepping past either end returns to -1. With 3
	    /// resolutions, less runs -1, 2, 1, 0, -1, and the other direction runs -1, 0, 1, 2, -1.
	    /// Only the label changes here.
	    /// </summary>
	    public void NextResolution(bool less)
	    {
	        if(atRes == -1)
	        {
	            atRes = less ? Screen.resolutions.Length-1 : 0;
	            Resolution testResolution = Screen.resolutions[atRes];
	            VideoResolution.text = PrintResolution(testResolution);
	            return;
	        }
	        if((less && atRes == 0) || (!less && atRes == Screen.resolutions.Length-1))
	        {
	            atRes = -1;
	            VideoResolution.text = I18n.T("FULLSCREEN");
	            return;
	        }
            if(less)
            {
                atRes--;
            }
            else {
                atRes++;
            }
            Resolution resolution = Screen.resolutions[atRes];
            VideoResolution.text = PrintResolution(resolution);
	    }

	    public void AudioChanged()
	    {
            // The volume goes into both DeAudioManager and FVManager's reference value.
            DeAudioManager.globalVolume = AudioSlider.value;
            FVManager.I().ReferenceMasterAudioVolume = DeAudioManager.globalVolume;
	        // Values below 0.01 count as muted and show the off icon.
	        if(AudioSlider.value < 0.01f)
	        {
	            AudioOff.gameObject.SetActive(true);
	        } 
	        else
	        {
	            AudioOff.gameObject.SetActive(false);
	        }
	    }

	    /// <summary>
	    /// Formats as width x height followed by the refresh rate in brackets, e.g. 1920 x 1080
	    /// (60).
	    /// </summary>
	    static string PrintResolution(Resolution resolution)
	    {
	        return resolution.width + " x " + resolution.height + " (" + resolution.refreshRate + ")";
	    }

	    /// <summary>
	    /// The parameter shadows the field. A value of -1 applies the last listed resolution in
	    /// full screen, and any other index applies that entry windowed.
	    /// </summary>
	    void GoToResolution(int atRes)
	    {
	        if(atRes == -1)
	        {
                Resolution fullScreenRes = Screen.resolutions[Screen.resolutions.Length - 1];
	            Screen.SetResolution(fullScreenRes.width, fullScreenRes.height, true, fullScreenRes.refreshRate);
	        }
	        else {
	            Resolution resolution = Screen.resolutions[atRes];
	            Screen.SetResolution(resolution.width, resolution.height, false, resolution.refreshRate);
	        }
	    }

	    public void ChangeLanguage(string code)
	    {
	        // The code is upper-cased, so "en" becomes "EN". It is saved under LANG, and the
	        // labels are then refreshed.
	        I18n.CurrentLanguage = code.ToUpper();
            LocalAndCloudSaveLoad.I.SaveString("LANG", I18n.CurrentLanguage);
	        TranslateLabels();
	    }

	    /// <summary>
	    /// Saves AutoSpeedUp and turns it off, then pauses play. The about text is snapped to 0.95
	    /// and scrolled down linearly: on HD to 0 over 40 seconds, otherwise to 0.82 over 2
	    /// seconds. Every tween gets the id ScrollbarAuto so CloseInfo can kill them together.
	    /// </summary>
	    public void OpenInfo()
	    {
            speedUpValue = FVManager.I().AutoSpeedUp;
            FVManager.I().AutoSpeedUp = false;
            FVManager.I().FrameworkAndPlayState.Pause();
            I.InfoScrollView.DOVerticalNormalizedPos(0.95f, 0).SetId("ScrollbarAuto");
            if(FVManager.I().IsHDVersion)
            {
                I.InfoScrollView.DOVerticalNormalizedPos(0f, 40f).SetEase(Ease.Linear).SetId("ScrollbarAuto");
            }
            else
            {
                I.InfoScrollView.DOVerticalNormalizedPos(0.82f, 2f).SetEase(Ease.Linear).SetId("ScrollbarAuto");
            }
	        TT.FadeIn(InfoPanel, 0.5f, false, 2, 0.5f, 1);
	    }

	    /// <summary>
	    /// Restores the saved speed-up setting. After the fade it kills the ScrollbarAuto tweens,
	    /// returns the scroll view to the top (1) and resets the scrollbar direction, so the next
	    /// OpenInfo starts from a clean state.
	    /// </summary>
	    public void CloseInfo()
	    {
            FVManager.I().AutoSpeedUp = speedUpValue;
	        GlobalUISettings uiS = FVManager.I().UISettings;
	        TT.FadeOut(InfoPanel, uiS.FadeFast, () => {
	            DOTween.Kill("ScrollbarAuto");
	            InfoScrollView.verticalNormalizedPosition = 1;
		        InfoScrollView.verticalScrollbar.SetDirection(Scrollbar.Direction.TopToBottom, true);
	        });
	    }
	    
        public void Restart()
        {
            // MakeButtonSafe(1000f) is called before the restart, as in Quit, MoreGames and
            // DoReview.
            TT.MakeButtonSafe(1000f);
            DoRestart();
        }
        
        public static void DoRestart()
        {
            // Tweens are killed first so none keep running on objects about to be destroyed.
            DOTween.KillAll();
            // They wont be destroyed in scene change so we destroy them here.  
            Destroy(GameObject.Find("FVManager"));
            // Both managers are found by object name, so renaming either object in the scene would
            // stop its destruction here.
            Destroy(GameObject.Find("DeAudioManager"));
            SceneChanger.ChangeScene("Intro", true, 0.75f);
        }

	    /// <summary>
	    /// Kills all tweens, then quits the application.
	    /// </summary>
	    public void Quit()
	    {
            TT.MakeButtonSafe(1000f);
            DOTween.KillAll();
	        Application.Quit();
	    }

	    public void ReopenTutorial()
	    {
	        // CloseSettings returns at once unless justClicked is set, but the tutorial starts in
	        // either case.
	        CloseSettings();
	        TutorialController.I.SetupAndNext();
	    }

	    /// <summary>
	    /// Visibility and the click gate change together, so the button cannot be visible while
	    /// clicks stay disabled.
	    /// </summary>
	    public void TurnOnSettingsButton()
	    {
	        TurnOnSettingsClick();
	        SettingsButton.gameObject.SetActive(true);
	    }

	    public void TurnOffSettingsButton()
	    {
	        TurnOffSettingsClick();
	        SettingsButton.gameObject.SetActive(false);
	    }
        
        /// <summary>
        /// Flips AutoSpeedUp and refreshes its label. The new value is saved only if an AutoSpeedUp
        /// key already exists in the save data.
        /// </summary>
        public void SpeedUpEnableDisable()
        {
            FVManager.I().AutoSpeedUp = !FVManager.I().AutoSpeedUp;
            SpeedUpText.text = I18n.T("SPEED_UP_" + (FVManager.I().AutoSpeedUp ? "ENABLED" : "DISABLED"));
            if(LocalAndCloudSaveLoad.KeyExists("AutoSpeedUp"))
            {
                LocalAndCloudSaveLoad.I.SaveBool("AutoSpeedUp", FVManager.I().AutoSpeedUp);
            } 
        }

	    /// <summary>
	    /// Static, so it can be called without a reference. It does nothing when no instance
	    /// exists.
	    /// </summary>
	    public static void TurnOffSettingsClick()
	    {
	        if(I != null)
	        {
	            I.settingsDisabled = true;
	        }
	    }
	    
	    public static void TurnOnSettingsClick()
	    {
	        if(I != null)
	        {
	            I.settingsDisabled = false;
	        }
	    }
    
        /// <summary>
        /// On Switch, or when EmulateSwitch is set, the one-way commands panel is shown instead of
        /// the regular one. Play is paused first.
        /// </summary>
        public void ShowCommands()
        {
            FVManager.I().FrameworkAndPlayState.Pause();
            if((Application.platform == RuntimePlatform.Switch) || LocalAndCloudSaveLoad.EmulateSwitch)
            {
                TT.FadeIn(CommandsPanelOneWay, 0.5f, false, 2, 0.5f, 1f, null, null);
            }
            else
            {
	            TT.FadeIn(CommandsPanel, 0.5f, false, 2, 0.5f, 1f, null, null);
            }
        }
        public void CloseCommands()
        {  
	        Debug.Log("Close commands");
	        GlobalUISettings uiS = FVManager.I().UISettings;
            // Uses the same platform test as ShowCommands, so the panel that was opened is the one
            // faded out.
            if((Application.platform == RuntimePlatform.Switch) || LocalAndCloudSaveLoad.EmulateSwitch)
            {
                TT.FadeOut(CommandsPanelOneWay, uiS.FadeFast, null);
            }
            else
            {
	            TT.FadeOut(CommandsPanel, uiS.FadeFast, null);
            }  
        }
        
        /// <summary>
        /// Acts only on the HD version. It hides the resolution section and rewires explicit
        /// controller navigation around it. Navigation is a struct, so each value is copied, edited
        /// and assigned back.
        /// </summary>
        public void HideResolution()
        {
            // Reorganize UI
            if(FVManager.I().IsHDVersion)
            {
                // A MatchReportInput in the scene means a match is in progress. Focus then goes
                // from the default control to the tutorial button instead of restart.
                bool inGame = (FindObjectOfType<MatchReportInput>() != null);
                VideoResolutionSection.gameObject.SetActive(false);
                var audioSliderNav = AudioSlider.navigation;
                Selectable DefaultSettingSelectable = DefaultSettingSelected.GetComponent<Selectable>();
                audioSliderNav.selectOnDown = DefaultSettingSelectable;
                AudioSlider.navigation = audioSliderNav;
                var defaultSettingSelectedNav = DefaultSettingSelectable.navigation;
                defaultSettingSelectedNav.selectOnUp = AudioSlider;
                defaultSettingSelectedNav.selectOnLeft = AudioSlider;
                defaultSettingSelectedNav.selectOnDown = inGame ? TutorialBtn : RestartBtn;
                defaultSettingSelectedNav.selectOnRight = inGame ? TutorialBtn : RestartBtn;
                DefaultSettingSelectable.navigation = defaultSettingSelectedNav;
	            // The more-games button's parent is hidden, so restart links back to the tutorial
	            // or the default control instead.
	            MoreGamesBtn.transform.parent.gameObject.SetActive(false);
	            var restartBtnNav = RestartBtn.navigation;
	            restartBtnNav.selectOnLeft = inGame ? TutorialBtn : DefaultSettingSelectable;
	            restartBtnNav.selectOnUp = inGame ? TutorialBtn : DefaultSettingSelectable;
	            RestartBtn.navigation = restartBtnNav;
	            // The tutorial button sits between the default control and restart only during a
	            // match.
	            if(inGame)
	            {
	                var tutorialBtnNav = TutorialBtn.navigation;
	                tutorialBtnNav.selectOnLeft = DefaultSettingSelectable;
		            tutorialBtnNav.selectOnUp = DefaultSettingSelectable;
		            tutorialBtnNav.selectOnRight = RestartBtn;
		            tutorialBtnNav.selectOnDown = RestartBtn;
		            TutorialBtn.navigation = tutorialBtnNav;
	            }
            }
        }
        
        public void MoreGames()
        {
            TT.MakeButtonSafe(1000f);
            // Opens the developer's games page in the browser.
            Application.OpenURL("https://www.studio.example/games/");
        }
        
        public void DoReview()
        {
            TT.MakeButtonSafe(1000f);
            // Builds with ads open the developer's page for the game, and other builds open its
            // store page.
            if(FVManager.I().AdEnabled)
            {
                Application.OpenURL("https://www.studio.example/games/footballdrama/");
            }
            else
            {
                Application.OpenURL("https://store.steampowered.com/app/876190/Football_Drama/");
            }
        }
	}
}
