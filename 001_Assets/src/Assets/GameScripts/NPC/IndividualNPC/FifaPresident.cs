using UnityEngine;

namespace FootballDrama
{
    public class FifaPresident : NPC
    {
        public enum FixedMatchResult
        {
            NONE,
            LOST_SPLATTER_GAINED,
            WON_OR_DRAW_SPLATTER_NOT_GAINED
        }

        public FixedMatchResult FixedMatchOutcome;

        public override void Setup()
        {
            BasicSetup();
            FixedMatchOutcome = FixedMatchResult.NONE;
        }

        public override void DialogueSetupCall()
        {
            if(FVI.CurrentStoryStep.Step == StoryStepConfig.StepName.SPLATTER_CALL)
            {
                DG.Tweening.DOVirtual.DelayedCall(10.0f, () => {
                    if(AchievementManager.I != null)
                    {
                        AchievementManager.I.UnlockAchievement("Splatter");
                    }
                });
            }
        }

        public override void DialogueEndedCall()
        {

        }
    }
}
