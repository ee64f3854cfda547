/*
 * Hooks the Pasolini actor into the shared NPC setup. When a dialogue opens during the PASOLINI
 * story step, it unlocks the "Pasolini" achievement ten seconds later through a DOTween delayed
 * call.
 */
using OL;
using UnityEngine;

namespace FootballDrama
{
    public class Pasolini : NPC
    {
        public override void Setup()
        {
            BasicSetup();
        }

        public override void DialogueSetupCall()
        {
            if(FVI.CurrentStoryStep.Step == StoryStepConfig.StepName.PASOLINI)
            {
                DG.Tweening.DOVirtual.DelayedCall(10.0f, () => {
                    if(AchievementManager.I != null)
                    {
                        AchievementManager.I.UnlockAchievement("Pasolini");
                    }
                });
            }
        }

        public override void DialogueEndedCall()
        {

        }
    }
}
