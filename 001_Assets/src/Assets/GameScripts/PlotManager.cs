/*
 * Drives the story forward. Once a step ends, it picks the next StoryStepConfig step through a
 * fixed priority chain, advances the championship week, runs the step, logs the transition and
 * saves. The scene-changing entry point then loads the scene the new step names. The priority
 * order is end of game, match, forced sequence, plot turns, fillers, then a fallback match; each
 * helper returns NONE to pass the choice on. HasToJumpWeek carries a skipped president meeting
 * across calls until the week is actually advanced.
 */
using System.Collections.Generic;
using OL;
using static OL.TT;
using DG.Debugging;
using DG.Outspoken;

namespace FootballDrama
{
    public static class PlotManager
    {
        public enum Scene
        {
            NONE,
            Intro,
            Dialogues,
            Theme,
            MatchReport,
            PostMatch,
            PlotEvents
        }

        /// <summary>
        /// Entries have the form "previous-&gt;next" and are read by DebugPlot.
        /// </summary>
        public static List<string> PlotDebug;

        /// <summary>
        /// Set when a good mid-season president meeting is skipped; the next week advance clears
        /// it.
        /// </summary>
        public static bool HasToJumpWeek;

        /// <summary>
        /// Ends the current step if there is one, then advances without saving or changing scene.
        /// </summary>
        public static void EndCurrentAndSetNextStoryStep()
        {
            if(FVManager.I().CurrentStoryStep != null)
            {
                FVManager.I().CurrentStoryStep.End();
            }

            SetNextStoryStep(false);
        }

        public static void EndCurrentSetNextStoryStepAndChangeScene()
        {
            FVManager FVI = FVManager.I();

            // Unlike the method above, this one expects a current step to exist.
            FVI.CurrentStoryStep.End();

            // A game-over step goes to the PlotEvents scene without choosing a further step.
            if(FVI.CurrentStoryStep.IsGameOver)
            {
                SceneChanger.ChangeScene(Scene.PlotEvents.ToString(), false, 0.75f);
            }
            else
            {
                SetNextStoryStep();

                // In the free version, reaching COACH_DRAMA or POST_MATCH sends the player back to
                // the Intro scene instead of the step's own scene.
                if(FVI.IsFreeVersion)
                {
                    if(FVI.CurrentStoryStep.Step == StoryStepConfig.StepName.COACH_DRAMA ||
                        FVI.CurrentStoryStep.Step == StoryStepConfig.StepName.POST_MATCH)
                    {
                        SceneChanger.ChangeScene(Scene.Intro.ToString(), true, 0.75f);
                        return;
                    }
                }

                if(FVManager.I().IsHDVersion)
                {
                    Delogger.Log("SAVE", "saving time " + SaveCanvasManager.I.TimeForSaving);
                    // The HD version passes SaveCanvasManager's TimeForSaving instead of the fixed
                    // 0.75 used otherwise.
                    SceneChanger.ChangeScene(FVI.CurrentStoryStep.Scene.ToString(), true, SaveCanvasManager.I.TimeForSaving);
                }
                else
                {
                    SceneChanger.ChangeScene(FVI.CurrentStoryStep.Scene.ToString(), true, 0.75f);
                }
            }
        }

