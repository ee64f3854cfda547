/*
 * Saves and restores game progress through one of two stores, chosen again on every call. When
 * running on RuntimePlatform.Switch or with EmulateSwitch set, values go through the static
 * dataField object; otherwise they go through ES3 keys under a shared ES3Settings that Setup
 * creates lazily. A single instance, reached through I, survives scene loads. SaveState reads
 * FVManager's state and either copies it into dataField (DoSaveStateForward) or writes it key by
 * key in the DoSaveState coroutine. RestoreState reads the same data back into FVManager, the
 * story step and the Outspoken save, so key names on both sides must match.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Debugging;
using DG.Outspoken;
using OL;
using static OL.TT;
using UnityEngine;

namespace FootballDrama
{
	public class LocalAndCloudSaveLoad : MonoBehaviour
    {
        //HANDLE THIS VALUE TO CHANGE STORAGE SERVICES
		public static bool EmulateSwitch = false;

        public delegate void SaveAction();
        /// <summary>
        /// Raised before any value is read for a save, so changes that handlers make to FVManager
        /// state end up in that save.
        /// </summary>
        public SaveAction OnSaveGame;

        /// <summary>
        /// Shared by every ES3 call and null until Setup runs. The Get, Save, DeleteKey,
        /// DoSaveState and RestoreState methods use it without checking, so Setup must already have
        /// run through Awake, ExistsSavedGame or KeyExists.
        /// </summary>
        private static ES3Settings eS3Settings;

		//OUTSPOKEN STRUCTURE, NEED TO SAVE/LOAD A STRING
		private static string OUTSPOKEN_SAVE_KEY = "FootballDrama.Outspoken";

        /// <summary>
        /// Used as ES3Settings.path, the single location under which all ES3 keys of this class are
        /// stored together.
        /// </summary>
        private static string ES3_SAVE_KEY = "FootballDrama.es3";
        //SWITCH RELATED
        public static DataManager.SavedDataField dataField;

        private static string SWITCH_GAME_DATA_FILE = "FDGameData";
        private static string SWITCH_OUTSP_DATA_FILE = "FDOutSPData";

        /// <summary>
        /// Set by the first instance to wake; later copies destroy themselves.
        /// </summary>
        public static LocalAndCloudSaveLoad I;

        /// <summary>
        /// Only the first instance is kept and marked DontDestroyOnLoad, so the save object and its
        /// settings outlive scene changes. Any later instance, such as one from reloading the scene
        /// that holds it, destroys its own GameObject.
        /// </summary>
        void Awake()
		{

            if (I == null)
            {
                // assign instance
                I = this;

                if (eS3Settings == null)
                {
					Setup();
				}

                DontDestroyOnLoad(this.gameObject);
            }
            else
            {
                Destroy(this.gameObject);
            }
        }

        void OnDestroy()
        {
        }

		/// <summary>
		/// Chooses file storage or PlayerPrefs, both for ES3 in Setup and for the Outspoken save.
		/// It is set only here, so the file branches are the ones taken.
		/// </summary>
		private static bool workOnFiles = true;

		/// <summary>
		/// Check that the Setup has been done, at most once per need
		/// </summary>
		private static void Setup()
		{
			// Builds fresh settings that point ES3 at ES3_SAVE_KEY and take their storage location
			// from workOnFiles.
			eS3Settings = new ES3Settings();
			eS3Settings.path = ES3_SAVE_KEY;
			if(workOnFiles)
				eS3Settings.location = ES3.Location.File;
			else
				eS3Settings.location = ES3.Location.PlayerPrefs;
		

            Delogger.Log("Saving in Application.persistentDataPath", Application.persistentDataPath);
        }

        /// <summary>
        /// A save is recognised by the championship week alone. On the Switch path it counts if
        /// dataField holds a week above 0; otherwise it counts if the AtChampionshipWeek key is
        /// present, which is the key DeleteSavedGame removes.
        /// </summary>
        public bool ExistsSavedGame()
        {
            if (Application.platform == RuntimePlatform.Switch || EmulateSwitch)
            {
                return (dataField.AtChampionshipWeek > 0);
            }
            if (eS3Settings == null)
            {
				Setup();
			}
			if (KeyExists("AtChampionshipWeek"))
				return true;
			return false;
        }

        /// <summary>
        /// On the Switch path this reports true for any key, so it cannot detect missing data
        /// there.
        /// </summary>
        public static bool KeyExists(string key)
        {
            if (Application.platform == RuntimePlatform.Switch || EmulateSwitch)
            {
                return true;
            }
            if (eS3Settings == null)
            {
				Setup();
			}
			return ES3.KeyExists(key, eS3Settings);
        }
        /// <summary>
        /// Reads from dataField on the Switch path; otherwise it loads the key from ES3, so the key
        /// must have been saved before.
        /// </summary>
        public float GetFloat(string key)
        {
            if (Application.platform == RuntimePlatform.Switch || EmulateSwitch)
            {
                return dataField.ReturnParAsFloat(key);
            }
            return ES3.Load<float>(key, eS3Settings);
        }
        public bool GetBool(string key)
        {
            if (Application.platform == RuntimePlatform.Switch || EmulateSwitch)
            {
                return dataField.ReturnParAsBool(key);
            }
            return ES3.Load<bool>(key, eS3Settings);
        }

        public string GetString(string key)
        {
            if (Application.platform == RuntimePlatform.Switch || EmulateSwitch)
            {
                return dataField.ReturnParAsString(key);
            }
            return ES3.Load<string>(key, eS3Settings);
        }

        /// <summary>
        /// Does nothing until a story step exists. The Production and non-Production branches take
        /// the same steps; only Production wraps them in a try/catch that logs the exception
        /// instead of letting it propagate. The Switch path writes synchronously, while other
        /// platforms hand off to the DoSaveState coroutine, which raises OnSaveGame itself.
        /// </summary>
        public void SaveState()
        {
			FVManager dl = FVManager.I();

            if (dl.CurrentStoryStep == null)
            {
				return;
			}

			if (dl.Production)
			{
				try
				{
					if (Application.platform == RuntimePlatform.Switch || EmulateSwitch)
					{

						// Raised before DoSaveStateForward copies any value, so changes made by
						// handlers are saved.
						if (OnSaveGame != null)
							OnSaveGame();


						DoSaveStateForward();
						return;
					}

					StartCoroutine(DoSaveState());
				}
				catch (Exception e)
				{
					Delogger.Log("SaveState() " + e.Message, e);
				}

			}
			else
			{
				if (Application.platform == RuntimePlatform.Switch || EmulateSwitch)
				{

					if (OnSaveGame != null)
						OnSaveGame();

					DoSaveStateForward();
					return;
				}

				StartCoroutine(DoSaveState());
			}
        }

		/// <summary>
		/// Mirrors FVManager into dataField field by field, turning nested lists, the 2D match
		/// array and dictionaries into list types that dataField holds. It then writes dataField
		/// and the Outspoken data through the JSON methods. Outside the Switch path it does
		/// nothing.
		/// </summary>
		private void DoSaveStateForward()
		{
			FVManager dl = FVManager.I();
			if (Application.platform == RuntimePlatform.Switch || EmulateSwitch)
			{
				dataField.LANG = I18n.CurrentLanguage;
				dataField.ReferenceMasterAudioVolume = dl.ReferenceMasterAudioVolume;
				dataField.AutoSpeedUp = dl.AutoSpeedUp;
				dataField.CardsGained = dl.CardsGained;
				dataField.AudioPlayed = dl.AudioPlayed;
				dataField.EmulatorActionsShown = dl.EmulatorActionsShown;
				dataField.PressQuestionAsked = dl.PressQuestionAsked;
				dataField.AllFixtures.Clear();
				foreach (List<ClubInstance.ClubName[]> list in dl.AllFixtures)
				{
					DataManager.FixtureField tempFixtureField = new DataManager.FixtureField();

					// A null fixture list still adds an empty FixtureField, so entry i of
					// dataField.AllFixtures stays aligned with entry i of dl.AllFixtures.
					if (list != null)
					{
						foreach (ClubInstance.ClubName[] clubNames in list)
						{

							DataManager.ClubsString tempClubsString = new DataManager.ClubsString(clubNames);
							tempFixtureField.Fixture.Add(tempClubsString);
						}
					}

					dataField.AllFixtures.Add(tempFixtureField);
				}

				dataField.ClassifiedMatches = MemorableMatchesManager.ClassifiedMatches;
				dataField.AtChampionshipWeek = dl.AtChampionshipWeek;

				//2D array to list hack
				dataField.PlayedMatches.Clear();
				// These sizes match the array rebuilt in RestoreState: 10 teams give (10-1)*2 = 18
				// match days of 10/2 = 5 matches each.
				int numTeams = 10;
				int numOfMatchDays = (numTeams - 1) * 2;
				int numOfMatchPerDay = numTeams / 2;
				for (int i = 0; i < numOfMatchDays; i++)
				{

					DataManager.MatchDay tempMatchDay = new DataManager.MatchDay();

					for (int j = 0; j < numOfMatchPerDay; j++)
					{
						// Null slots are dropped, so a MatchDay keeps only played matches and
						// loses their column positions; RestoreState recovers each position from
						// the home club.
						if (dl.PlayedMatches[i, j] != null)
							tempMatchDay.MatchForDay.Add(dl.PlayedMatches[i, j]);
					}

					// An empty day is stored as null rather than skipped, so the list index stays
					// equal to the match-day index i.
					if (tempMatchDay.MatchForDay.Count > 0)
						dataField.PlayedMatches.Add(tempMatchDay);
					else
						dataField.PlayedMatches.Add(null);

				}


				dataField.LatestCompletedCalcMatch = dl.LatestCompletedCalcMatch;

				dataField.Step = dl.currentStoryStep.Step;
				Delogger.Log("STEP", "current step -> " + dataField.Step);
				dataField.LadyCat = DataManager.SavedDataSerializer.SerializedScriptableObject(dl.LadyCat);
				dataField.Rocco = DataManager.SavedDataSerializer.SerializedScriptableObject(dl.Rocco);

				dataField.SavedCards.Clear();
				// Dictionary entries become CardSlot and CoachRel pairs, and RestoreState adds
				// them back in list order.
				foreach (KeyValuePair<string, int> pair in dl.Rocco.CardInventory)
				{
					DataManager.CardSlot tempCardSlot = new DataManager.CardSlot(pair.Key, pair.Value);
					dataField.SavedCards.Add(tempCardSlot);
				}

				dataField.RelWithOthersCoach.Clear();
				foreach (KeyValuePair<ClubInstance.ClubName, FinNum> pair in dl.Rocco.RelationshipWithOtherCoachesState)
				{
					DataManager.CoachRel tempCoachRel = new DataManager.CoachRel(pair.Key, pair.Value);
					dataField.RelWithOthersCoach.Add(tempCoachRel);
				}

				dataField.PlayerInventory.Clear();
				foreach (CardsConfig.InventoryItem item in dl.Rocco.Inventory)
				{
					dataField.PlayerInventory.Add(item);
				}

				dataField.BookOfChanges = DataManager.SavedDataSerializer.SerializedScriptableObject(dl.BookOfChanges);
				dataField.Monica = DataManager.SavedDataSerializer.SerializedScriptableObject(dl.Monica);
				dataField.Boris = DataManager.SavedDataSerializer.SerializedScriptableObject(dl.Boris);
				dataField.Silvio = DataManager.SavedDataSerializer.SerializedScriptableObject(dl.Silvio);
				dataField.Splatter = DataManager.SavedDataSerializer.SerializedScriptableObject(dl.Splatter);
				dataField.Nine = DataManager.SavedDataSerializer.SerializedScriptableObject(dl.Nine);
				dataField.Legio = DataManager.SavedDataSerializer.SerializedScriptableObject(dl.Legio);
				dataField.Press = DataManager.SavedDataSerializer.SerializedScriptableObject(dl.Press);
				dataField.OtherCoach = DataManager.SavedDataSerializer.SerializedScriptableObject(dl.OtherCoach);
				dataField.Ted = DataManager.SavedDataSerializer.SerializedScriptableObject(dl.Ted);
				dataField.Pasolini = DataManager.SavedDataSerializer.SerializedScriptableObject(dl.Pasolini);

				dataField.Calc = ClubInstance.Calc;

				Delogger.Log("SWITCH", "Saving data!");
				// Both writes run only after every field has been copied, so they see a complete
				// snapshot.
				SaveActualDataAsJson();
				SaveOutSpokenDataAsJson();

				return;
			}
		}

		/// <summary>
		/// The whole ES3 save runs in the coroutine's first step, before the 0.2 second wait, which
		/// only delays the coroutine's end. Each key written here is read back under the same name
		/// in RestoreState, so renaming a key on one side breaks restores.
		/// </summary>
		IEnumerator DoSaveState()
		{
			FVManager dl = FVManager.I();

			if (Application.platform != RuntimePlatform.Switch && !EmulateSwitch)
			{
				if (OnSaveGame != null) OnSaveGame();

				// The Outspoken data goes under OUTSPOKEN_SAVE_KEY, either to its own file through
				// OutspokenSaveManager or as a string in PlayerPrefs.
				if (workOnFiles)
				{
					OutspokenSaveManager.Save(OUTSPOKEN_SAVE_KEY);
				}
				else
				{
					PlayerPrefs.SetString(OUTSPOKEN_SAVE_KEY, OutspokenDataString());
				}

				ES3.Save("ReferenceMasterAudioVolume", dl.ReferenceMasterAudioVolume, eS3Settings);
				ES3.Save("AutoSpeedUp", dl.AutoSpeedUp, eS3Settings);
				ES3.Save("CardsGained", dl.CardsGained, eS3Settings);
				ES3.Save("AudioPlayed", dl.AudioPlayed, eS3Settings);
				ES3.Save("EmulatorActionsShown", dl.EmulatorActionsShown, eS3Settings);
				ES3.Save("PressQuestionAsked", dl.PressQuestionAsked, eS3Settings);
				ES3.Save("AllFixtures", dl.AllFixtures, eS3Settings);
				ES3.Save("ClassifiedMatches", MemorableMatchesManager.ClassifiedMatches, eS3Settings);
				ES3.Save("AtChampionshipWeek", dl.AtChampionshipWeek, eS3Settings);
				ES3.Save("PlayedMatches", dl.PlayedMatches, eS3Settings);
                ES3.Save("LatestCompletedCalcMatch", dl.LatestCompletedCalcMatch, eS3Settings);
                // Only the step name is stored; RestoreState looks the step up again with
                // StoryStep.Get.
                ES3.Save("currentStoryStep.Step", dl.currentStoryStep.Step, eS3Settings);
                ES3.Save("LadyCat", dl.LadyCat, eS3Settings);
				ES3.Save("Rocco", dl.Rocco, eS3Settings);
				ES3.Save("BookOfChanges", dl.BookOfChanges, eS3Settings);
				ES3.Save("Monica", dl.Monica, eS3Settings);
				ES3.Save("Boris", dl.Boris, eS3Settings);
				ES3.Save("Silvio", dl.Silvio, eS3Settings);
				ES3.Save("Splatter", dl.Splatter, eS3Settings);
				ES3.Save("Nine", dl.Nine, eS3Settings);
				ES3.Save("Legio", dl.Legio, eS3Settings);
				ES3.Save("Press", dl.Press, eS3Settings);
				ES3.Save("OtherCoach", dl.OtherCoach, eS3Settings);
				ES3.Save("Ted", dl.Ted, eS3Settings);
				ES3.Save("Pasolini", dl.Pasolini, eS3Settings);
				ES3.Save("ClubInstance.Calc", ClubInstance.Calc, eS3Settings);
                Delogger.Log("Saving in Application.persistentDataPath", Application.persistentDataPath);
                SaveDataOnline();
			}
			yield return new WaitForSeconds(0.2f);
		}
        

		/// <summary>
		/// Assumes a save exists (see ExistsSavedGame). It first clears SingleMatch and marks
		/// tutorials as shown. It then restores the language, the Outspoken data and FVManager
		/// state from the same store that SaveState used, and activates the saved story step.
		/// </summary>
		public void RestoreState()
        {
            FVManager dl = FVManager.I();

            dl.SingleMatch = false;
            FVState.ShowTutorials = FVState.TutorialState.SHOWN_ALSO_VUVUZELAS_TIP;
            FVState.ScoredAtFirstMatch = true;

            if (Application.platform == RuntimePlatform.Switch || EmulateSwitch)
            {
                I18n.CurrentLanguage = dataField.LANG;
                LoadOutSpokenDataFromJson();
            }
            else
            {
                if (workOnFiles)
                {
                    OutspokenSaveManager.Load(OUTSPOKEN_SAVE_KEY);
                }
                else
                {
                    OutspokenSaveManager.LoadFromString(PlayerPrefs.GetString(OUTSPOKEN_SAVE_KEY));
                }

                I18n.CurrentLanguage = ES3.Load<string>("LANG", eS3Settings);
            }
            // Any code not listed below, including null, falls back to English; for example "DE"
            // switches Outspoken to German.
            SystemLanguage systemLanguage = SystemLanguage.English;

            switch (I18n.CurrentLanguage)
            {
                case "IT":
                    systemLanguage = SystemLanguage.Italian;
                    break;
                case "FR":
                    systemLanguage = SystemLanguage.French;
                    break;
                case "DE":
                    systemLanguage = SystemLanguage.German;
                    break;
                case "ES":
                    systemLanguage = SystemLanguage.Spanish;
                    break;
                case "RU":
                    systemLanguage = SystemLanguage.Russian;
                    break;
                case "PT":
                    systemLanguage = SystemLanguage.Portuguese;
                    break;
                case "CH":
                    systemLanguage = SystemLanguage.Chinese;
                    break;
            }

            OutspokenManager.SwitchLanguage(systemLanguage);

            if (Application.platform == RuntimePlatform.Switch || EmulateSwitch)
            {
                dl.AutoSpeedUp = dataField.AutoSpeedUp;
                dl.CardsGained = dataField.CardsGained;
                dl.AudioPlayed = dataField.AudioPlayed;
                dl.EmulatorActionsShown = dataField.EmulatorActionsShown;
                dl.PressQuestionAsked = dataField.PressQuestionAsked;

                // Fixtures are restored before PlayedMatches because the match lookup below
                // indexes into them.
                dl.AllFixtures.Clear();

                foreach (DataManager.FixtureField tempFixtureField in dataField.AllFixtures)
                {

                    List<ClubInstance.ClubName[]> tempListClubName = new List<ClubInstance.ClubName[]>();

                    foreach (DataManager.ClubsString tempClubsString in tempFixtureField.Fixture)
                    {
                        tempListClubName.Add(tempClubsString.Clubs);
                    }

                    dl.AllFixtures.Add(tempListClubName);
                }

                MemorableMatchesManager.ClassifiedMatches = dataField.ClassifiedMatches;
                dl.AtChampionshipWeek = dataField.AtChampionshipWeek;

                //HACK 2d array list
                int numTeams = 10;
                int numOfMatchDays = (numTeams - 1) * 2;
                int numOfMatchPerDay = numTeams / 2;

                // Always a fresh 18 by 5 array, whatever was saved.
                dl.PlayedMatches = new Match[numOfMatchDays, numOfMatchPerDay];

                for (int i = 0; i < numOfMatchDays; i++)
                {
                    for (int j = 0; j < numOfMatchPerDay; j++)
                    {
                        // Each slot takes the saved match of day i whose HomeID equals the first
                        // club of fixture j on that day. For example, slot [3,2] takes the day-3
                        // match hosted by AllFixtures[3][2][0]. If none matches, Find returns
                        // null; a null or empty saved day leaves all five slots null.
                        if (dataField.PlayedMatches[i] != null && dataField.PlayedMatches[i].MatchForDay.Count > 0)
                            dl.PlayedMatches[i, j] = dataField.PlayedMatches[i].MatchForDay.Find(m => m.HomeID == dl.AllFixtures[i][j][0]);
                        else
                            dl.PlayedMatches[i, j] = null;
                    }
                }

                dl.LatestCompletedCalcMatch = dataField.LatestCompletedCalcMatch;
                ClubInstance.Calc = dataField.Calc;
                // The ScriptableObjects are filled in place, so references to them held elsewhere
                // see the restored data.
                DataManager.SavedDataSerializer.DeserializedIntoScriptableObject(dataField.LadyCat, FVManager.I().LadyCat);
                DataManager.SavedDataSerializer.DeserializedIntoScriptableObject(dataField.Rocco, FVManager.I().Rocco);

                // Each collection is cleared before refilling, so entries present before the
                // restore don't survive it.
                FVManager.I().Rocco.CardInventory.Clear();
                foreach (DataManager.CardSlot cardSlot in dataField.SavedCards)
                {
                    FVManager.I().Rocco.CardInventory.Add(cardSlot.Key, cardSlot.Value);
                }

                FVManager.I().Rocco.RelationshipWithOtherCoachesState.Clear();
                foreach (DataManager.CoachRel coachRel in dataField.RelWithOthersCoach)
                {
                    FVManager.I().Rocco.RelationshipWithOtherCoachesState.Add(coachRel.Club, coachRel.Num);
                }

                FVManager.I().Rocco.Inventory.Clear();
                foreach (CardsConfig.InventoryItem item in dataField.PlayerInventory)
                {
                    FVManager.I().Rocco.Inventory.Add(item);
                }

                DataManager.SavedDataSerializer.DeserializedIntoScriptableObject(dataField.BookOfChanges, FVManager.I().BookOfChanges);
                DataManager.SavedDataSerializer.DeserializedIntoScriptableObject(dataField.Monica, FVManager.I().Monica);
                DataManager.SavedDataSerializer.DeserializedIntoScriptableObject(dataField.Boris, FVManager.I().Boris);
                DataManager.SavedDataSerializer.DeserializedIntoScriptableObject(dataField.Silvio, FVManager.I().Silvio);
                DataManager.SavedDataSerializer.DeserializedIntoScriptableObject(dataField.Splatter, FVManager.I().Splatter);
                DataManager.SavedDataSerializer.DeserializedIntoScriptableObject(dataField.Nine, FVManager.I().Nine);
                DataManager.SavedDataSerializer.DeserializedIntoScriptableObject(dataField.Legio, FVManager.I().Legio);
                DataManager.SavedDataSerializer.DeserializedIntoScriptableObject(dataField.Press, FVManager.I().Press);
                DataManager.SavedDataSerializer.DeserializedIntoScriptableObject(dataField.OtherCoach, FVManager.I().OtherCoach);
                DataManager.SavedDataSerializer.DeserializedIntoScriptableObject(dataField.Ted, FVManager.I().Ted);
                DataManager.SavedDataSerializer.DeserializedIntoScriptableObject(dataField.Pasolini, FVManager.I().Pasolini);

                StoryStepConfig.StepName restoredStep = dataField.Step;
                Delogger.Log("STEP", "current step -> " + restoredStep);

                // The story step is set last on this path, after all other fields, and its state's
                // Run is started right away.
                dl.CurrentStoryStep = StoryStepConfig.StoryStep.Get(restoredStep);
                dl.CurrentStoryStep.StoryStepState.Run();

                return;
            }
            // On this path, AutoSpeedUp, ClassifiedMatches and Pasolini are guarded by KeyExists,
            // and the four Memory values by try/catch. A missing or failed value therefore keeps
            // what FVManager already had, or, for ClassifiedMatches, becomes an empty list.
            if (KeyExists("AutoSpeedUp"))
                dl.AutoSpeedUp = ES3.Load<bool>("AutoSpeedUp", eS3Settings);
            
            try
            {
                dl.CardsGained = ES3.Load<Memory>("CardsGained", eS3Settings);
            }
            catch (Exception e)
            {
            }
            
            try
            {

                dl.AudioPlayed = ES3.Load<Memory>("AudioPlayed", eS3Settings);
            }
            catch (Exception e)
            {
                
            }
            try
            {

                dl.EmulatorActionsShown = ES3.Load<Memory>("EmulatorActionsShown", eS3Settings);
            }
            catch (Exception e)
            {

            }
            try
            {

                dl.PressQuestionAsked = ES3.Load<Memory>("PressQuestionAsked", eS3Settings);
            }
            catch (Exception e)
            {

            }
            // The remaining loads are unguarded and expect every key that DoSaveState writes.
            dl.AllFixtures = ES3.Load<List<List<ClubInstance.ClubName[]>>>("AllFixtures", eS3Settings);

            //from last version things changes xCH
            if (KeyExists("ClassifiedMatches"))
                MemorableMatchesManager.ClassifiedMatches = ES3.Load<List<ClassifiedGame>>("ClassifiedMatches", eS3Settings);
            else
                MemorableMatchesManager.ClassifiedMatches = new List<ClassifiedGame>();

            dl.AtChampionshipWeek = ES3.Load<int>("AtChampionshipWeek", eS3Settings);
            dl.PlayedMatches = ES3.Load<Match[,]>("PlayedMatches", eS3Settings);
            Delogger.Log("SAVE", "Load played -- " + JsonUtility.ToJson(dl.PlayedMatches));

			dl.LatestCompletedCalcMatch = ES3.Load<Match>("LatestCompletedCalcMatch", eS3Settings);
			Delogger.Log("SAVE", "Load latest -- " + JsonUtility.ToJson(dl.LatestCompletedCalcMatch));

			// The step is activated here, before ClubInstance.Calc and the character objects below
			// are loaded.
			StoryStepConfig.StepName savedStep = ES3.Load<StoryStepConfig.StepName>("currentStoryStep.Step", eS3Settings);
            dl.CurrentStoryStep = StoryStepConfig.StoryStep.Get(savedStep);
            dl.CurrentStoryStep.StoryStepState.Run();
            ClubInstance.Calc = ES3.Load<ClubInstance>("ClubInstance.Calc", eS3Settings);

            // LoadInto overwrites the objects FVManager already holds instead of creating new
            // ones.
            ES3.LoadInto("LadyCat", FVManager.I().LadyCat, eS3Settings);
            ES3.LoadInto("Rocco", FVManager.I().Rocco, eS3Settings);
            ES3.LoadInto("BookOfChanges", FVManager.I().BookOfChanges, eS3Settings);
            ES3.LoadInto("Monica", FVManager.I().Monica, eS3Settings);
            ES3.LoadInto("Boris", FVManager.I().Boris, eS3Settings);
            ES3.LoadInto("Silvio", FVManager.I().Silvio, eS3Settings);
            ES3.LoadInto("Splatter", FVManager.I().Splatter, eS3Settings);
            ES3.LoadInto("Nine", FVManager.I().Nine, eS3Settings);
            ES3.LoadInto("Legio", FVManager.I().Legio, eS3Settings);
            ES3.LoadInto("Press", FVManager.I().Press, eS3Settings);
            ES3.LoadInto("OtherCoach", FVManager.I().OtherCoach, eS3Settings);
            ES3.LoadInto("Ted", FVManager.I().Ted, eS3Settings);
			if (KeyExists("Pasolini"))
			{
				ES3.LoadInto("Pasolini", FVManager.I().Pasolini, eS3Settings);
			}
		}

        /// <summary>
        /// On the ES3 path only AtChampionshipWeek is deleted, which is enough for ExistsSavedGame
        /// to report no save; the other keys stay in the store until the next save overwrites them.
        /// On the Switch path, dataField is reset and written again and the Outspoken data is
        /// deleted.
        /// </summary>
        public void DeleteSavedGame()
        {
            if (Application.platform == RuntimePlatform.Switch || EmulateSwitch)
            {
                DeleteActualDataJson();
                OutspokenSaveManager.DeleteAllSaveData();
                DeleteOutSpokenDataAsJson();
                return;
            }
            DeleteKey("AtChampionshipWeek");
            if (workOnFiles)
            {
                OutspokenSaveManager.DeleteAllSaveData();
            }

            SaveDataOnline();
        }

        /// <summary>
        /// Does nothing on the Switch path.
        /// </summary>
        public void DeleteKey(string key)
        {
            if (Application.platform == RuntimePlatform.Switch || EmulateSwitch)
                return;

            ES3.DeleteKey(key, eS3Settings);
            SaveDataOnline();
        }
        /// <summary>
        /// Each Save method writes one value immediately, outside SaveState: through
        /// SaveSingleDataAsJson on the Switch path and through ES3 otherwise.
        /// </summary>
        public void SaveBool(string key, bool value)
        {
            if (Application.platform == RuntimePlatform.Switch || EmulateSwitch)
            {
                SaveSingleDataAsJson(key, value);
                return;
            }

            ES3.Save(key, value, eS3Settings);
            SaveDataOnline();
        }
        public void SaveFloat(string key, float value)
        {
            if (Application.platform == RuntimePlatform.Switch || EmulateSwitch)
            {
                Delogger.Log("SWITCH - Save float", key+" - "+value);
                SaveSingleDataAsJson(key, value);
                return;
            }
            ES3.Save(key, value, eS3Settings);
            SaveDataOnline();
        }

        public void SaveString(string key, string value)
        {
            if (Application.platform == RuntimePlatform.Switch || EmulateSwitch)
            {
                SaveSingleDataAsJson(key, value);
                return;
            }

            ES3.Save(key, value, eS3Settings);
            SaveDataOnline();
        }

        void SaveDataOnline()
        {
        }

        /// <summary>
        /// String form of the Outspoken save, used to store it in PlayerPrefs when workOnFiles is
        /// false.
        /// </summary>
        private static string OutspokenDataString()
        {
            return OutspokenSaveManager.SaveToString();
        }
        private void SaveSingleDataAsJson(string key, object value)
        {
        }
        private void SaveActualDataAsJson()
        {
        }

        /// <summary>
        /// Resets dataField, then writes the reset data back through SaveActualDataAsJson.
        /// </summary>
        private void DeleteActualDataJson()
        {
            dataField.ResetData();
            SaveActualDataAsJson();
        }
        private void SaveOutSpokenDataAsJson()
        {
        }
        private void DeleteOutSpokenDataAsJson()
        {
        }

        private void LoadOutSpokenDataFromJson()
        {
        }
	}
}
