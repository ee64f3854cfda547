/*
 * Abstract base of the game manager that holds the inspector-assigned configuration, character
 * objects and bundled data files, plus the five Setuppable stage objects and the routines that
 * fill them. CardsSetup, EventsAndMetaSetup and TeamsSetup each load their CSV data, either by
 * download when DownloadData() is true or from the matching TextAsset, then mark their stage
 * complete. The download variants finish later, from coroutine callbacks. SetupOutspoken loads the
 * dialogue project and completes its stage only after the load coroutine ends.
 */
namespace FootballDrama
{
    using Boomlagoon.JSON;
    using DG.DeInspektor.Attributes;
    using DG.Outspoken.Core;
    using OL;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    using UnityEngine.SceneManagement;
    using UnityEngine.Networking;
    using UnityEngine.UI;
    using static Boomlagoon.JSON.JSONValue;
    using TMPro;
    using DG.Outspoken;
    using DG.Debugging;
    using DG.Tweening;
    using DG.DeAudio;
    using DG.DeAudio.Utils;

    public abstract class FVManagerSetupper : FVState
    {
        [DeToggleButton(DePosition.Left)] public bool IsFreeVersion;
        [DeToggleButton(DePosition.Left)] public bool IsHDVersion;
        [DeToggleButton(DePosition.Left)] public bool AdEnabled;


        public TextAsset CardFile;
        public TextAsset CommentaryFile;
        public TextAsset MetaCommentaryFile;
        public TextAsset TeamsFile;

        [DeEmptyAlert]
        public GlobalUISettings UISettings;
        [DeEmptyAlert]
        public AudioConfiguration Audios;
        [DeEmptyAlert]
        public StoryStepConfig StoryStepsDialogues;
        [DeEmptyAlert]
        public ClubInstancesConfig InstancesConfig;
        [DeEmptyAlert]
        public CardsConfig CardImages;
        [DeEmptyAlert]
        public ImagesForDialoguesConfiguration ImagesForDialogues;

        [DeHeader("Config & State")]
        [DeEmptyAlert]
        public Cat LadyCat;
        [DeEmptyAlert]
        public IChing BookOfChanges;
        [DeEmptyAlert]
        public Coach Rocco;
        [DeEmptyAlert]
        public Lady Monica;
        [DeEmptyAlert]
        public President Boris;
        [DeEmptyAlert]
        public Dealer Silvio;
        [DeEmptyAlert]
        public FifaPresident Splatter;
        [DeEmptyAlert]
        public PlayerNPC Nine;
        [DeEmptyAlert]
        public HeadSupporter Legio;
        [DeEmptyAlert]
        public PressChoir Press;
        [DeEmptyAlert]
        public OtherCoach OtherCoach;
        [DeEmptyAlert]
        public Journalist Ted;
        [DeEmptyAlert]
        public Radio News;
        [DeEmptyAlert]
        public Pasolini Pasolini;
        /// <summary>
        /// These are created in PrepareModulesSetuppableTestimonies and polled in the order of
        /// their suffixes by the derived Update.
        /// </summary>
        [DeHeader("Computed", "000000FF", "C7B299FF")]
        public Setuppable OutspokenSetup_2;
        public Setuppable GlobalStateSetup_3;
        public Setuppable CardsSetup_5;
        public Setuppable EventsAndMetaSetup_6;
        public Setuppable TeamDataSetup_7;

        /// <summary>
        /// The language applied in OnStart when no language has been chosen.
        /// </summary>
        [SerializeField]
        [DeHeader("Configuration")]
        [DeEmptyAlert]
        protected string LanguageBeforeSetup = "EN";

        /// <summary>
        /// Replaces all five stage objects with fresh instances, so any progress already recorded
        /// on them is dropped.
        /// </summary>
        protected void PrepareModulesSetuppableTestimonies()
        {
            OutspokenSetup_2 = Setuppable.NewInstance();
            GlobalStateSetup_3 = Setuppable.NewInstance();
            CardsSetup_5 = Setuppable.NewInstance();
            EventsAndMetaSetup_6 = Setuppable.NewInstance();
            TeamDataSetup_7 = Setuppable.NewInstance();
        }