        public static void SetNextStoryStep(bool save = true)
        {
            FVManager FVI = FVManager.I();

            // Production clears every debug jump flag, so the full sequence always plays there.
            if(FVI.Production)
            {
                FVI.DialogueJumpMatch = FVState.JumpedMatchResult.DO_NOT_JUMP;
                FVI.DialogueJumpIntros = false;
                FVI.DialogueJumpFillers = false;
                FVI.DialogueJumpDramaPress = false;
                FVI.DialogueJumpNodes = false;
                FVI.DialogueJumpTheme = false;
            }

            // A forced debug step returns before the save at the end.
            if(DebugForceNextStep(FVI)) return;

            // A new game starts at INTRO with a fresh transition log and is not saved by this
            // call.
            if(FVI.CurrentStoryStep == null)
            {
                PlotDebug = new List<string>();
                FVI.SetStoryStep(StoryStepConfig.StepName.INTRO);
                FVI.CurrentStoryStep.Run();
                return;
            }

            string previousStep = FVI.CurrentStoryStep.Step.ToString();

            bool earlyEnd = false;
            // If the current step has not ended, no step is chosen and only the save below runs.
            if(FVI.CurrentStoryStep != null && FVI.CurrentStoryStep.IsEnded())
            {
                // The week advances after a president meeting that did not fire Rocco, or to use
                // up a pending jump; for example, week 6 becomes 7 and HasToJumpWeek is cleared.
                if(FVI.CurrentStoryStep.IsANonFiringPresidentMeeting() || HasToJumpWeek)
                {
                    FVI.AtChampionshipWeek++;
                    HasToJumpWeek = false;
                }

                // The season has 18 weeks: going past 18 clamps the week and makes EndGame choose
                // a final step.
                if(FVI.AtChampionshipWeek > 18)
                {
                    FVI.AtChampionshipWeek = 18;
                    earlyEnd = true;
                }

                StoryStepConfig.StepName nextStep = StoryStepConfig.StepName.NONE;
                // Each helper runs only while nextStep is still NONE, so the first non-NONE result
                // wins. Plot turns are held back while a week jump is pending.
                if(nextStep == StoryStepConfig.StepName.NONE) nextStep = EndGame(earlyEnd);
                if(nextStep == StoryStepConfig.StepName.NONE && FVI.CurrentStoryStep.LeadsToMatch) nextStep = MatchOrJump();
                if(nextStep == StoryStepConfig.StepName.NONE) nextStep = ForcedSteps();
                if(!HasToJumpWeek && nextStep == StoryStepConfig.StepName.NONE) nextStep = PlotTurns();
                if(nextStep == StoryStepConfig.StepName.NONE) nextStep = FillerSteps();
                // Fallback: use up a pending jump and go to the match. For example, a good meeting
                // skipped in week 5 moves the week to 6 here. If a filler was picked first, the
                // jump stays pending and is applied when that filler ends.
                if(nextStep == StoryStepConfig.StepName.NONE)
                {
                    if(HasToJumpWeek)
                    {
                        FVI.AtChampionshipWeek++;
                        HasToJumpWeek = false;
                    }
                    nextStep = MatchOrJump();
                }

                FVI.SetStoryStep(nextStep);
                FVI.CurrentStoryStep.Run();

                if(PlotDebug == null) PlotDebug = new List<string>();
                PlotDebug.Add(previousStep + "->" + FVI.CurrentStoryStep.Name);
            }

            // Saves whether or not a new step was chosen, unless save is false.
            if(save) LocalAndCloudSaveLoad.I.SaveState();
        }

        /// <summary>
        /// Joins the logged transitions with spaces, leaving a trailing space; returns an empty
        /// string when nothing is logged.
        /// </summary>
        public static string DebugPlot()
        {
            string recap = "";
            if(PlotDebug != null)
            {
                foreach(string step in PlotDebug)
                {
                    recap += step + " ";
                }
            }
            return recap;
        }

        private static StoryStepConfig.StepName MatchOrJump()
        {
            FVManager FVI = FVManager.I();

            StoryStepConfig.StepName nextStep;
            // A skipped match clears the latest match and applies the debug fix. Play then resumes
            // at POST_MATCH when DialogueJumpDramaPress is set, and at COACH_DRAMA otherwise.
            if(FVI.DialogueJumpMatch == FVState.JumpedMatchResult.DO_NOT_JUMP)
            {
                nextStep = StoryStepConfig.StepName.MATCH;
            }
            else
            {
                FVManager.I().LatestCompletedCalcMatch = null;
                PostMatchSceneManager.JumpedMatchFixForDebug();
                if(FVI.DialogueJumpDramaPress)
                {
                    nextStep = StoryStepConfig.StepName.POST_MATCH;
                }
                else
                {
                    nextStep = StoryStepConfig.StepName.COACH_DRAMA;
                }
            }
            return nextStep;
        }

