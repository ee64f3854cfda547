/*
 * Runs the story-state panel. ShowStoryState keeps a close callback, writes the title and Rocco's
 * trait text, and builds the card, item and week entries on its first call only. It then fades the
 * panel in and hands focus to whichever of IntroInput or DialogueInput is in the scene.
 * CloseStoryState fades the panel out, returns the week buttons to the dialogue context and runs
 * the stored callback once. The latest instance to wake becomes I.
 */
using System;
using System.Collections.Generic;
using OL;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FootballDrama
{
    /// <summary>
    /// The story state: the championship's weeks (each opens its results), Rocco's state, his cards and items.
    /// Shown on Continue; when the step asks it first (ShowStateBefore), Continue sets ShowIntro for the Dialogues scene to show it.
    /// </summary>
    public class StoryStateManager : MonoBehaviour
    {
        public CanvasGroup StoryStatePanel;
        public TextMeshProUGUI Title;
        public TextMeshProUGUI PersonalStateText;
        public TextMeshProUGUI CardsTitle;
        public TextMeshProUGUI ItemsTitle;
        public TextMeshProUGUI CloseText;
        public WeekButtonManager Weeks;
        public Transform CardsRoot;
        public Transform ItemsRoot;
        public Button EntryPrefab;

        public static bool ShowIntro;
        public static StoryStateManager I;

        public Transform CloseButton
        {
            get { return Weeks.CloseStoryModeBtn.transform; }
        }

        Action onClose;
        /// <summary>
        /// Set on the first ShowStoryState; later openings reuse the built entries, so cards or
        /// items gained since then are not added.
        /// </summary>
        bool setupDone;

        void Awake()
        {
            I = this;
            StoryStatePanel.alpha = 0;
            StoryStatePanel.gameObject.SetActive(false);
        }

        public void Translate()
        {
            CardsTitle.text = I18n.T("CARDS");
            ItemsTitle.text = I18n.T("INVENTORY");
            CloseText.text = I18n.T("CLOSE");
        }

        /// <summary>Opens the panel on the current week; the callback runs when the player closes it</summary>
        public void ShowStoryState(bool asStepIntro, Action callback)
        {
            FVManager fvm = FVManager.I();
            onClose = callback;
            Translate();
            Title.text = I18n.T("WEEK") + " " + fvm.AtChampionshipWeek;
            if (asStepIntro && fvm.CurrentStoryStep != null)
            {
                // As a step intro, the title gains the step's short description, read from the key
                // STEP_SHORT_DESC_ plus the step value.
                Title.text += " - " + I18n.T("STEP_SHORT_DESC_" + fvm.CurrentStoryStep.Step);
            }
            PersonalStateText.text = fvm.Rocco.DescribeCurrentTrait();

            if (!setupDone)
            {
                setupDone = true;
                foreach (KeyValuePair<string, int> card in fvm.Rocco.CardInventory)
                {
                    // A count above 1 adds a suffix: a card held 3 times reads its translated name
                    // plus " x3".
                    Weeks.AddPlayerCard(AddEntry(CardsRoot, card.Key, I18n.T(card.Key) + (card.Value > 1 ? " x" + card.Value : "")));
                }
                foreach (CardsConfig.InventoryItem item in fvm.Rocco.Inventory)
                {
                    Weeks.AddPlayerItem(AddEntry(ItemsRoot, item.ToString(), I18n.T(item.ToString())));
                }
                Transform weekButtons = Weeks.transform;
                for (int i = 0; i < weekButtons.childCount; i++)
                {
                    Transform week = weekButtons.GetChild(i);
                    week.GetComponentInChildren<TextMeshProUGUI>(true).text = (i + 1).ToString();
                    // The current week's button is tinted yellow; button i is labelled i + 1.
                    week.GetComponent<Image>().color = i + 1 == fvm.AtChampionshipWeek ? fvm.UISettings.Yellow : Color.white;
                }
                // The clamp keeps the index in range: week 0 selects the first button and a week
                // past the grid selects the last.
                Weeks.SetActiveWeekButton(weekButtons.GetChild(Mathf.Clamp(fvm.AtChampionshipWeek, 1, weekButtons.childCount) - 1).GetComponent<Button>());
                Weeks.SetupStoryState();
            }

            StoryStatePanel.gameObject.SetActive(true);
            TT.FadeInCallback(StoryStatePanel, fvm.UISettings.FadeFast);
            FocusOnStoryState();
        }

        public void CloseStoryState()
        {
            TT.FadeOut(StoryStatePanel, FVManager.I().UISettings.FadeFast, () => StoryStatePanel.gameObject.SetActive(false));
            Weeks.ReturnToDialogueContext();
            // The callback is cleared before it runs, so a callback that reopens the panel keeps
            // the new one it sets.
            Action callback = onClose;
            onClose = null;
            if (callback != null)
                callback();
        }

        void FocusOnStoryState()
        {
            // IntroInput takes precedence; if neither input handler exists, focus is left as it
            // is.
            IntroInput intro = FindObjectOfType<IntroInput>();
            if (intro)
            {
                intro.FocusOnStoryState();
                return;
            }
            DialogueInput dialogue = FindObjectOfType<DialogueInput>();
            if (dialogue)
            {
                dialogue.FocusOnStoryState();
            }
        }

        Button AddEntry(Transform root, string entryName, string label)
        {
            // Each entry is a new copy of EntryPrefab under the given root, named after its key
            // and shown even if the prefab is inactive.
            Button entry = Instantiate(EntryPrefab, root);
            entry.name = entryName;
            entry.gameObject.SetActive(true);
            entry.GetComponentInChildren<TextMeshProUGUI>(true).text = label;
            return entry;
        }
    }
}
