namespace FootballDrama
{
    using Boomlagoon.JSON;
    using DG.DeInspektor.Attributes;
    using DG.Outspoken.Core;
    using OL;
    using System.Collections.Generic;
    using UnityEngine;

    using UnityEngine.SceneManagement;
    using UnityEngine.Networking;
    using UnityEngine.UI;
    using static Boomlagoon.JSON.JSONValue;
    using TMPro;
    using DG.Outspoken;
    using DG.Debugging;
    using DG.Tweening;
    using DG.DeAudio;
    using DG.DeAudio.Utils;
    using System;
    using System.Runtime.CompilerServices;
    using static FootballDrama.StoryStepConfig;

    /// <summary>
    /// Shared game state and debug switches used by FVManager.
    /// </summary>
    public abstract class FVState : SimpleGameManager
    {
        [DeHeader("State")]
        public Memory CardsGained;
        public Memory AudioPlayed;
        public Memory EmulatorActionsShown;
        public Memory PressQuestionAsked;
        public List<List<ClubInstance.ClubName[]>> AllFixtures;

        public int AtChampionshipWeek;

        public Match[,] PlayedMatches;


        public enum JumpedMatchResult
        {
            DO_NOT_JUMP,
            JUMP_WINNING,
            JUMP_LOSING,
            JUMP_RANDOM
        }


        /// <summary>
        /// Static fields like this outlive the manager object. SetConcreteInstance resets several
        /// of them.
        /// </summary>
        public static bool ChoseLanguage;
     

        public enum TutorialState
        {
            TO_BE_SHOWN,
            SHOWN_NOW,
            SHOWN_BEFORE,
            SHOWN_ALSO_CARD_PLAY,
            SHOWN_ALSO_VUVUZELAS_TIP
        }

        public static TutorialState ShowTutorials;

        public static bool ScoredAtFirstMatch;
      

        public bool  SingleMatch ;




        private void OnApplicationQuit()
        {
            // No save on WebGL or while emulating Switch.
            if (Application.platform != RuntimePlatform.WebGLPlayer && !LocalAndCloudSaveLoad.EmulateSwitch)
            {
                if (LocalAndCloudSaveLoad.I != null)
                {
                    if (FVManager.I() != null)
                    {
                        // In production a failing save is swallowed so quitting still completes.
                        // In other builds the exception propagates, so save errors stay visible.
                        if (FVManager.I().Production)
                        {
                            try
                            {
                                LocalAndCloudSaveLoad.I.SaveState();
                                Debug.Log("Application ending after " + Time.time + " seconds");
                            }
                            catch (Exception)
                            {

                            }
                        } else
                        {
                            LocalAndCloudSaveLoad.I.SaveState();
                            Debug.Log("Application ending after " + Time.time + " seconds");
                        }
                       
                    }
                }
            }
        }

        /// <summary>
        /// Reading this field directly bypasses the NONE check done by CurrentStoryStep.
        /// </summary>
        public StoryStepConfig.StoryStep currentStoryStep;
        /// <summary>
        /// Returns null both when no step is set and when the step is NONE. Callers of the property
        /// treat both as "no current step".
        /// </summary>
        public StoryStepConfig.StoryStep CurrentStoryStep
        {
            get
            {
                if (currentStoryStep == null || currentStoryStep.Step == StepName.NONE) return null;
                return currentStoryStep;
            }
            set
            {
                currentStoryStep = value;
            }

        }

        public static bool DidGoToFullScreenAtStart;

        [DeHeader("Debug")]
        [DeToggleButton] public bool DialogueJumpNodes;
        [DeToggleButton] public bool DialogueJumpTheme;
        [DeToggleButton] public bool DialogueJumpIntros;
        [DeToggleButton] public bool DialogueJumpFillers;
        [DeToggleButton] public JumpedMatchResult DialogueJumpMatch;
        [DeToggleButton] public bool DialogueJumpDramaPress;
        [DeToggleButton] public bool ForceNightMode;
        [DeToggleButton] public bool MatchJumpToMatch;
        [DeColoredLabel("000000FFF", "EDD55AFF")] public StepName ForceNextStep;
        [Multiline] public string CurrentStoryStepDebug;
        
        public bool AutoSpeedUp;

        [DeHeader("Computed", "000000FF", "C7B299FF")]
        public Match LatestCompletedCalcMatch;

        public List<ClubInstance.ClubName> LeagueTeams;
    }
}
