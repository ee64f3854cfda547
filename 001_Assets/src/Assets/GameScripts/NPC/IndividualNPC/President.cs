/*
 * President actor that judges Rocco's season. NextPresidentMeeting maps the club's standing
 * quality, the week, the relationship and the outcome of the Splatter takedown to the next meeting
 * step, and it records whether the standing sits at an extreme end. DialogueSetupCall exposes that
 * flag, together with the latest match result, to the dialogue. DialogueEndedCall stores the
 * expectations the player set. NextPresidentMeeting has to run before DialogueSetupCall for the
 * flag to match the current standing.
 */
using DG.Outspoken;
using OL;
using UnityEngine;

namespace FootballDrama
{
    public class President : NPC
    {
        /// <summary>
        /// True for BAD and GOOD standings and false for NOT_OK and OK; it is left unchanged when
        /// the Splatter takedown failed.
        /// </summary>
        bool situationAtExtremeEnd;

        public enum ChampionshipExpectations
        {
            NO_RELEGATION,
            MODERATE,
            CHAMPIONS,
            NONE
        }

        public ChampionshipExpectations Expectations;

        public override void Setup()
        {
            BasicSetup();
            Expectations = ChampionshipExpectations.NONE;
        }

        public StoryStepConfig.StepName NextPresidentMeeting()
        {
            StoryStepConfig.StepName meeting = StoryStepConfig.StepName.NONE;

            var currentStanding = ChampionshipGenerator.CurrentStandingOf(ClubInstance.ClubName.Calchester_Assembled);
            // Without a standing for the club, quality stays OK, which yields a GOOD meeting
            // unless the takedown failed.
            var standingQuality = StandingQualityManager.StandingQualityConst.OK;
            if(currentStanding != null)
            {
                standingQuality = StandingQualityManager.Quality(
                    currentStanding.Position,
                    FVI.AtChampionshipWeek - 1, // it has already been updated (thursday vs sunday)
                    currentStanding.Points
                );
            }

            // Week from which a BAD standing gets Rocco fired. For example, a relationship casting
            // to 1 gives 4, a latest match with no successful cards lowers it to 3, and any value
            // above 5 is capped at 5.
            int timeToFire = 3 + (int) RelationshipWithCoach;

            if(FVI.LatestCompletedCalcMatch != null)
            {
                if(FVI.LatestCompletedCalcMatch.NumberOfCalcCardsPlayedSuccess == 0)
                {
                    timeToFire--;
                }
            }
            timeToFire = System.Math.Min(5, timeToFire);

            switch(standingQuality)
            {
                case StandingQualityManager.StandingQualityConst.BAD:
                    // A failed takedown ends the game by resignation whatever the standing; every
                    // case checks this first.
                    if(FVManager.I().Rocco.BringDownSplatter == CoachBase.BringDownSplatterResult.BRING_DOWN_SPLATTER_FAILED)
                    {
                        meeting = StoryStepConfig.StepName.GAME_OVER_RESIGNED_BY_SPLATTER;
                    }
                    else
                    {
                        situationAtExtremeEnd = true;
                        // With a threshold of 4, a BAD standing in week 4 or later fires Rocco;
                        // before that the meeting is only BAD.
                        if(FVI.AtChampionshipWeek >= timeToFire)
                        {
                            meeting = StoryStepConfig.StepName.MATCH_MEET_THE_PRESIDENT_FIRED;
                        }
                        else
                        {
                            meeting = StoryStepConfig.StepName.MATCH_MEET_THE_PRESIDENT_BAD;
                        }
                    }
                break;
                case StandingQualityManager.StandingQualityConst.NOT_OK:
                    if(FVManager.I().Rocco.BringDownSplatter == CoachBase.BringDownSplatterResult.BRING_DOWN_SPLATTER_FAILED)
                    {
                        meeting = StoryStepConfig.StepName.GAME_OVER_RESIGNED_BY_SPLATTER;
                    }
                    else
                    {
                        situationAtExtremeEnd = false;
                        // A NOT_OK standing leads to firing only when the championship was the
                        // stated expectation; lower expectations keep it a BAD meeting.
                        if(FVI.AtChampionshipWeek >= timeToFire && Expectations == ChampionshipExpectations.CHAMPIONS)
                        {
                            meeting = StoryStepConfig.StepName.MATCH_MEET_THE_PRESIDENT_FIRED;
                        }
                        else
                        {
                            meeting = StoryStepConfig.StepName.MATCH_MEET_THE_PRESIDENT_BAD;
                        }
                    }
                break;
                case StandingQualityManager.StandingQualityConst.OK:
                    if(FVManager.I().Rocco.BringDownSplatter == CoachBase.BringDownSplatterResult.BRING_DOWN_SPLATTER_FAILED)
                    {
                        meeting = StoryStepConfig.StepName.GAME_OVER_RESIGNED_BY_SPLATTER;
                    }
                    else
                    {
                        situationAtExtremeEnd = false;
                        meeting = StoryStepConfig.StepName.MATCH_MEET_THE_PRESIDENT_GOOD;
                    }
                break;
                case StandingQualityManager.StandingQualityConst.GOOD:
                    if(FVManager.I().Rocco.BringDownSplatter == CoachBase.BringDownSplatterResult.BRING_DOWN_SPLATTER_FAILED)
                    {
                        meeting = StoryStepConfig.StepName.GAME_OVER_RESIGNED_BY_SPLATTER;
                    }
                    else
                    {
                        situationAtExtremeEnd = true;
                        meeting = StoryStepConfig.StepName.MATCH_MEET_THE_PRESIDENT_GOOD;
                    }
                break;
            }

            return meeting;
        }

        public override void DialogueSetupCall()
        {
            // With no completed match, SwitchIncoming and SpecialFocusedIntValue keep the values
            // they already had.
            var latestMatch = FVManager.I().LatestCompletedCalcMatch;
            if(latestMatch != null)
            {
                OutVar.SwitchIncoming = (int) latestMatch.CalcResult();
                // 1 when at least one card was played successfully in the latest match, 0
                // otherwise.
                OutVar.SpecialFocusedIntValue = latestMatch.NumberOfCalcCardsPlayedSuccess > 0 ? 1 : 0;
            }

            // 0 for an extreme standing (GOOD or BAD) and 1 for a middling one.
            if(situationAtExtremeEnd)
            {
                OutVar.SwitchIncomingTwo = 0;
            }
            else
            {
                OutVar.SwitchIncomingTwo = 1;
            }

            if(FVI.CurrentStoryStep.Step == StoryStepConfig.StepName.MEET_PRESIDENT)
            {
                DG.Tweening.DOVirtual.DelayedCall(10.0f, () => {
                    if(AchievementManager.I != null)
                    {
                        AchievementManager.I.UnlockAchievement("ThePresident");
                    }
                });
            }

            if(FVI.CurrentStoryStep.Step == StoryStepConfig.StepName.GAME_OVER_WON_CHAMPIONSHIP_SIMPLE)
            {
                DG.Tweening.DOVirtual.DelayedCall(10.0f, () => {
                    if(AchievementManager.I != null)
                    {
                        AchievementManager.I.UnlockAchievement("WonTheChampionship");
                    }
                });
            }
        }

        public override void DialogueEndedCall()
        {
            if(Expectations == ChampionshipExpectations.NONE)
            {
                // Only the first completed dialogue's choice is kept. The int maps by enum order:
                // 0 is NO_RELEGATION, 1 is MODERATE and 2 is CHAMPIONS.
                Expectations = (ChampionshipExpectations) OutVar.SpecialFocusedIntValue;
            }
        }
    }
}