        /// <summary>
        /// Downloaded text and the bundled CardFile text both go through CardType.FillUpCards. The
        /// true argument asks the download helper to also save the result as the Data/Cards asset.
        /// </summary>
        protected void CardsSetup()
        {
            if (FVManager.I().DownloadData())
            {
                StartCoroutine(TT.DownloadCSVCoroutine("YOUR_SPREADSHEET_DOCUMENT_ID", (csv) =>
                {
                    CardType.FillUpCards(csv);
                    CardsSetup_5.SetupCompleted();
                }, true, "Data/Cards", "26369440"));
            } else
            {
                CardType.FillUpCards(CardFile.text);
                CardsSetup_5.SetupCompleted();
            }
        }


        protected void EventsAndMetaSetup()
        {
            // Reset once, before both commentary sources load. With downloads, two coroutines run
            // at the same time, and each callback passes its isMeta flag to SetupCommentary and
            // marks the stage complete.
            MatchEventType.MatchEvents = new List<MatchEventType>();
            if (FVManager.I().DownloadData())
            {
                Action<string, bool> callback = (csv, isMeta) =>
                {
                    MatchEventType.SetupCommentary(csv, isMeta);
                    EventsAndMetaSetup_6.SetupCompleted();
                };

                StartCoroutine(DownloadCSVCoroutine("YOUR_SPREADSHEET_DOCUMENT_ID", callback, false, true, "Data/Commentary", "12145372"));
                StartCoroutine(DownloadCSVCoroutine("YOUR_SPREADSHEET_DOCUMENT_ID", callback, true, true, "Data/MetaCommentary", "234640934"));
            } else
            {
                // The local path loads plain commentary (isMeta false) and then meta-commentary
                // (isMeta true).
                MatchEventType.SetupCommentary(this.CommentaryFile.text, false);
                EventsAndMetaSetup_6.SetupCompleted();
                MatchEventType.SetupCommentary(this.MetaCommentaryFile.text, true);
                EventsAndMetaSetup_6.SetupCompleted();
            }
        }

        protected void TeamsSetup()
        {
            // The club dictionary is reset before CreateClubs fills it. The callback ignores
            // isMeta, which the shared download wrapper still supplies.
            ClubInstance.ClubInstances = new Dictionary<ClubInstance.ClubName, ClubInstance>();

            if (FVManager.I().DownloadData())
            {
                Action<string, bool> callback = (csv, isMeta) =>
                {
                    ClubInstance.CreateClubs(csv);
                    this.TeamDataSetup_7.SetupCompleted();
                  
                };

                StartCoroutine(DownloadCSVCoroutine("YOUR_SPREADSHEET_DOCUMENT_ID", callback, false, true, "Data/Teams", "1794035046"));
            }
            else
            {
                ClubInstance.CreateClubs(TeamsFile.text);
                TeamDataSetup_7.SetupCompleted();
               
            }
        }


        protected IEnumerator SetupOutspoken(string path)
        {
            // Always loads the project in English; no other language is passed here.
            yield return LoadOutspoken(path, SystemLanguage.English);
            OutspokenSetup_2.SetupCompleted();

        }

        public IEnumerator LoadOutspoken(string path, SystemLanguage language)
        {
            yield return OutspokenManager.LoadProject(path, language);
           
        }
        /// <summary>
        /// Not an iterator itself: it returns TT's coroutine with a callback that adds the fixed
        /// isMeta value, so one two-argument callback can serve several sheets.
        /// </summary>
        protected static IEnumerator DownloadCSVCoroutine(string docId, System.Action<string, bool> callback, bool isMeta, bool saveAsset = false, string assetName = null, string sheetId = null)
        {
            return TT.DownloadCSVCoroutine(docId, (x) => callback.Invoke(x, isMeta), saveAsset, assetName, sheetId);
        }
    }
}
