/*
 * Concrete game manager that registers itself as the shared instance returned by I(), restores
 * saved settings when started, and drives startup from Update. Each frame, Update first handles
 * the developer speed keys and the variable dump. It then walks the Setuppable stages in a fixed
 * order (dialogue project, global state and characters, cards, commentary, teams), returning early
 * while a stage is still in progress so later stages wait for earlier ones. Once all stages are
 * done it marks the framework set up and starts the play state, after which Update stops at the
 * IsRunning check.
 */
using System;
using DG.DeInspektor.Attributes;
using DG.DeAudio.Utils;
namespace FootballDrama
{
    using DeAudio.SaveData;
    using DG.DeInspektor.Attributes;
    using DG.DeAudio;
    using DG.Outspoken;
    using DG.DeAudio.Utils;
    using DG.Outspoken.Core;
    using DG.Tweening;
    using Rewired;
    using System.Collections.Generic;
    using UnityEngine.SceneManagement;
    using UnityEngine;
    using Time = UnityEngine.Time;
    using OL;
    using static FootballDrama.StoryStepConfig;
    public class FVManager : FVManagerSetupper
    {
        [Multiline(50), SerializeField]
        private string VarDebug;
        /// <summary>
        /// I() only returns this manager after this runs. It also creates the stage objects that
        /// Update polls, so it has to come before Update. A saved LANG key sets
        /// DidGoToFullScreenAtStart.
        /// </summary>
        public override void SetConcreteInstance()
        {
            SimpleGameManager.InjectedReferrableInstance = this;
            ReferenceMasterAudioVolume = 1;
            ShowTutorials = TutorialState.TO_BE_SHOWN;
            ScoredAtFirstMatch = false;
            if (LocalAndCloudSaveLoad.KeyExists("LANG"))
            {
                DidGoToFullScreenAtStart = true;
            }
            
            PrepareModulesSetuppableTestimonies();
        }
        
        public static FVManager I()
        {
            return (FVManager)SimpleGameManager.InjectedReferrableInstance;
        }

        /// <summary>
        /// Rewired input is fetched only for the HD version, so elsewhere player stays null and
        /// only the keyboard speed keys work. Mobile screens at least 1200 pixels wide may
        /// auto-rotate.
        /// </summary>
        public override void OnStart()
        {
            if (IsHDVersion)
            {
                player = ReInput.players.GetPlayer(0);
            }

            if (Application.isMobilePlatform && Screen.width> 1199)
            {
                Screen.orientation = ScreenOrientation.AutoRotation;
            }

            if (!ChoseLanguage)
            {
                I18n.CurrentLanguage = LanguageBeforeSetup;
            }
            
            
            // The current reference volume applies first and is replaced only when a saved value
            // exists.
            DeAudioManager.globalVolume = ReferenceMasterAudioVolume;
            
            if (LocalAndCloudSaveLoad.KeyExists("ReferenceMasterAudioVolume"))
            {
                ReferenceMasterAudioVolume = LocalAndCloudSaveLoad.I.GetFloat("ReferenceMasterAudioVolume");
                DeAudioManager.globalVolume = ReferenceMasterAudioVolume;
            }
            if (LocalAndCloudSaveLoad.KeyExists("AutoSpeedUp"))
            {
                AutoSpeedUp = LocalAndCloudSaveLoad.I.GetBool("AutoSpeedUp");
                
            }

            // Resets the step of an already assigned story step to NONE; a null story step is left
            // alone.
            if (CurrentStoryStep != null)
            {
                CurrentStoryStep.Step = StepName.NONE;
            }
        }