        /// <summary>
        /// Only outside production: runs the step in ForceNextStep once, clears it, and returns
        /// true so the normal chain is skipped.
        /// </summary>
        private static bool DebugForceNextStep(FVManager FVI)
        {
            // forced handler
            if(!FVI.Production)
            {
                if(FVI.ForceNextStep != StoryStepConfig.StepName.NONE)
                {
                    FVI.SetStoryStep(FVI.ForceNextStep);
                    FVI.CurrentStoryStep.Run();
                    FVI.ForceNextStep = StoryStepConfig.StepName.NONE;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Fixed successions that depend only on the current step. Steps not listed fall to the
        /// default, which inserts the Lady and Silvio introductions once each unless intros are
        /// skipped.
        /// </summary>
        private static StoryStepConfig.StepName ForcedSteps()
        {
            FVManager FVI = FVManager.I();

            StoryStepConfig.StepName cur = FVI.CurrentStoryStep.Step;

            switch(cur)
            {
                case StoryStepConfig.StepName.INTRO:
                    if(!FVI.DialogueJumpIntros) return StoryStepConfig.StepName.CAT_DIALOGUE;
                break;
                case StoryStepConfig.StepName.CAT_DIALOGUE:
                    // When the theme is skipped, MEET_PRESIDENT follows only if intros are played;
                    // with both skipped this yields NONE and later helpers decide.
                    if(FVI.DialogueJumpTheme)
                    {
                        if(!FVI.DialogueJumpIntros) return StoryStepConfig.StepName.MEET_PRESIDENT;
                    }
                    else return StoryStepConfig.StepName.THEME;
                break;
                case StoryStepConfig.StepName.THEME:
                    return StoryStepConfig.StepName.MEET_PRESIDENT;
                case StoryStepConfig.StepName.MATCH:
                    if(FVI.DialogueJumpDramaPress) return StoryStepConfig.StepName.POST_MATCH;
                    // Coach drama follows the match only when IsEven holds for the week and the
                    // week is below 7; every other match goes to POST_MATCH.
                    if(FVI.AtChampionshipWeek.IsEven() && FVI.AtChampionshipWeek < 7) return StoryStepConfig.StepName.COACH_DRAMA;
                    return StoryStepConfig.StepName.POST_MATCH;
                case StoryStepConfig.StepName.COACH_DRAMA:
                    return StoryStepConfig.StepName.POST_MATCH;
                case StoryStepConfig.StepName.POST_MATCH:
                    // With drama and press skipped, NONE hands the choice to the rest of the
                    // chain.
                    if(FVI.DialogueJumpDramaPress) return StoryStepConfig.StepName.NONE;
                    return StoryStepConfig.StepName.PRESS_MEETING;
                case StoryStepConfig.StepName.PRESS_MEETING:
                    if(FVI.DialogueJumpDramaPress) return StoryStepConfig.StepName.NONE;
                    return StoryStepConfig.StepName.POST_PRESS_MEETING;
                case StoryStepConfig.StepName.POST_PRESS_MEETING:
                    if(FVI.AtChampionshipWeek == 18) // at end of championship, president review
                    {
                        return EndGame(true);
                    }

                    // Computed from the standing reached after this week's match.
                    StoryStepConfig.StepName meeting = FVI.Boris.NextPresidentMeeting();

                    // From week 3 through week 14 a GOOD meeting is replaced by NONE, and the flag
                    // makes SetNextStoryStep advance the week instead. A GOOD meeting in week 2 or
                    // week 15 is still returned.
                    if(FVI.AtChampionshipWeek > 2 && FVI.AtChampionshipWeek < 15 && meeting == StoryStepConfig.StepName.MATCH_MEET_THE_PRESIDENT_GOOD)
                    {
                        // jump a week! there is no notable event difference:
                        // still on lead
                        HasToJumpWeek = true;
                        meeting = StoryStepConfig.StepName.NONE;
                    }

                    return meeting;
                case StoryStepConfig.StepName.GAME_OVER_WON_CHAMPIONSHIP_SIMPLE:
                    return StoryStepConfig.StepName.GAME_OVER_WON_CHAMPIONSHIP_CELEBRATE;
                default:
                    if(!FVI.DialogueJumpIntros && !FVI.Rocco.DidExperience(StoryStepConfig.StepName.MEET_LADY))
                        return StoryStepConfig.StepName.MEET_LADY;
                    if(!FVI.DialogueJumpIntros && !FVI.Rocco.DidExperience(StoryStepConfig.StepName.MEET_SILVIO))
                        return StoryStepConfig.StepName.MEET_SILVIO;
                    return StoryStepConfig.StepName.NONE;
            }
            return StoryStepConfig.StepName.NONE;
        }

        private static StoryStepConfig.StepName EndGame(bool championshipIsOver)
        {
            FVManager FVI = FVManager.I();

            // A firing meeting always ends the game, and this is checked before the season end.
            if(FVI.CurrentStoryStep.Step == StoryStepConfig.StepName.MATCH_MEET_THE_PRESIDENT_FIRED)
            {
                return StoryStepConfig.StepName.GAME_OVER_SIMPLY_GOT_AXED;
            }
            
            if(championshipIsOver)
            {
                // Expects a standing to exist for the club. First place wins; any other position
                // finishes the championship without winning.
                if(ChampionshipGenerator.CurrentStandingOf(ClubInstance.ClubName.Calchester_Assembled).Position == 1)
                {
                    // The celebration comes only after the simple win has been experienced and the
                    // celebration has not, so a first win yields the simple step.
                    if(!FVI.Rocco.DidExperience(StoryStepConfig.StepName.GAME_OVER_WON_CHAMPIONSHIP_CELEBRATE) &&
                        FVI.Rocco.DidExperience(StoryStepConfig.StepName.GAME_OVER_WON_CHAMPIONSHIP_SIMPLE))
                    {
                        return StoryStepConfig.StepName.GAME_OVER_WON_CHAMPIONSHIP_CELEBRATE;
                    }
                    else
                    {
                        return StoryStepConfig.StepName.GAME_OVER_WON_CHAMPIONSHIP_SIMPLE;
                    }
                }
                else
                {
                    return StoryStepConfig.StepName.GAME_OVER_FINISHED_CHAMPIONSHIP_SIMPLE;
                }
            }
            else
            {
                return StoryStepConfig.StepName.NONE;
            }
        }

        // this are events of the real timeline
        private static StoryStepConfig.StepName PlotTurns()
        {
            FVManager FVI = FVManager.I();

            // Plot turns form a chain where each step needs the previous one experienced:
            // SPLATTER_CALL, SILVIO_DEAL, PRE_MATCH_JOURNO_MEETING, POST_MATCH_FIXED_CAT_DIALOGUE,
            // then the takedown and its result.
            if(!FVI.Rocco.DidExperience(StoryStepConfig.StepName.SPLATTER_CALL))
            {
                // The call comes after week 7, or straight away when intros are skipped, and only
                // if no fixed outcome exists yet.
                if(FVI.AtChampionshipWeek > 7 || FVI.DialogueJumpIntros)
                {
                    if(FVI.Splatter.FixedMatchOutcome == FifaPresident.FixedMatchResult.NONE)
                        return StoryStepConfig.StepName.SPLATTER_CALL;
                }
            }

            if(!FVI.Rocco.DidExperience(StoryStepConfig.StepName.SILVIO_DEAL) &&
                FVI.Rocco.DidExperience(StoryStepConfig.StepName.SPLATTER_CALL))
            {
                return StoryStepConfig.StepName.SILVIO_DEAL;
            }

            if(!FVI.Rocco.DidExperience(StoryStepConfig.StepName.PRE_MATCH_JOURNO_MEETING) &&
                FVI.Rocco.DidExperience(StoryStepConfig.StepName.SILVIO_DEAL))
            {
                return StoryStepConfig.StepName.PRE_MATCH_JOURNO_MEETING;
            }

            if(!FVI.Rocco.DidExperience(StoryStepConfig.StepName.POST_MATCH_FIXED_CAT_DIALOGUE) &&
                FVI.Rocco.DidExperience(StoryStepConfig.StepName.PRE_MATCH_JOURNO_MEETING))
            {
                // Outside production, with no completed match, the fixed outcome is drawn at
                // random.
                if(!FVI.Production && FVI.LatestCompletedCalcMatch == null)
                {
                    if(BoolRND())
                    {
                        FVI.Splatter.FixedMatchOutcome = FifaPresident.FixedMatchResult.LOST_SPLATTER_GAINED;
                    }
                    else
                    {
                        FVI.Splatter.FixedMatchOutcome = FifaPresident.FixedMatchResult.WON_OR_DRAW_SPLATTER_NOT_GAINED;
                    }
                }
                else
                {
                    // A lost match means Splatter gained; a win or a draw means he did not.
                    Match.ResultType result = FVI.LatestCompletedCalcMatch.CalcResult();
                    if(result == Match.ResultType.LOSS)
                    {
                        FVI.Splatter.FixedMatchOutcome = FifaPresident.FixedMatchResult.LOST_SPLATTER_GAINED;
                    }
                    else
                    {
                        FVI.Splatter.FixedMatchOutcome = FifaPresident.FixedMatchResult.WON_OR_DRAW_SPLATTER_NOT_GAINED;
                    }
                }
                return StoryStepConfig.StepName.POST_MATCH_FIXED_CAT_DIALOGUE;
            }

            // The takedown needs Rocco's intent as reported by DoesIntendToQuestion; without it,
            // neither this step nor the result step is chosen.
            if(!FVI.Rocco.DidExperience(StoryStepConfig.StepName.EVENT_BRING_SPLATTER_DOWN) &&
                FVI.Rocco.DoesIntendToQuestion(StoryStepConfig.StepName.EVENT_BRING_SPLATTER_DOWN))
            {
                return StoryStepConfig.StepName.EVENT_BRING_SPLATTER_DOWN;
            }

            if(!FVI.Rocco.DidExperience(StoryStepConfig.StepName.EVENT_BRING_SPLATTER_DOWN_RESULT) &&
                FVI.Rocco.DidExperience(StoryStepConfig.StepName.EVENT_BRING_SPLATTER_DOWN))
            {
                return StoryStepConfig.StepName.EVENT_BRING_SPLATTER_DOWN_RESULT;
            }
            return StoryStepConfig.StepName.NONE;
        }

        // this is the logic of secondary events in the story!
        // the order in which they get called determines their relevance
        private static StoryStepConfig.StepName FillerSteps()
        {
            FVManager FVI = FVManager.I();

            // Skipping fillers lets the chain fall through to the match.
            if(FVI.DialogueJumpFillers) return StoryStepConfig.StepName.NONE;

            // Checks run in priority order and return the first eligible filler. Every filler
            // except the last occurs at most once, because each requires that it has not been
            // experienced yet.
            if(!FVI.Rocco.DidExperience(StoryStepConfig.StepName.WHAT_IS_FOOTBALL) &&
                FVI.Rocco.DidExperience(StoryStepConfig.StepName.INTRO))
            {
                return StoryStepConfig.StepName.WHAT_IS_FOOTBALL;
            }

            if(FVI.AtChampionshipWeek > 7 && !FVI.Rocco.DidExperience(StoryStepConfig.StepName.LADY_FLIRT) &&
                FVI.Monica.Love == Lady.LoveState.SEDUCTION)
            {
                return StoryStepConfig.StepName.LADY_FLIRT;
            }

            // Gated only on not having occurred, so it takes the first filler slot that the two
            // checks above leave free.
            if(!FVI.Rocco.DidExperience(StoryStepConfig.StepName.LADY_DESCRIBE_STATE))
            {
                return StoryStepConfig.StepName.LADY_DESCRIBE_STATE;
            }

            if(FVI.AtChampionshipWeek > 9 && !FVI.Rocco.DidExperience(StoryStepConfig.StepName.ROCCOS_STORY))
            {
                return StoryStepConfig.StepName.ROCCOS_STORY;
            }

            if(FVI.AtChampionshipWeek > 9 && !FVI.Rocco.DidExperience(StoryStepConfig.StepName.PASOLINI))
            {
                return StoryStepConfig.StepName.PASOLINI;
            }

            if(FVI.AtChampionshipWeek > 13 && !FVI.Rocco.DidExperience(StoryStepConfig.StepName.MEMORABLE_MATCHES))
            {
                return StoryStepConfig.StepName.MEMORABLE_MATCHES;
            }

            // The I Ching consultation has no once-only check and can recur whenever BoolRND
            // returns true. Otherwise NONE lets the fallback go to the match.
            if(BoolRND())
            {
                return StoryStepConfig.StepName.CONSULT_ICHING;
            }

            return StoryStepConfig.StepName.NONE;
        }
    }
}
