/*
 * Resets the dialogue variables to neutral values before a dialogue starts, then applies the
 * values that the current story step needs.
 */
namespace FootballDrama
{
    public static class DialogueInstanceHelper
    {
        // the variables a dialogue starts from; the NPCs' DialogueSetupCall sets its incoming values afterwards
        public static void SetupVarsBeforeDialogue()
        {
            OutVar.Karma = 0;
            OutVar.Chaos = 0;
            OutVar.NPCRel = 0;
            OutVar.SwitchIncoming = 0;
            OutVar.SwitchIncomingTwo = 0;
            OutVar.SpecialFocusedIntValue = 0;
            OutVar.Layout = null;
            OutVar.Image = null;
            OutVar.Inventory = null;
            OutVar.AudioBG = null;
            OutVar.AudioFX = null;
            OutVar.AudioFXTwo = null;
            OutVar.DisableInput = false;

            // The step-specific values are set after the reset, so they override the zeros set
            // above.
            var step = FVManager.I().CurrentStoryStep.Step;
            if (step == StoryStepConfig.StepName.MEMORABLE_MATCHES)
                MemorableMatchesManager.SetupDialogue();
            if (step == StoryStepConfig.StepName.CONSULT_ICHING)
                OutVar.SwitchIncoming = UnityEngine.Random.Range(0, 3);
        }
    }
}