        private float lastTimeUpdatedDebug = 0;
        private float lastTimeUpdatedTimeSpeeder = 0;
        private bool beingSpeeduppedByKeyboard = false;
        private Player player;
        public void Update()
        {
            // Outside Production, the speed keys are polled at most once per second of Time.time.
            // Since Time.time is scaled, at 4x speed that is every quarter real second, and at
            // 0.25x every four real seconds.
            if (!Production && Time.time - lastTimeUpdatedTimeSpeeder > 1.0f)
            {
                lastTimeUpdatedTimeSpeeder = Time.time;
                bool rewiredSpeedUp = false;
                if (player != null)
                {
                    if (player.GetButton(InputManager.InputAction.SPEED_UP.ToString()))
                    {
                        rewiredSpeedUp = true;
                    }
                }
                // F or the Rewired SPEED_UP button sets 4x speed and G sets 0.25x, on both Unity
                // and DOTween time. The flag makes normal speed get restored once, and only after
                // one of these keys was held.
                if (Input.GetKey("f") || rewiredSpeedUp)
                {
                    beingSpeeduppedByKeyboard = true;
                    Time.timeScale = 4;
                    DOTween.timeScale = 4;
                }
                else if (Input.GetKey("g"))
                {
                    beingSpeeduppedByKeyboard = true;
                    Time.timeScale = 0.25f;
                    DOTween.timeScale = 0.25f;
                }
                else if (beingSpeeduppedByKeyboard)
                {

                    Time.timeScale = 1;
                    DOTween.timeScale = 1;
                    beingSpeeduppedByKeyboard = false;
                }
                // In the editor, rebuilds the inspector text of global Outspoken variables. Ids
                // starting with "+" become separator lines, and the current dialogue's local
                // variables follow under a LOCAL header.
                if (Application.isEditor && OutspokenManager.currVars != null)
                {
                    VarDebug = "";
                  foreach (var v in OutspokenManager.currVars.globalVars)
                  {
                        var varId = v.id;
                      if (varId.StartsWith("+"))
                        {
                            VarDebug += "\n-------------\n";
                      } else
                      {
                            VarDebug += varId + " = " + OutspokenVars.GetString(v.id) + "\n";
                      }
                        
                  }

                    if (DialogueManager.I != null && DialogueManager.I.CurrentDialogue != null)
                    {
                        VarDebug += "\n-------------\nLOCAL\n";
                        foreach (var v in DialogueManager.I.CurrentDialogue.localVars.ids)
                        {
                            VarDebug += v + " = " + DialogueManager.I.CurrentDialogue.localVars.GetValue(v) + "\n";
                        }
                    }
                }
            }
            // Once the play state runs, none of the setup below executes again; only the debug
            // block above keeps working.
            if (FrameworkAndPlayState.IsRunning()) return;

            // Outside Production, unless NoDownloadData is set, setup waits until I18n reports its
            // setup done.
            if (!Production && !NoDownloadData && !I18n.I.Setup.IsSetupped()) return;
            if (OutspokenSetup_2.IsToBeSetupped()) {
                OutspokenSetup_2.Setupping();
                
                // The dialogue project is loaded by coroutine only outside Production and away
                // from the Intro scene; otherwise the stage completes at once. No early return
                // follows, so global state setup can start while the project is still loading.
                if (!Production && SceneManager.GetActiveScene().name != "Intro")
              {

                    StartCoroutine(SetupOutspoken(StoryStepConfig.StoryStep.Get(StepName.CAT_DIALOGUE).Dialogue.projectPath));
                }
                else OutspokenSetup_2.SetupCompleted();
                 
            }
            
            if (GlobalStateSetup_3.IsToBeSetupped())
            {
                GlobalStateSetup_3.Setupping();

                EmulatorActionsShown = new Memory();
                AudioPlayed = new Memory();
                PressQuestionAsked = new Memory();
                CardsGained = new Memory();


                AllFixtures = ChampionshipGenerator.Setup10Teams();

                MemorableMatchesManager.ClassifiedMatches = new List<ClassifiedGame>();


                int numberOfTeams = 10;
                // A double round robin of 10 teams has (10 - 1) * 2 = 18 weeks with 10 / 2 = 5
                // matches each, giving an 18 by 5 grid.
                PlayedMatches = new Match[(numberOfTeams - 1) * 2, numberOfTeams / 2];

                AtChampionshipWeek = 1;

                
                StoryStepsDialogues.Setup();

                // The NPC set is recreated before the characters' Setup calls run.
                NPC.AllNPCs = new HashSet<NPC>();
                LadyCat.Setup();
                BookOfChanges.Setup();
                Rocco.Setup();
                Monica.Setup();
                Boris.Setup();
                Silvio.Setup();
                Splatter.Setup();
                Nine.Setup();
                Legio.Setup();
                Press.Setup();
                Ted.Setup();
                News.Setup();
                OtherCoach.Setup();
                Pasolini.Setup();

                GlobalStateSetup_3.SetupCompleted();
            }
            if (GlobalStateSetup_3.IsSetupping()) return;

          

            if (CardsSetup_5.IsToBeSetupped())
            {
                CardsSetup_5.Setupping();

                // In the Intro scene with Production or NoDownloadData, the stage is first marked
                // completed with true, and CardsSetup still runs afterwards. The two stages below
                // follow the same pattern.
                if (SceneManager.GetActiveScene().name == "Intro")
                {
                    if (Production || NoDownloadData) CardsSetup_5.SetupCompleted(true);
                }

                CardsSetup();
            }
            if (CardsSetup_5.IsSetupping()) return;
            if (EventsAndMetaSetup_6.IsToBeSetupped())
            {
                EventsAndMetaSetup_6.Setupping();

                if (SceneManager.GetActiveScene().name == "Intro")
                {
                    if (Production || NoDownloadData) EventsAndMetaSetup_6.SetupCompleted(true);
                }

                EventsAndMetaSetup();
            }
            if (EventsAndMetaSetup_6.IsSetupping()) return;

            if (TeamDataSetup_7.IsToBeSetupped())
            {
                TeamDataSetup_7.Setupping();

                if (SceneManager.GetActiveScene().name == "Intro")
                {
                    if (Production || NoDownloadData) TeamDataSetup_7.SetupCompleted(true);
                }
                TeamsSetup();
            }
            if (TeamDataSetup_7.IsSetupping()) return;

            // Outside Production, the inspector's step summary is refreshed at most every 0.7
            // seconds of Time.time.
            if (!Production)
            {
                if (Time.time - lastTimeUpdatedDebug > 0.7f)
                {
                    lastTimeUpdatedDebug = Time.time;
                    if (CurrentStoryStep != null)
                    {
                        CurrentStoryStepDebug = CurrentStoryStep.Name + " STEP " + CurrentStoryStep.Step + "\n" + "Dialogue " + CurrentStoryStep.Dialogue.name;
                    }
                }

            }

            // Runs on the first pass after all stages finish. It schedules three starting cards
            // for Rocco two seconds later, one each from the chaotic, technical and karmish
            // categories, passing CardsGained to each pick. It then marks the framework set up, so
            // the check below starts play in the same frame unless it is paused.
            if (!FrameworkAndPlayState.IsSetupped())
            {
                DOVirtual.DelayedCall(2, () =>
                 {
                     Rocco.AddCardToInventory(CardType.GetCardByCategory(CardType.CardCategory.CHAOTIC_BEHAVIOUR, this.CardsGained));
                     Rocco.AddCardToInventory(CardType.GetCardByCategory(CardType.CardCategory.TECHNICAL, this.CardsGained));
                     Rocco.AddCardToInventory(CardType.GetCardByCategory(CardType.CardCategory.KARMISH_BEHAVIOUR, this.CardsGained));
                 });
                FrameworkAndPlayState.SetupCompleted(false);
            }
            if (FrameworkAndPlayState.IsSetupped() && !FrameworkAndPlayState.IsPaused() && !FrameworkAndPlayState.IsRunning())
            {
                SetPlayStateToRunAndFirstStartTime();
            }

          
        }

        /// <summary>
        /// The time manager starts counting from 0 before the play state switches to running.
        /// </summary>
        public override void SetPlayStateToRunAndFirstStartTime()
        {
            FVTimeManager.I().StartCounting(0); 


            FrameworkAndPlayState.Run();
        }
  

    


        /// <summary>
        /// Rocco moves with the new step name before CurrentStoryStep changes, so during that call
        /// CurrentStoryStep still holds the previous step.
        /// </summary>
        public void SetStoryStep(StoryStepConfig.StepName stepName)
        {
            Rocco.MoveToExperiences(stepName);
            CurrentStoryStep = StoryStepConfig.StoryStep.Get(stepName);
        }
    }
}
