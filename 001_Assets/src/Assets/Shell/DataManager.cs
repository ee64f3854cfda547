/*
 * Holds the types of one save object. SavedDataField keeps every saved value as a public field.
 * Callers read these fields by name through reflection, and ResetData returns them to the defaults
 * of a new instance. The small [Serializable] wrappers give nested lists and key-value pairs a
 * shape Unity's serializer can write. SavedDataSerializer turns a ScriptableObject into JSON and
 * back with JsonUtility.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using OL;
using UnityEngine;
using static OL.TT;

namespace FootballDrama
{
    /// <summary>
    /// The Switch save: one object holding what the desktop build saves as separate keys.
    /// </summary>
    public static class DataManager
    {
        [Serializable]
        public class SavedDataField
        {
            public string LANG;
            public float ReferenceMasterAudioVolume = 1;
            public bool AutoSpeedUp;
            public Memory CardsGained;
            public Memory AudioPlayed;
            public Memory EmulatorActionsShown;
            public Memory PressQuestionAsked;
            public List<FixtureField> AllFixtures = new List<FixtureField>();
            public List<ClassifiedGame> ClassifiedMatches = new List<ClassifiedGame>();
            public int AtChampionshipWeek;
            public List<MatchDay> PlayedMatches = new List<MatchDay>();
            public Match LatestCompletedCalcMatch;
            public StoryStepConfig.StepName Step;
            public string LadyCat, Rocco, BookOfChanges, Monica, Boris, Silvio, Splatter, Nine, Legio, Press, OtherCoach, Ted, Pasolini;
            public List<CardSlot> SavedCards = new List<CardSlot>();
            public List<CoachRel> RelWithOthersCoach = new List<CoachRel>();
            public List<CardsConfig.InventoryItem> PlayerInventory = new List<CardsConfig.InventoryItem>();
            public ClubInstance Calc;

            /// <summary>
            /// The key is the exact, case-sensitive field name, such as
            /// "ReferenceMasterAudioVolume"; a value that cannot convert makes Convert throw.
            /// </summary>
            public float ReturnParAsFloat(string key)
            {
                return Convert.ToSingle(Field(key));
            }

            public bool ReturnParAsBool(string key)
            {
                return Convert.ToBoolean(Field(key));
            }

            public string ReturnParAsString(string key)
            {
                return Convert.ToString(Field(key));
            }

            /// <summary>
            /// Looks up a public field by name on this type; an unknown key throws
            /// KeyNotFoundException instead of returning null.
            /// </summary>
            object Field(string key)
            {
                FieldInfo field = typeof(SavedDataField).GetField(key);
                if (field == null)
                    throw new KeyNotFoundException("No saved data field " + key);
                return field.GetValue(this);
            }

            /// <summary>
            /// Copies each public field's value from a freshly built instance, so lists become that
            /// instance's new empty lists and numbers return to their initializers, such as volume
            /// 1.
            /// </summary>
            public void ResetData()
            {
                SavedDataField empty = new SavedDataField();
                foreach (FieldInfo field in typeof(SavedDataField).GetFields())
                {
                    field.SetValue(this, field.GetValue(empty));
                }
            }
        }

        /// <summary>
        /// One week's fixtures; Unity's serializer skips a list of lists, so each level is wrapped
        /// in its own class.
        /// </summary>
        [Serializable]
        public class FixtureField
        {
            public List<ClubsString> Fixture = new List<ClubsString>();
        }

        [Serializable]
        public class ClubsString
        {
            public ClubInstance.ClubName[] Clubs;

            public ClubsString(ClubInstance.ClubName[] clubs)
            {
                Clubs = clubs;
            }
        }

        [Serializable]
        public class MatchDay
        {
            public List<Match> MatchForDay = new List<Match>();
        }

        /// <summary>
        /// A string key with an int value, a form JsonUtility writes where it would skip a
        /// dictionary.
        /// </summary>
        [Serializable]
        public class CardSlot
        {
            public string Key;
            public int Value;

            public CardSlot(string key, int value)
            {
                Key = key;
                Value = value;
            }
        }

        [Serializable]
        public class CoachRel
        {
            public ClubInstance.ClubName Club;
            public FinNum Num;

            public CoachRel(ClubInstance.ClubName club, FinNum num)
            {
                Club = club;
                Num = num;
            }
        }

        public static class SavedDataSerializer
        {
            public static string SerializedScriptableObject(ScriptableObject so)
            {
                return JsonUtility.ToJson(so);
            }

            /// <summary>
            /// A null or empty string leaves the object as it is; otherwise only the fields present
            /// in the JSON are overwritten.
            /// </summary>
            public static void DeserializedIntoScriptableObject(string json, ScriptableObject so)
            {
                if (!string.IsNullOrEmpty(json))
                    JsonUtility.FromJsonOverwrite(json, so);
            }
        }
    }
}
