using DG.DeInspektor.Attributes;
using UnityEngine;

using DG.Tweening;

using Rewired;

using OL;
using TMPro;

using DG.Outspoken.Examples;
using DG.Outspoken.Core;
using DG.Outspoken.Interface;
using DG.Outspoken;

using DG.Debugging;
using System;
using UnityEngine.UI;

namespace FootballDrama
{
    public class FreeVersionManager : MonoBehaviour
    {
        /// <summary>
        /// Controls of the full-game menu, hidden in the free layout.
        /// </summary>
        [SerializeField, DeEmptyAlert(true), DeHeader("Turn off", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
        private Transform TopText;
        [SerializeField, DeEmptyAlert(true)]
        private Transform NewGame;
        [SerializeField, DeEmptyAlert(true)]
        private Transform Continue;
        [SerializeField, DeEmptyAlert(true)]
        private Transform Single;

        /// <summary>
        /// Controls shown in the free layout instead; JustSingle is shown only when a saved game
        /// exists.
        /// </summary>
        [SerializeField, DeEmptyAlert(true), DeHeader("Turn on", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
        private Transform NewGameSingle;
        [SerializeField, DeEmptyAlert(true)]
        private Transform JustSingle;
        [SerializeField, DeEmptyAlert(true)]
        private Transform BuyFull;
        [SerializeField, DeEmptyAlert(true)]
        private Transform LearnMore;

        private Setuppable Setup;
        public static FreeVersionManager I;
        void Awake()
        {
            if (FreeVersionManager.I == null)
            {
                FreeVersionManager.I = this;
                Setup = Setuppable.NewInstance();
            }
            else
            {
                GameObject.Destroy(gameObject);
                return;
            }
        }
        
        /// <summary>
        /// Labels are looked up including inactive children, since these controls may still be
        /// hidden when the language changes.
        /// </summary>
        public void TranslateFreeLabels()
        {
            NewGameSingle.GetComponentInChildren<TextMeshProUGUI>(true).text = I18n.T("NEW_GAME");
            BuyFull.GetComponentInChildren<TextMeshProUGUI>(true).text = I18n.T("BUY_FULL");
            LearnMore.GetComponentInChildren<TextMeshProUGUI>(true).text = I18n.T("LEARN_MORE_FULL");
            JustSingle.GetComponentInChildren<TextMeshProUGUI>(true).text = I18n.T("JUST_SINGLE");
        }
        void Update()
        {
            if (SimpleGameManager.NotReadyYet())
                return;

            // SetupCompleted runs before the layout work, so this block runs once, on the first
            // ready frame; for a full version the scene layout is left as it is.
            if (Setup.IsToBeSetupped())
            {
                Setup.SetupCompleted();

                if(FVManager.I().IsFreeVersion)
                {
                    TopText.gameObject.SetActive(false);
                    NewGame.gameObject.SetActive(false);
                    Continue.gameObject.SetActive(false);
                    Single.gameObject.SetActive(false);
                    NewGameSingle.gameObject.SetActive(true);
                    BuyFull.gameObject.SetActive(true);
                    LearnMore.gameObject.SetActive(true);

                    if(LocalAndCloudSaveLoad.I.ExistsSavedGame())
                    {
                        JustSingle.gameObject.SetActive(true);
                    }
                    else
                    {
                        JustSingle.gameObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// With a saved game the player goes straight to a single match; otherwise IntroManager
        /// starts a new game. IntroManager's own guards apply, so a repeated click does nothing.
        /// </summary>
        public void PlayFreeMatch()
        {
            if(LocalAndCloudSaveLoad.I.ExistsSavedGame())
            {
                IntroManager.I.DoSingleMatch();
            }
            else
            {
                IntroManager.I.NewGame();
            }
        }

        /// <summary>
        /// Opens the game's information page in the external browser.
        /// </summary>
        public void MoreOnGame()
        {
            Application.OpenURL("https://www.studio.example/games/football");
        }
        /// <summary>
        /// Opens the store page for the full version in the external browser.
        /// </summary>
        public void DoBuyFull()
        {
            Application.OpenURL("https://apps.apple.com/app/football-drama/idAPP_ID");
        }
    }
}
