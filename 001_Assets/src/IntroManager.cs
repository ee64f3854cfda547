/*
 * Drives the title screen from launch to the player's first choice. Awake registers the instance,
 * sets the headphone hint in the device language and holds the coach animation. The first ready
 * frame in Update then starts the music, picks the interface language, translates the labels and
 * fades in the start panel, while the logos roll (skipped in the editor) before the welcome
 * message. The buttons lead to continuing a saved story, starting a new game after a warning, a
 * single match, or the language panel. aLaunchChoiceClicked blocks repeated launch choices, and
 * each launch path that changes scene first fades the cover in through PanelTransitionOut.
 */
using DG.DeInspektor.Attributes;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Outspoken.Core;
using DG.Outspoken;
using TMPro;
using OL;
using DG.Debugging;
using Rewired;
using InputManager;
using Rewired.UI;
using UnityEngine.EventSystems;

namespace FootballDrama
{
    public class IntroManager : MonoBehaviour
    {
        /// <summary>
        /// Logo splash shown at launch; LogoRoller rolls Image1 and Image2 in turn, and Image3 is
        /// slowly scaled during the welcome message.
        /// </summary>
        [DeEmptyAlert(true), DeHeader("Launching", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
        public CanvasGroup LogosPanel;
        [DeEmptyAlert(true)]
        public Image Image1;
        [DeEmptyAlert(true)]
        public Image Image2;
        [DeEmptyAlert(true)]
        public Image Image3;

        /// <summary>
        /// Welcome overlay with the headphone hint; the message group and the outer group are faded
        /// out one after the other.
        /// </summary>
        [DeEmptyAlert(true)]
        public CanvasGroup UseEarphoneCanvas;
        [DeEmptyAlert(true)]
        public CanvasGroup UseEarphoneCanvasMessage;
        [DeEmptyAlert(true)]
        public TextMeshProUGUI UseEarphoneText;

        [DeEmptyAlert(true), DeHeader("Start", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
        public CanvasGroup LanguagePanel;
        [DeEmptyAlert(true)]
        public CanvasGroup StartPanel;
        /// <summary>
        /// Hidden when FVManager reports a production build.
        /// </summary>
        [DeEmptyAlert(true)]
        public Canvas TestCanvas;
        /// <summary>
        /// Held disabled from Awake until the opening fade of PanelTransitionIn completes.
        /// </summary>
        [DeEmptyAlert(true)]
        public Animator CoachIntroAnim;

        [DeEmptyAlert(true), DeHeader("Play", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
        public TextMeshProUGUI NewGameIntroText;
        [DeEmptyAlert(true)]
        public TextMeshProUGUI NewGameText;

        [DeEmptyAlert(true)]
        public TextMeshProUGUI OpenLanguage;
        [DeEmptyAlert(true)]
        public CanvasGroup OpenSettings;
        [DeEmptyAlert(true)]
        public TextMeshProUGUI SingleMatchIntroText;

        [DeEmptyAlert(true)]
        public TextMeshProUGUI ContinueText;

        [DeEmptyAlert(true)]
        public Button ContinueButton;

        [DeEmptyAlert(true)]
        public Button NewGameButton;

        [DeEmptyAlert(true)]
        public Button LanguageButton;

        /// <summary>
        /// Inner group of the language panel, faded separately when the panel closes.
        /// </summary>
        [DeEmptyAlert(true)]
        public CanvasGroup LanguageContainer;

        [DeEmptyAlert(true)]
        public Transform Root;

        /// <summary>
        /// Full-screen cover: alpha 1 hides the menu, and fades between 0 and 1 make the
        /// transitions in and out.
        /// </summary>
        [DeEmptyAlert(true)]
        public CanvasGroup OpenClosePanel;

        /// <summary>
        /// Confirmation shown by DoNewGame when a saved game exists; CancelNewGame hides it again.
        /// </summary>
        [SerializeField, DeEmptyAlert(true), DeHeader("Warning", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
        private CanvasGroup WarningPanel;
        [SerializeField, DeEmptyAlert(true)]
        private TextMeshProUGUI WarningText;
        [SerializeField, DeEmptyAlert(true)]
        private CanvasGroup WarningBox;
        [SerializeField, DeEmptyAlert(true)]
        private TextMeshProUGUI CancelText;
        [SerializeField, DeEmptyAlert(true)]
        private TextMeshProUGUI SureText;

        [SerializeField, DeEmptyAlert(true)]
        private Image OutlinePanelBorder;

        [DeEmptyAlert(true), DeHeader("Navigation", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
        public Selectable FocusedAtStart;
        [DeEmptyAlert(true)]
        public Selectable WarningPlay;

        /// <summary>
        /// Set by the first launch choice (continue, new game or single match) and cleared only by
        /// CancelNewGame, so a second click while a transition runs is ignored.
        /// </summary>
        private bool aLaunchChoiceClicked = false;

        private Setuppable Setup;
        public static IntroManager I;

        /// <summary>
        /// Blocks reopening the language panel until its fade-in has completed.
        /// </summary>
        private bool isLangChoice = false;
        /// <summary>
        /// Lets NewGame run only once, whichever caller reaches it.
        /// </summary>
        private bool newGame = false;

        /// <summary>
        /// Registers the first instance as I. The hint text follows the device language: the three
        /// Chinese variants share one text, and any other unlisted language falls back to English.
        /// The hint is shown only on mobile platforms.
        /// </summary>
        void Awake()
        {
            if (IntroManager.I == null)
            {
                IntroManager.I = this;
                Setup = Setuppable.NewInstance();
            }
            else
            {
                GameObject.Destroy(gameObject);
            }

            aLaunchChoiceClicked = false;

            Setup = Setuppable.NewInstance();

            VoidTapCollector.RestoreScale();

            switch (Application.systemLanguage)
            {
                case SystemLanguage.Italian:
                    UseEarphoneText.text = "Usa le cuffie per una esperienza migliore.";
                    break;

                case SystemLanguage.French:
                    UseEarphoneText.text = "Utilise ton casque pour une expérience meilleure.";
                    break;

                case SystemLanguage.Spanish:
                    UseEarphoneText.text = "Usa auriculares para una mejor experiencia.";
                    break;

                case SystemLanguage.Russian:
                    UseEarphoneText.text = "Пользуйся наушниками для лучшей игры.";
                    break;
                    
                case SystemLanguage.German:
                    UseEarphoneText.text = "Genieße das Spiel am besten mit Kopfhörern.";
                    break;

                case SystemLanguage.Portuguese:
                    UseEarphoneText.text = "Use o fone de ouvido para uma experiência melhor.";
                    break;

                case SystemLanguage.Chinese:
                    UseEarphoneText.text = "使用耳机可获得更好的体验。";
                    break;

                case SystemLanguage.ChineseSimplified:
                    UseEarphoneText.text = "使用耳机可获得更好的体验。";
                    break;

                case SystemLanguage.ChineseTraditional:
                    UseEarphoneText.text = "使用耳机可获得更好的体验。";
                    break;

                default:
                    UseEarphoneText.text = "Use headphones for a better experience.";
                    break;
            }

            if(Application.isMobilePlatform)
            {
                UseEarphoneText.gameObject.SetActive(true);
            }
            else
            {
                UseEarphoneText.gameObject.SetActive(false);
            }

            // Kept off until PanelTransitionIn finishes fading the cover, so the coach animation
            // starts only once it is visible.
            CoachIntroAnim.gameObject.GetComponent<Animator>().enabled = false;
        }

        void Update()
        {
            if (SimpleGameManager.NotReadyYet())
                return;

            if (Setup.IsToBeSetupped())
            {
                // In the HD version input is turned off here, before the intro plays.
                if(FVManager.I().IsHDVersion)
                {
                    Delogger.Log("INPUT", "false when game start!");
                    InputCollectRemapRaise.I.EnableInput(false);
                }

                // Marked complete first, so the rest of this block runs once.
                Setup.SetupCompleted();

                StartPanel.alpha = 0f;

                FVAudioManager.Play("META_SPACE_THEME", true);
                FVAudioManager.Play("CROWD", true);

                // Stops any tween tagged as the loader so it does not keep running over the title
                // screen.
                DOTween.Kill("TWEEN_LOADER");

                // In the editor the logos are skipped and the welcome message starts at once.
                if(Application.isEditor)
                {
                    LogosPanel.gameObject.SetActive(false);
                    WelcomeMessage();
                }
                else
                {
                    LogoRoller();
                }

                if(FVManager.I().Production)
                {
                    TestCanvas.gameObject.SetActive(false);
                }

                // A saved LANG key wins. Otherwise, if no language was chosen yet, the device
                // language maps to a code (all Chinese variants to CH, anything else to EN). If a
                // language was already chosen, I18n.CurrentLanguage stays as it is.
                if (LocalAndCloudSaveLoad.KeyExists("LANG"))
                {
                    I18n.CurrentLanguage = LocalAndCloudSaveLoad.I.GetString("LANG");
                }
                else
                {
                    if (!FVState.ChoseLanguage)
                    {
                        switch (Application.systemLanguage)
                        {
                            case SystemLanguage.Italian:
                                I18n.CurrentLanguage = "IT";
                                break;

                            case SystemLanguage.French:
                                I18n.CurrentLanguage = "FR";
                                break;

                            case SystemLanguage.German:
                                I18n.CurrentLanguage = "DE";
                                break;

                            case SystemLanguage.Spanish:
                                I18n.CurrentLanguage = "ES";
                                break;

                            case SystemLanguage.Portuguese:
                                I18n.CurrentLanguage = "PT";
                                break;

                            case SystemLanguage.Russian:
                                I18n.CurrentLanguage = "RU";
                                break;

                            case SystemLanguage.Chinese:
                                I18n.CurrentLanguage = "CH";
                                break;

                            case SystemLanguage.ChineseSimplified:
                                I18n.CurrentLanguage = "CH";
                                break;

                            case SystemLanguage.ChineseTraditional:
                                I18n.CurrentLanguage = "CH";
                                break;

                            default:
                                I18n.CurrentLanguage = "EN";
                                break;
                        }
                    }
                    
                }

                // Applies the language even when it came from the save. This also sets
                // FVState.ChoseLanguage, reloads the dialogue and closes the language panel.
                SetDefaultLanguage(I18n.CurrentLanguage);

                LanguagePanel.gameObject.SetActive(false);

                TranslateIntroLabels();

                StartPanel.gameObject.SetActive(true);

                StartPanel.DOFade(1f, FVManager.I().UISettings.FadeFast).OnComplete(() =>
                {
                });
                
                // Continue is clickable only when a saved game exists.
                if(LocalAndCloudSaveLoad.I.ExistsSavedGame())
                {
                    ContinueButton.interactable = true;
                }
                else
                {
                    ContinueButton.interactable = false;
                }
            }
        }

        /// <summary>
        /// After 0.2 s Image1 fades in over 0.5 s, holds for 1 s and fades out over 0.5 s, while
        /// its 2 s scale to 1.2 runs alongside. When that scale ends, Image2 repeats the pattern.
        /// When Image2's scale ends, the panel fades and the welcome message starts, about 4.2 s
        /// after the call.
        /// </summary>
        private void LogoRoller()
        {
            DOVirtual.DelayedCall(0.2f, () =>
            {
                Image1.DOFade(1f, 0.5f).OnComplete(() =>
                {
                    DOVirtual.DelayedCall(1f, () =>
                    {
                        Image1.DOFade(0f, 0.5f);
                    });
                });
                Image1.transform.DOScale(1.2f, 2f).OnComplete(() =>
                {
                    Image2.DOFade(1f, 0.5f).OnComplete(() =>
                    {
                        DOVirtual.DelayedCall(1f, () =>
                        {
                            Image2.DOFade(0f, 0.5f);
                        });
                    });
                    Image2.transform.DOScale(1.2f, 2f).OnComplete(() =>
                    {
                        LogosPanel.DOFade(0f, 0.5f).OnComplete(() =>
                        {
                            LogosPanel.gameObject.SetActive(false);
                        });

                        WelcomeMessage();
                    });
                });
            });
        }

        /// <summary>
        /// HD version only: moves controller focus to the start button if an IntroInput exists,
        /// then calls SlowDownInput with 1.
        /// </summary>
        private void FocusOnStartBtn()
        {
            if(FVManager.I().IsHDVersion)
            {
                IntroInput introInput = GameObject.FindObjectOfType<IntroInput>();
                if(introInput != null)
                {
                    introInput.FocusOnStartBtn();
                }

                InputManager.InputCollectRemapRaise.I.SlowDownInput(1f);
            }
        }

        /// <summary>
        /// Delay: outside the editor, or in an editor run of a production build, 4.5 s on mobile
        /// and 4 s elsewhere; in a non-production editor run only 0.5 s. After the delay the hint
        /// closes and focus moves to the start button.
        /// </summary>
        private void WelcomeMessage()
        {
            LogosPanel.gameObject.SetActive(false);

            UseEarphoneCanvas.alpha = 1f;
            UseEarphoneCanvas.gameObject.SetActive(true);

            PanelTransitionIn();

            Image3.transform.DOScale(1.1f, 4f);

            DOVirtual.DelayedCall((!Application.isEditor || FVManager.I().Production) ? (Application.isMobilePlatform ? 4.5f : 4f) : 0.5f, () =>
            {
                FootballDramaLogoMessageClose();

                FocusOnStartBtn();
            });
        }

        /// <summary>
        /// Re-reads every title label in I18n's current language and asks StoryStateManager and
        /// FreeVersionManager to retranslate, so both singletons must exist. Runs at setup, after
        /// each language change and when settings close.
        /// </summary>
        private void TranslateIntroLabels()
        {
            NewGameIntroText.text = I18n.T("NEW_GAME_INTRO");
            NewGameText.text = I18n.T("NEW_GAME");
            ContinueText.text = I18n.T("CONTINUE_GAME");
            SingleMatchIntroText.text = I18n.T("SINGLE_MATCH_INTRO");
            WarningText.text = I18n.T("NEW_GAME_WARNING");
            CancelText.text = I18n.T("CANCEL");
            SureText.text = I18n.T("SURE");
            OpenLanguage.text = I18n.T("SETTINGS_LANGUAGE");

            StoryStateManager.I.Translate();

            FreeVersionManager.I.TranslateFreeLabels();
        }

        /// <summary>
        /// Shows the root with the cover fully opaque, then fades the cover out over FadeMedium and
        /// enables the coach animation when the fade is done.
        /// </summary>
        public void PanelTransitionIn()
        {
            OpenClosePanel.alpha = 1f;

            Root.gameObject.SetActive(true);

            TT.FadeOut(OpenClosePanel, FVManager.I().UISettings.FadeMedium, ()=>{
                    
                    CoachIntroAnim.gameObject.GetComponent<Animator>().enabled = true;

                });
        }

        /// <summary>
        /// Starts from a clear cover, fades it in over FadeFast and then calls callback, which may
        /// be left null.
        /// </summary>
        public void PanelTransitionOut(System.Action callback = null)
        {
            OpenClosePanel.alpha = 0f;

            TT.FadeIn(OpenClosePanel, FVManager.I().UISettings.FadeFast, false, 2f, 0.5f, 1f, callback);
        }

        public void PanelTransitionInOut(System.Action callback = null)
        {
        }

        /// <summary>
        /// Leaves the cover clear without any fade.
        /// </summary>
        public void PanelTransitionReset()
        {   
            OpenClosePanel.alpha = 0f;
        }

        /// <summary>
        /// Disables both launch buttons. Once the cover is opaque, it restores the saved state and
        /// reads the restored current story step. If that step's ShowStateBefore is false,
        /// StoryStateManager shows the state and the scene changes afterwards; otherwise ShowIntro
        /// is flagged and the scene changes at once.
        /// </summary>
        public void DoContinue()
        {
            if(aLaunchChoiceClicked)
                return;

            aLaunchChoiceClicked = true;

            NewGameText.transform.parent.GetComponent<Button>().interactable = false;
            ContinueButton.interactable = false;

            PanelTransitionOut(() =>
            {
                LocalAndCloudSaveLoad.I.RestoreState();
                if (!FVManager.I().CurrentStoryStep.ShowStateBefore)
                {
                    StoryStateManager.I.ShowStoryState(false, () =>
                    {
                        Out();
                    });
                }
                else
                {
                    StoryStateManager.ShowIntro = true;
                    Out();
                }

            });
        }

        /// <summary>
        /// Loads the scene named after the current story step's Scene value, so that step must
        /// already be set by RestoreState or PlotManager.
        /// </summary>
        private void Out()
        {
            SceneChanger.ChangeScene(FVManager.I().CurrentStoryStep.Scene.ToString(), true, 0.75f);
        }

        /// <summary>
        /// Covers the menu, then after FadeMedium uncovers it with the language panel in place.
        /// Labels are reset to white, and the one whose parent is named LANGUAGE_ plus the
        /// upper-case current code turns yellow; for example, code IT highlights the label under
        /// LANGUAGE_IT. In the HD version input switches to the language context and focus moves to
        /// that entry.
        /// </summary>
        public void DOChooseLanguage()
        {
            if (isLangChoice)
                return;

            isLangChoice = true;

            PanelTransitionOut();

            DOVirtual.DelayedCall(FVManager.I().UISettings.FadeMedium, () =>
            {
                PanelTransitionIn();

                OpenSettings.alpha = 0f;

                TextMeshProUGUI[] langLabels = LanguagePanel.GetComponentsInChildren<TextMeshProUGUI>(true);
                foreach (TextMeshProUGUI label in langLabels)
                {
                    label.color = Color.white;

                    if (label.transform.parent.name == "LANGUAGE_" + I18n.CurrentLanguage.ToUpper())
                    {
                        label.color = FVManager.I().UISettings.Yellow;

                        if(InputManager.InputCollectRemapRaise.I != null && FVManager.I().IsHDVersion)
                        {
                            InputManager.InputCollectRemapRaise.I.SetContext(InputManager.InputContext.LANGUAGE);
                            
                            IntroInput introInput = GameObject.FindObjectOfType<IntroInput>();
                            if(introInput != null)
                            {
                                Debug.Log("selected " + label.transform.parent.name);
                                introInput.FocusOnUIElement(0.2f, label.transform.parent);
                            }
                        }
                    }
                }

                LanguagePanel.gameObject.SetActive(true);

                LanguageContainer.alpha = 1f;

                // A zero-length fade sets alpha to 1 almost at once, and its completion releases
                // isLangChoice.
                LanguagePanel.DOFade(1f, 0f).OnComplete(
                    () =>
                    {
                        isLangChoice = false;
                    });
            });
        }

        /// <summary>
        /// With a saved game the warning is shown first and the lock stays set until CancelNewGame;
        /// without one the new game starts directly.
        /// </summary>
        public void DoNewGame()
        {   
            if(aLaunchChoiceClicked)
                return;

            aLaunchChoiceClicked = true;

            if (LocalAndCloudSaveLoad.I.ExistsSavedGame())
            {
                Warning();
            }
            else
            {
                NewGame();
            }
        }

        /// <summary>
        /// Fades the warning panel in, places the box at world height 5 and moves it to local
        /// height 0 with an OutExpo ease.
        /// </summary>
        private void Warning()
        {
            GlobalUISettings uiSettings = FVManager.I().UISettings;

            TT.FadeInCallback(WarningPanel, uiSettings.FadeFast);

            Vector3 off = new Vector3(0f, 5f, 0f);
            WarningBox.transform.position = off;

            WarningBox.alpha = 1f;

            WarningBox.transform.DOLocalMoveY(0, 0.5f).SetEase(Ease.OutExpo);
        }

        /// <summary>
        /// Hides the warning, returns the box to its start position for the next time, and clears
        /// the launch lock so another choice can be made.
        /// </summary>
        public void CancelNewGame()
        {
            GlobalUISettings uiSettings = FVManager.I().UISettings;

            TT.FadeOut(WarningPanel, uiSettings.FadeFast);

            IntroInput introInput = GameObject.FindObjectOfType<IntroInput>();

            WarningBox.alpha = 0f;

            Vector3 off = new Vector3(0f, 5f, 0f);
            WarningBox.transform.position = off;

            aLaunchChoiceClicked = false;
        }

        /// <summary>
        /// Public, so FreeVersionManager reaches it as well as DoNewGame; the newGame flag keeps it
        /// to one run. It leaves single-match mode and advances the plot one step. If the current
        /// step is then INTRO, EndCurrentAndSetNextStoryStep is also called, and the scene loaded
        /// is whatever step is current afterwards.
        /// </summary>
        public void NewGame()
        {
            if(newGame)
                return;

            newGame = true;

            NewGameText.transform.parent.GetComponent<Button>().interactable = false;
            ContinueButton.interactable = false;

            FVManager.I().SingleMatch = false;

            // SCENE FROM STORY
            Debug.Log("01 - next story step call");
            PlotManager.SetNextStoryStep(true);
            Debug.Log("02 - next story step done");
            
            if (FVManager.I().CurrentStoryStep.Step == StoryStepConfig.StepName.INTRO)
            {
                PlotManager.EndCurrentAndSetNextStoryStep();
            }

            PanelTransitionOut(() =>
            {
                // On Switch the old save is not deleted here; on any other platform it is removed
                // once the cover is opaque, just before the scene change.
                if (Application.platform != RuntimePlatform.Switch)
                    LocalAndCloudSaveLoad.I.DeleteSavedGame();

                SceneChanger.ChangeScene(FVManager.I().CurrentStoryStep.Scene.ToString(), true, 0.75f);
            });
        }

        /// <summary>
        /// Sets single-match mode and adds two TECHNICAL cards, chosen by CardType from the
        /// CardsGained value, to Rocco's inventory. Once the cover is opaque it deletes the
        /// FV_StepName key and loads the match report scene.
        /// </summary>
        public void DoSingleMatch()
        {
            if(aLaunchChoiceClicked)
                return;

            aLaunchChoiceClicked = true;

            FVManager fVManager = FVManager.I();

            fVManager.SingleMatch = true;

            fVManager.Rocco.AddCardToInventory(CardType.GetCardByCategory(CardType.CardCategory.TECHNICAL, fVManager.CardsGained));
            fVManager.Rocco.AddCardToInventory(CardType.GetCardByCategory(CardType.CardCategory.TECHNICAL, fVManager.CardsGained));
                
            PanelTransitionOut(() =>
            {
                LocalAndCloudSaveLoad.I.DeleteKey("FV_StepName");

                SceneChanger.ChangeScene(PlotManager.Scene.MatchReport.ToString(), true, 0.75f);
            });
        }

        /// <summary>
        /// Serves both the first-frame setup and the player's pick. It marks the language as chosen
        /// and hands the code to SettingsManager. It then maps I18n.CurrentLanguage, read after
        /// ChangeLanguage, back to a SystemLanguage, with unlisted codes staying English. That
        /// value reloads the CAT_DIALOGUE step's dialogue project in a coroutine and switches
        /// Outspoken's language. Finally it retranslates the labels, reruns the outer canvases'
        /// setup and closes the language panel.
        /// </summary>
        public void SetDefaultLanguage(string language)
        {
            FVState.ChoseLanguage = true;

            SettingsManager.I.ChangeLanguage(language);
            
            SystemLanguage systemLanguage = SystemLanguage.English;
            switch (I18n.CurrentLanguage)
            {
                case "IT":
                    systemLanguage = SystemLanguage.Italian;
                    break;

                case "FR":
                    systemLanguage = SystemLanguage.French;
                    break;

                case "DE":
                    systemLanguage = SystemLanguage.German;
                    break;

                case "ES":
                    systemLanguage = SystemLanguage.Spanish;
                    break;

                case "PT":
                    systemLanguage = SystemLanguage.Portuguese;
                    break;

                case "RU":
                    systemLanguage = SystemLanguage.Russian;
                    break;

                case "CH":
                    systemLanguage = SystemLanguage.Chinese;
                    break;
            }

            StartCoroutine(FVManager.I().LoadOutspoken(StoryStepConfig.StoryStep.Get(StoryStepConfig.StepName.CAT_DIALOGUE).Dialogue.projectPath, systemLanguage));

            OutspokenManager.SwitchLanguage(systemLanguage);

            TranslateIntroLabels();

            OuterCanvasesManager.I.DoSetupAfterSceneSetups();

            CloseLanguages();
        }

        /// <summary>
        /// Fades the inner container over 0.3 s; 0.2 s in, it fades the panel out and brings the
        /// settings group back.
        /// </summary>
        public void CloseLanguages()
        {
            LanguageContainer.DOFade(0f, 0.3f);

            DOVirtual.DelayedCall(0.2f, () =>
            {
                TT.FadeOut(LanguagePanel, FVManager.I().UISettings.FadeFast);
                OpenSettings.DOFade(1f, 0.3f);
            });
        }

        /// <summary>
        /// Retranslates first, so the labels match any language changed in settings.
        /// </summary>
        public void CloseSettings()
        {
            TranslateIntroLabels();

            SettingsManager.I.CloseSettings();
        }

        /// <summary>
        /// Activates the outline border through OuterCanvasesManager, then fades the hint message
        /// and, FadeFast later, its outer canvas, so they disappear one after the other.
        /// </summary>
        public void FootballDramaLogoMessageClose()
        {
            OuterCanvasesManager.OutlinePanelBorderActivate(OutlinePanelBorder.gameObject);

            TT.FadeOut(UseEarphoneCanvasMessage, FVManager.I().UISettings.FadeFast);

            DOVirtual.DelayedCall(FVManager.I().UISettings.FadeFast, () =>
            {
                TT.FadeOut(UseEarphoneCanvas, FVManager.I().UISettings.FadeFast);
            });
        }
    }
}
