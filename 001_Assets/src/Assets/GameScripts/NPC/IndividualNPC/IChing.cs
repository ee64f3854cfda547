/*
 * Hooks the IChing actor into the shared NPC setup. When a dialogue opens during the
 * CONSULT_ICHING story step, it unlocks the "IChing" achievement ten seconds later through a
 * DOTween delayed call.
 */
using OL;
using UnityEngine;

namespace FootballDrama
{
    public class IChing : NPC
    {
        public override void Setup()
        {
            BasicSetup();
        }

        public override void DialogueSetupCall()
        {
            if(FVI.CurrentStoryStep.Step == StoryStepConfig.StepName.CONSULT_ICHING)
            {
                DG.Tweening.DOVirtual.DelayedCall(10.0f, () => {
                    if(AchievementManager.I != null)
                    {
                        AchievementManager.I.UnlockAchievement("IChing");
                    }
                });
            }
        }

        public override void DialogueEndedCall()
        {

        }
    }
}
