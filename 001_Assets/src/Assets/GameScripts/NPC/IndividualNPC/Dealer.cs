using UnityEngine;

namespace FootballDrama
{
    // Silvio, the police chief who deals
    public class Dealer : NPC
    {
        public enum PoliceChiefCorruption
        {
            NONE,
            REFUSED,
            ACCEPTED
        }

        public PoliceChiefCorruption Corruption;

        public override void Setup()
        {
            BasicSetup();
            Corruption = PoliceChiefCorruption.NONE;
        }

        public override void DialogueSetupCall()
        {
            if(FVI.CurrentStoryStep.Step == StoryStepConfig.StepName.SILVIO_DEAL)
            {
                DG.Tweening.DOVirtual.DelayedCall(10.0f, () => {
                    if(AchievementManager.I != null)
                    {
                        AchievementManager.I.UnlockAchievement("HandShake");
                    }
                });
            }
        }

        public override void DialogueEndedCall()
        {
            if(FVI.CurrentStoryStep.Step == StoryStepConfig.StepName.SILVIO_DEAL)
            {
                Corruption = OutVar.SpecialFocusedIntValue == 1 ? PoliceChiefCorruption.ACCEPTED : PoliceChiefCorruption.REFUSED;
            }
        }
    }
}
