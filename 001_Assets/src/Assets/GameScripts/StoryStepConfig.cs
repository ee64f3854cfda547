using System;
using System.Collections.Generic;
using DG.Outspoken;
using OL;
using UnityEngine;

namespace FootballDrama
{
    public class StoryStepConfig : ScriptableObject
    {
        public enum StepName
        {
            NONE,
            INTRO,
            CAT_DIALOGUE,
            THEME,
            MEET_PRESIDENT,
            MEET_LADY,
            MEET_SILVIO,
            MATCH,
            COACH_DRAMA,
            POST_MATCH,
            PRESS_MEETING,
            POST_PRESS_MEETING,
            MATCH_MEET_THE_PRESIDENT_GOOD,
            MATCH_MEET_THE_PRESIDENT_BAD,
            MATCH_MEET_THE_PRESIDENT_FIRED,
            WHAT_IS_FOOTBALL,
            LADY_FLIRT,
            LADY_DESCRIBE_STATE,
            ROCCOS_STORY,
            PASOLINI,
            MEMORABLE_MATCHES,
            CONSULT_ICHING,
            SPLATTER_CALL,
            SILVIO_DEAL,
            PRE_MATCH_JOURNO_MEETING,
            POST_MATCH_FIXED_CAT_DIALOGUE,
            EVENT_BRING_SPLATTER_DOWN,
            EVENT_BRING_SPLATTER_DOWN_RESULT,
            GAME_OVER_SIMPLY_GOT_AXED,
            GAME_OVER_RESIGNED_BY_SPLATTER,
            GAME_OVER_WON_CHAMPIONSHIP_SIMPLE,
            GAME_OVER_WON_CHAMPIONSHIP_CELEBRATE,
            GAME_OVER_FINISHED_CHAMPIONSHIP_SIMPLE
        }

        // values of the popup image Animator's "AnimationTypePopup"
        public enum PopupAnimation
        {
        }

        // values of the actor Animator's "AnimationTypeActor"
        public enum ActorAnimation
        {
            Idle,
            Jump
        }

        [Serializable]
        public class StoryStep
        {
            public StepName Step;
            public string Name;
            public PlotManager.Scene Scene;
            public Dialogue Dialogue;
            public NPC FirstActor;
            public NPC SecondActor;
            public bool RandomizeActors;
            public bool ShowStateBefore;
            public bool HasShortDesc;
            public Sprite StepIntro;
            public Sprite BackgroundImage;
            public Sprite BackgroundImageHD;
            public Color BackgroundColour = Color.white;
            public string AudioID;
            public string SfxID;
            public bool DoNotFadeInAudio;
            public bool FirstNodeIsIntro;
            public bool UseSecondaryImageOnSpecial;
            public bool LeadsToMatch;
            public bool IsGameOver;

            [NonSerialized] public Setuppable StoryStepState = Setuppable.NewInstance();

            public static StoryStep Get(StepName step)
            {
                var found = FVManager.I().StoryStepsDialogues.Steps.Find(s => s.Step == step);
                if (found == null) throw new Exception("No story step " + step + " in StoryStepConfig");
                return found;
            }

            public void Run()
            {
                StoryStepState.Run();
            }

            public void End()
            {
                StoryStepState.End();
            }

            public bool IsEnded()
            {
                return StoryStepState.IsEnded();
            }

            // the week goes on after the president's meeting, unless he fires the coach
            public bool IsANonFiringPresidentMeeting()
            {
                return Step == StepName.MATCH_MEET_THE_PRESIDENT_GOOD || Step == StepName.MATCH_MEET_THE_PRESIDENT_BAD;
            }
        }

        public List<StoryStep> Steps = new List<StoryStep>();

        public void Setup()
        {
            foreach (var step in Steps)
            {
                step.StoryStepState = Setuppable.NewInstance();
            }
        }
    }
}
