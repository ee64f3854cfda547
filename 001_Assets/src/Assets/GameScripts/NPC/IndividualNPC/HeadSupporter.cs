using UnityEngine;

namespace FootballDrama
{
    public class HeadSupporter : NPC
    {
        public override void Setup()
        {
            BasicSetup();
        }

        public override void DialogueSetupCall()
        {
            if(FVI.CurrentStoryStep.Step == StoryStepConfig.StepName.WHAT_IS_FOOTBALL)
            {
                DG.Tweening.DOVirtual.DelayedCall(10.0f, () => {
                    if(AchievementManager.I != null)
                    {
                        AchievementManager.I.UnlockAchievement("WhatIsFootball");
                    }
                });
            }
        }

        public override void DialogueEndedCall()
        {

        }
    }
}
