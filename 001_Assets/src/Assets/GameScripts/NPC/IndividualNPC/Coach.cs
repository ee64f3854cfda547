using System.Collections.Generic;
using OL;
using static OL.TT;
using UnityEngine;

namespace FootballDrama
{
    public abstract class CoachBase : NPC
    {
        public enum BringDownSplatterResult
        {
            NONE,
            BRING_DOWN_SPLATTER_SUCCEEDED,
            BRING_DOWN_SPLATTER_FAILED
        }

        public enum ChampionshipPhase
        {
            BEGINNING,
            MIDDLE,
            FINAL
        }

        public BringDownSplatterResult BringDownSplatter;
        public ChampionshipPhase CurrentChampionshipPhase;
        public int Karma;
        public int Chaos;
    }

    // Rocco, the player's coach
    public class Coach : CoachBase
    {
        public int WalletFromNotLosses;
        public Dictionary<string, int> CardInventory = new Dictionary<string, int>();
        public List<CardsConfig.InventoryItem> Inventory = new List<CardsConfig.InventoryItem>();
        public Dictionary<ClubInstance.ClubName, FinNum> RelationshipWithOtherCoachesState = new Dictionary<ClubInstance.ClubName, FinNum>();
        public List<StoryStepConfig.StepName> Experiences = new List<StoryStepConfig.StepName>();
        public List<StoryStepConfig.StepName> IntendsToQuestion = new List<StoryStepConfig.StepName>();

        public override void Setup()
        {
            BasicSetup();
            BringDownSplatter = BringDownSplatterResult.NONE;
            CurrentChampionshipPhase = ChampionshipPhase.BEGINNING;
            Karma = 0;
            Chaos = 0;
            WalletFromNotLosses = 0;
            CardInventory = new Dictionary<string, int>();
            Inventory = new List<CardsConfig.InventoryItem>();
            RelationshipWithOtherCoachesState = new Dictionary<ClubInstance.ClubName, FinNum>();
            Experiences = new List<StoryStepConfig.StepName>();
            IntendsToQuestion = new List<StoryStepConfig.StepName>();
        }

        public void MoveToExperiences(StoryStepConfig.StepName step)
        {
            if(!Experiences.Contains(step))
            {
                Experiences.Add(step);
            }
        }

        public bool DidExperience(StoryStepConfig.StepName step)
        {
            return Experiences.Contains(step);
        }

        public bool DoesIntendToQuestion(StoryStepConfig.StepName step)
        {
            return IntendsToQuestion.Contains(step);
        }

        public void AddCardToInventory(CardType card)
        {
            CardInventory.TryGetValue(card.Type, out int count);
            CardInventory[card.Type] = count + 1;
        }

        // one card of that type leaves the inventory
        public void PlayedCard(CardType card)
        {
            if(!CardInventory.TryGetValue(card.Type, out int count)) return;
            if(count > 1)
            {
                CardInventory[card.Type] = count - 1;
            }
            else
            {
                CardInventory.Remove(card.Type);
            }
        }

        public void UpdateSituation()
        {
            int week = FVManager.I().AtChampionshipWeek;
            if(week <= 6)
            {
                CurrentChampionshipPhase = ChampionshipPhase.BEGINNING;
            }
            else if(week <= 12)
            {
                CurrentChampionshipPhase = ChampionshipPhase.MIDDLE;
            }
            else
            {
                CurrentChampionshipPhase = ChampionshipPhase.FINAL;
            }
        }

        public string DescribeCurrentTrait()
        {
            if(Karma > Chaos) return I18n.T("COACH_TRAIT_KARMIC");
            if(Chaos > Karma) return I18n.T("COACH_TRAIT_CHAOTIC");
            return I18n.T("COACH_TRAIT_BALANCED");
        }

        public override void DialogueSetupCall()
        {
            if(FVI.CurrentStoryStep.Step == StoryStepConfig.StepName.EVENT_BRING_SPLATTER_DOWN_RESULT)
            {
                var result = FVI.Ted.DoesBringSplatterDown();
                BringDownSplatter = result.Item1 ? BringDownSplatterResult.BRING_DOWN_SPLATTER_SUCCEEDED : BringDownSplatterResult.BRING_DOWN_SPLATTER_FAILED;
                OutVar.SpecialIncomingStringValue = result.Item2;
            }
        }

        public override void DialogueEndedCall()
        {
            Karma += OutVar.Karma;
            Chaos += OutVar.Chaos;

            if(FVI.CurrentStoryStep.Step == StoryStepConfig.StepName.POST_MATCH_FIXED_CAT_DIALOGUE && OutVar.SpecialFocusedIntValue == 1)
            {
                IntendsToQuestion.Add(StoryStepConfig.StepName.EVENT_BRING_SPLATTER_DOWN);
            }
        }
    }
}
