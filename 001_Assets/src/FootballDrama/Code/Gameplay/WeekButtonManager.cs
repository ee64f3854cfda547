/*
 * Builds explicit controller navigation for the story-state panel. The panel holds a grid of week
 * buttons (this object's children in a GridLayoutGroup), a personal-state button, a row of player
 * cards followed by player items, and a close button. It also wires week and standings clicks to
 * the results screens and moves focus through whichever of IntroInput or DialogueInput is present.
 * Cards, items and the active week must be registered through the Add and Set methods before
 * SetupStoryState runs. Until then the lists are empty and links fall back to the close button or
 * the active week.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FootballDrama
{
    public class WeekButtonManager : MonoBehaviour
    {
        public Button PersonalState, ActiveWeek, CloseStoryModeBtn, CloseResultBtn;
        public Transform GoToStandings, GoToResults;
        public Button PrevWeekBtn, NextWeekBtn;

        [SerializeField] private List<Button> PlayerCards;
        [SerializeField] private List<Button> PlayerItems;

        private void Awake()
        {
            // Replacing the serialized lists drops anything assigned in the inspector, so only
            // AddPlayerCard and AddPlayerItem fill them.
            PlayerCards = new List<Button>();
            PlayerItems = new List<Button>();
        }

        void Start()
        {

        }

        /// <summary>
        /// Every step reads fields set beforehand, so ActiveWeek, the cards and the items must
        /// already be registered.
        /// </summary>
        public void SetupStoryState()
        {
            SetupWeekButtons();
            SetupPersonalState();
            SetupPlayerCards();
            SetupPlayerItems();            
            SetupExitButton();

            // Only the non-HD build sets the close button's label to the translated text.
            if (!FVManager.I().IsHDVersion)
                CloseStoryModeBtn.GetComponentInChildren<Text>().text = OL.I18n.T("CLOSE");
        }

        public void ModifyGoToStandingsBtn()
        {
            Button btn = GoToStandings.GetComponent<Button>();
            if (btn != null)
            {
                // Clearing first means repeated calls leave exactly two handlers: open the
                // standings, then move focus back to the story state.
                btn.onClick.RemoveAllListeners();
                btn.onClick.AddListener(() => { ResultsAndStandingManager.I.OpenStandings(); });
                btn.onClick.AddListener(() => { SwitchToStoryState(); });
            }
        }

        public void AddPlayerCard(Button card)
        {
            PlayerCards.Add(card);
        }

        public void AddPlayerItem(Button item)
        {
            PlayerItems.Add(item);
        }

        public void SetActiveWeekButton(Button activeWeek)
        {
            ActiveWeek = activeWeek;
        }

        public void ReturnToDialogueContext()
        {
            // The input context changes only when a DialogueInput is in the scene; otherwise the
            // call does nothing.
            if (FindObjectOfType<DialogueInput>() != null)
            {
                InputManager.InputCollectRemapRaise.I.SetContext(InputManager.InputContext.DIALOGUE);
            }
        }

        #region Octagonal Menu Navigation Setup

        private void SetupPersonalState()
        {
            // Navigation is a struct, so it is filled in completely and then assigned in one step.
            // Changing fields on the button's navigation directly would only alter a copy.
            Navigation PersonalStateNav = new Navigation();
            PersonalStateNav.mode = Navigation.Mode.Explicit;
            PersonalStateNav.selectOnLeft = ActiveWeek;
            if (PlayerItems.Count > 0)
            {
                // Down goes to the first item, or to the close button when there are no items.
                PersonalStateNav.selectOnDown = PlayerItems[0].GetComponent<Button>();
            }
            else
            {
                PersonalStateNav.selectOnDown = CloseStoryModeBtn;
            }

            PersonalState.navigation = PersonalStateNav;
        }

        private void SetupPlayerCards()
        {
            // Cards form a left-right chain. The last card continues right into the first item,
            // and every card goes up to the active week and down to the close button.
            int cardsCount = PlayerCards.Count;
            for (int i = 0; i < cardsCount; i++)
            {
                Navigation CardNav = new Navigation();
                CardNav.mode = Navigation.Mode.Explicit;

                if (i > 0)
                {
                    CardNav.selectOnLeft = PlayerCards[i - 1];
                }
                if (i < cardsCount - 1)
                {
                    CardNav.selectOnRight = PlayerCards[i + 1];
                }
                else if (PlayerItems.Count > 0)
                {
                    CardNav.selectOnRight = PlayerItems[0];
                }

                CardNav.selectOnDown = CloseStoryModeBtn;
                CardNav.selectOnUp = ActiveWeek;
                PlayerCards[i].navigation = CardNav;
            }
        }

        private void SetupPlayerItems()
        {
            // Items continue the chain from the last card. The last item has no right link, and up
            // from any item goes to the personal-state button.
            int itemsCount = PlayerItems.Count;
            for (int i = 0; i < itemsCount; i++)
            {
                Navigation ItemNav = new Navigation();
                ItemNav.mode = Navigation.Mode.Explicit;

                if (i > 0)
                {
                    ItemNav.selectOnLeft = PlayerItems[i - 1];
                }
                else if (PlayerCards.Count > 0)
                {
                    ItemNav.selectOnLeft = PlayerCards[PlayerCards.Count - 1];
                }

                if (i < itemsCount - 1)
                {
                    ItemNav.selectOnRight = PlayerItems[i + 1];
                }              

                ItemNav.selectOnDown = CloseStoryModeBtn;
                ItemNav.selectOnUp = PersonalState;
                PlayerItems[i].navigation = ItemNav;
            }
        }

        private void SetupExitButton()
        {
            Navigation ExitButtonNav = new Navigation();
            ExitButtonNav.mode = Navigation.Mode.Explicit;
            // Up from the close button goes to the first card, then to the first item if there are
            // no cards, then to the active week.
            if (PlayerCards.Count > 0)
            {
                ExitButtonNav.selectOnUp = PlayerCards[0];
            }
            else if (PlayerItems.Count > 0)
            {
                ExitButtonNav.selectOnUp = PlayerItems[0];
            }
            else
            {
                ExitButtonNav.selectOnUp = ActiveWeek;
            }

            CloseStoryModeBtn.navigation = ExitButtonNav;
        }

        #endregion

        #region Octagonal Panel Transitions

        public void SwitchToResults()
        {
            // IntroInput is checked before DialogueInput, so only one of them is switched. With
            // neither present, nothing happens.
            IntroInput intro = FindObjectOfType<IntroInput>();
            if (intro)
            {
                intro.SwitchToReadResults(GoToStandings);
                return;
            }

            DialogueInput dialogue = FindObjectOfType<DialogueInput>();
            if (dialogue)
            {
                dialogue.SwitchToReadResults(GoToStandings);
                return;
            }
        }

        public void SwitchToStandings()
        {
            IntroInput intro = FindObjectOfType<IntroInput>();
            if (intro)
            {
                intro.SwitchToStandings(GoToResults);
                return;
            }

            DialogueInput dialogue = FindObjectOfType<DialogueInput>();
            if (dialogue)
            {
                dialogue.SwitchToStandings(GoToResults);
                return;
            }
        }

        public void SwitchToStoryState()
        {
            IntroInput intro = FindObjectOfType<IntroInput>();
            if (intro)
            {
                intro.FocusOnStoryState(ActiveWeek.transform);
                return;
            }

            DialogueInput dialogue = FindObjectOfType<DialogueInput>();
            if (dialogue)
            {                
                dialogue.FocusOnStoryState(ActiveWeek.transform);
                return;
            }
        }

        #endregion

        private void SetupWeekButtons()
        {
            // Rows are derived from the child count and the grid's fixed column count.
            int buttonsAmount = base.transform.childCount;
            int columnsAmount = base.GetComponent<GridLayoutGroup>().constraintCount;
            // Ceiling division: 10 buttons in 4 columns gives (10 + 3) / 4 = 3 rows.
            int rowsAmount = (buttonsAmount + columnsAmount - 1) / columnsAmount;
            int row = 0;

            for (int i = 0; i < buttonsAmount; i++)
            {
                Button button = base.transform.GetChild(i).GetComponent<Button>();
                if (button != null)
                {
                    // row counts from 1 and goes up at the first button of each row.
                    if (i % columnsAmount == 0)
                    {
                        row++;
                    }
                    // Declared inside the loop so each click handler captures its own week number;
                    // child index 5 opens week 6.
                    int weekNumber = i + 1;
                    button.onClick.AddListener(() => { ResultsAndStandingManager.I.OpenResultsAtWeek(weekNumber); });
                    button.onClick.AddListener(() => { SwitchToResults(); });

                    Navigation WeekButtonNav = new Navigation();
                    WeekButtonNav.mode = Navigation.Mode.Explicit;
                    // Buttons on the last row, or with no button a full row below, go down to the
                    // first card, or to the close button when there are none. With 10 buttons in 4
                    // columns, index 6 has 6 + 4 = 10 ≥ 10, so it leaves the grid, while index 5
                    // goes down to index 9.
                    if (row == rowsAmount || i + columnsAmount >= buttonsAmount)
                    {
                        if (PlayerCards.Count > 0)
                        {
                            WeekButtonNav.selectOnDown = PlayerCards[0];
                        }
                        else
                        {
                            WeekButtonNav.selectOnDown = CloseStoryModeBtn;
                        }
                    }
                    else
                    {
                        Button nextRowButton = base.transform.GetChild(i + columnsAmount).GetComponent<Button>();
                        WeekButtonNav.selectOnDown = nextRowButton;
                    }

                    // Only rows after the first get an up link, so the first row has none.
                    if (row > 1)
                    {
                        Button previousRowButton = base.transform.GetChild(i - columnsAmount).GetComponent<Button>();
                        WeekButtonNav.selectOnUp = previousRowButton;
                    }

                    // Left wraps across rows. For example, the first button of row 2 goes left to
                    // the last button of row 1.
                    if (i > 0)
                    {
                        Button previousColButton = base.transform.GetChild(i - 1).GetComponent<Button>();
                        WeekButtonNav.selectOnLeft = previousColButton;
                    }

                    // The last column and the final week go right to the personal-state button;
                    // with 10 buttons in 4 columns these are weeks 4, 8 and 10.
                    if (weekNumber % columnsAmount == 0 || weekNumber == buttonsAmount)
                    {
                        WeekButtonNav.selectOnRight = PersonalState;
                    }
                    else
                    {
                        Button nextColButton = base.transform.GetChild(i + 1).GetComponent<Button>();
                        WeekButtonNav.selectOnRight = nextColButton;
                    }

                    button.navigation = WeekButtonNav;
                }
            }
        }
    }
}
