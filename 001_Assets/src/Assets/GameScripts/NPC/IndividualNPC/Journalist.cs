/*
 * Journalist actor that turns game state into dialogue variables. Before each dialogue it
 * publishes whether the next president meeting would be good and whether Rocco holds the call
 * recording, and it schedules achievements for two story steps. DoesBringSplatterDown combines
 * Rocco's inventory with President.NextPresidentMeeting to pick a success flag and a text key, and
 * it also writes SwitchIncoming as a side effect.
 */
using System;
using DG.Outspoken;
using OL;
using UnityEngine;

namespace FootballDrama
{
    public class Journalist : NPC
    {
        public override void Setup()
        {
            BasicSetup();
        }

        // returns proof boolean (authority or evidence
        // in both cases, press meeting success) and a string
        // which is the key of the word that indicates
        // success or failure
        public Tuple<bool, string> DoesBringSplatterDown()
        {
            FVManager FVI = FVManager.I();
            Coach roc = FVI.Rocco;
            bool proof = true;
            string key;

            // NextPresidentMeeting uses the current standing and week, and it can also change the
            // president's situationAtExtremeEnd flag.
            var presidentMeeting = FVI.Boris.NextPresidentMeeting();

            if(presidentMeeting == StoryStepConfig.StepName.MATCH_MEET_THE_PRESIDENT_GOOD)
            {
                // 0 marks a good president meeting and 1 any other outcome, the same encoding
                // DialogueSetupCall writes.
                OutVar.SwitchIncoming = 0;
            }
            else
            {
                OutVar.SwitchIncoming = 1;
            }


            if(roc.Inventory.Contains(CardsConfig.InventoryItem.RECORDING_CALL) &&
                roc.Inventory.Contains(CardsConfig.InventoryItem.SPLATTER_BET_RECEIPT))
            {
                proof = true;
                key = "SPLATTER_BRING_DOWN_BY_PROOF";
            }
            else if(!roc.Inventory.Contains(CardsConfig.InventoryItem.RECORDING_CALL) &&
                !roc.Inventory.Contains(CardsConfig.InventoryItem.SPLATTER_BET_RECEIPT))
            {
                proof = false;
                key = "SPLATTER_BRING_DOWN_FAILURE";
            }
            else
            {
                // Here exactly one of the two items is held, so the president's backing decides.
                // For example, only RECORDING_CALL with a GOOD meeting gives (true,
                // "SPLATTER_BRING_DOWN_BY_AUTHORITY"), while the same item with a BAD meeting
                // gives (false, "SPLATTER_BRING_DOWN_FAILURE").
                if(presidentMeeting == StoryStepConfig.StepName.MATCH_MEET_THE_PRESIDENT_GOOD)
                {
                    proof = true;
                    key = "SPLATTER_BRING_DOWN_BY_AUTHORITY";
                }
                else
                {
                    proof = false;
                    key = "SPLATTER_BRING_DOWN_FAILURE";
                }
            }

            return Tuple.Create(proof, key);
        }

        public override void DialogueSetupCall()
        {
            if(FVI.Boris.NextPresidentMeeting() == StoryStepConfig.StepName.MATCH_MEET_THE_PRESIDENT_GOOD)
            {
                OutVar.SwitchIncoming = 0;
            }
            else
            {
                OutVar.SwitchIncoming = 1;
            }

            // 0 when Rocco holds the call recording and 1 otherwise; the bet receipt is not
            // considered here.
            if(FVI.Rocco.Inventory.Contains(CardsConfig.InventoryItem.RECORDING_CALL))
            {
                OutVar.SwitchIncomingTwo = 0;
            }
            else
            {
                OutVar.SwitchIncomingTwo = 1;
            }

            if(FVI.CurrentStoryStep.Step == StoryStepConfig.StepName.PRE_MATCH_JOURNO_MEETING)
            {
                // The unlock fires ten seconds after dialogue setup and checks
                // AchievementManager.I again at that moment, so a missing manager just skips it.
                DG.Tweening.DOVirtual.DelayedCall(10.0f, () => {
                    if(AchievementManager.I != null)
                    {
                        AchievementManager.I.UnlockAchievement("Journalists");
                    }
                });
            }
            else if(FVI.CurrentStoryStep.Step == StoryStepConfig.StepName.EVENT_BRING_SPLATTER_DOWN)
            {
                DG.Tweening.DOVirtual.DelayedCall(10.0f, () => {
                    if(AchievementManager.I != null)
                    {
                        AchievementManager.I.UnlockAchievement("EnrollingTed");
                    }
                });
            }
        }

        public override void DialogueEndedCall()
        {

        }
    }
}
