/*
 * Runs the dialogue of the current story step. Start takes the step's dialogue and subscribes to
 * its node and end events. It then calls Begin, either at once or after the story state has been
 * shown; Begin opens the UI and runs each actor's setup. Every reached node first resolves the
 * Layout and Inventory variables, then goes to DialogueUIManager. At the end, the actors are
 * notified, NPCRel is applied to the second actor, the UI closes and the plot moves on. OnDestroy
 * removes the subscriptions.
 */
using System;
using System.Collections.Generic;
using DG.Debugging;
using DG.Outspoken;
using DG.Tweening;
using OL;
using UnityEngine;

namespace FootballDrama
{
    // runs the current story step's dialogue: its NPCs, its nodes through the dialogue UI, and the next step at its end
    public class DialogueManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so it points at the most recently awakened instance.
        /// </summary>
        public static DialogueManager I;

        public Dialogue CurrentDialogue;
        public TriggerType CurrentLayout { get; set; }

        private StoryStepConfig.StoryStep step;

        void Awake()
        {
            I = this;
        }

        void Start()
        {
            step = FVManager.I().CurrentStoryStep;
            // Without a story step there is no dialogue to run, so the scene stops here rather
            // than failing later on a null.
            if (step == null)
                throw new Exception("Dialogues scene without a story step");
            CurrentDialogue = step.Dialogue;
            CurrentDialogue.OnNodeReached += NodeReached;
            CurrentDialogue.OnEnd += DialogueEnded;
            Delogger.Log("DialogueManager", "step " + step.Step + ", dialogue " + CurrentDialogue.name);

            // a continued game first shows the story state, then the step
            if (StoryStateManager.ShowIntro)
            {
                StoryStateManager.ShowIntro = false;
                // The flag is cleared first so the intro shows only once, and Begin runs as the
                // callback once the story state has been shown.
                DOVirtual.DelayedCall(0.5f, () => StoryStateManager.I.ShowStoryState(true, Begin));
            }
            else
            {
                Begin();
            }
        }

        private void Begin()
        {
            DialogueUIManager.I.Open(CurrentDialogue);
            foreach (var npc in StepNPCs())
                npc.DialogueSetupCall();
        }

        void OnDestroy()
        {
            if (CurrentDialogue != null)
            {
                CurrentDialogue.OnNodeReached -= NodeReached;
                CurrentDialogue.OnEnd -= DialogueEnded;
            }
        }

        public void NextStep()
        {
            CurrentDialogue.Next();
        }

        public void Choose(int index)
        {
            CurrentDialogue.Choose(index);
        }

        private List<NPC> StepNPCs()
        {
            var npcs = new List<NPC> { step.FirstActor };
            // When both actor slots hold the same NPC, it is listed once, so its setup and end
            // calls run once.
            if (step.SecondActor != step.FirstActor)
                npcs.Add(step.SecondActor);
            return npcs;
        }

        private void NodeReached(DialogueNode node, List<NodeContentInfo> contents)
        {
            // a node met while a special layout is open only feeds that layout
            bool inSpecialLayout = CurrentLayout == TriggerType.GRAPH;
            // The node that sets "GRAPH" is shown normally. The next node finds CurrentLayout
            // equal to GRAPH: it resets it to NONE, ignores any Layout value and is only recorded
            // by the UI. Enum.Parse throws if the trimmed value is not a TriggerType name.
            CurrentLayout = !inSpecialLayout && !OutVar.Layout.IsNullOrWhitespace()
                ? (TriggerType) Enum.Parse(typeof(TriggerType), OutVar.Layout.Trim())
                : TriggerType.NONE;
            // Cleared so the same layout is not applied again at the next node.
            OutVar.Layout = null;

            if (!OutVar.Inventory.IsNullOrWhitespace())
            {
                // Enum.Parse throws on a name that is not an InventoryItem. The variable is not
                // cleared here, so the Contains check is what keeps the item from being added
                // twice on later nodes.
                var item = (CardsConfig.InventoryItem) Enum.Parse(typeof(CardsConfig.InventoryItem), OutVar.Inventory.Trim());
                if (!FVManager.I().Rocco.Inventory.Contains(item))
                    FVManager.I().Rocco.Inventory.Add(item);
            }

            DialogueUIManager.I.ShowNode(node, contents, inSpecialLayout);
        }

        private void DialogueEnded(Dialogue dialogue)
        {
            Delogger.Log("DialogueManager", "ended " + dialogue.name);
            foreach (var npc in StepNPCs())
                npc.DialogueEndedCall();
            if (OutVar.NPCRel != 0)
            {
                // The sum is clamped between the int values of MinusThree and Three, so any change
                // that would go past either end stops there.
                step.SecondActor.RelationshipWithCoach = (TT.RelativeFinNum) Mathf.Clamp(
                    (int) step.SecondActor.RelationshipWithCoach + OutVar.NPCRel, (int) TT.RelativeFinNum.MinusThree, (int) TT.RelativeFinNum.Three);
            }

            DialogueUIManager.I.Close();
            // Runs after the UI close has started, and the plot change also changes the scene.
            PlotManager.EndCurrentSetNextStoryStepAndChangeScene();
        }
    }
}
