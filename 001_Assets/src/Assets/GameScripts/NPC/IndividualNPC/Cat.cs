using UnityEngine;

namespace FootballDrama
{
    public class Cat : NPC
    {
        public override void Setup()
        {
            BasicSetup();
        }

        public override void DialogueSetupCall()
        {
            if(FVI.CurrentStoryStep.Step == StoryStepConfig.StepName.CAT_DIALOGUE)
            {
                DG.Tweening.DOVirtual.DelayedCall(10.0f, () => {
                    if(AchievementManager.I != null)
                    {
                        AchievementManager.I.UnlockAchievement("TheCat");
                    }
                });
            }
            if(FVI.CurrentStoryStep.Step == StoryStepConfig.StepName.POST_MATCH_FIXED_CAT_DIALOGUE)
            {
                OutVar.SwitchIncoming = FVI.Splatter.FixedMatchOutcome == FifaPresident.FixedMatchResult.LOST_SPLATTER_GAINED ? 0 : 1;
            }
        }

        public override void DialogueEndedCall()
        {

        }
    }
}
