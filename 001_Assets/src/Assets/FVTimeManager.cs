/*
 * Keeps the story's calendar state (championship week, day of week, minute of day) and turns it
 * into a dated, readable time description. Awake makes the first instance the persistent shared
 * one returned by I(). Setup fixes the base day that the date math counts from.
 */
using UnityEngine;
using OL;
using System;

namespace FootballDrama
{
    public class FVTimeManager : SimpleGameTimeManager
    {
        [Header("Time configuration")]
        public int YearChampionshipStarts;
        public int SundayBeforeChampionshipStarts;


        [Header("Player match play time (comp.)")]
        public float CurrentMatchElapsedTime;

        [Header("Player in week time (comp.)")]
        public float CurrentStoryWeekElapsedTime;

        [Header("In story time (comp.)")]
        public DayOfWeek CurrentDayOfWeek;

        public int WeekOfChampionship;

        public float DayStartedAt;
        public int MinuteOfDay;

        public enum StateOfDay
        {
            MORNING,
            AFTERNOON,
            EVENING,
            NIGHT
        }

        public StateOfDay DayState;

        /// <summary>
        /// Any later copy destroys its own GameObject, so I() keeps returning the first instance.
        /// </summary>
        private void Awake()
        {
            if (InjectedReferrableInstance == null)
            {
                InjectedReferrableInstance = this;
                Setup();
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }

        public static FVTimeManager I()
        {
            return (FVTimeManager)InjectedReferrableInstance;
        }

        public void Setup()
        {
            this.YearChampionshipStarts = 2023;
            // Stored as a day-of-year number, which ComputeGameWorldStoryDate turns back into a
            // date.
            this.SundayBeforeChampionshipStarts = new DateTime(YearChampionshipStarts, 8, 6).DayOfYear;
        }

        public DateTime ComputeGameWorldStoryDate() //Considera che la giornata di Champ 1 è domenica e che il previous team game begins is Sunday the 6th
        {
      
             // Adds whole weeks plus the day index to the base day. With Sunday as 0, week 2 on a
             // Wednesday lands 7 * 1 + 3 = 10 days after the base Sunday.
             var sundayBeforeChampStarts = new DateTime(this.YearChampionshipStarts, 1, 1).AddDays(this.SundayBeforeChampionshipStarts - 1);
            return sundayBeforeChampStarts.AddDays(7 * (WeekOfChampionship - 1) + (int)CurrentDayOfWeek);
        }

        //Description of time emphasizing calendar elements
        public string StoryTimeDescription()
        {
            UpdateStateOfDay();

            // The format uses the current culture's day and month names.
            var day = ComputeGameWorldStoryDate().ToString("dddd, d MMMM");

            // Truncates to the whole hour, e.g. minute 810 gives hour 13.
            var hour = (int)(MinuteOfDay / 60f);
            return day + ".\nHour " + hour.ToString() + " " + DayState;
        }

        //Helper function
        private void UpdateStateOfDay()
        {
            var minuteOfDay = MinuteOfDay;
            // Checked in order starting from morning, so a boundary minute such as 780 goes to the
            // earlier state if TT.Between includes its upper end. Anything outside 360 to 1380,
            // e.g. minute 120, is NIGHT.
            if (TT.Between(minuteOfDay, 6 * 60, 13 * 60))
            {
                DayState = StateOfDay.MORNING;
            }
            else if (TT.Between(minuteOfDay, 13 * 60, 18 * 60))
            {
                DayState = StateOfDay.AFTERNOON;

            }
            else if (TT.Between(minuteOfDay, 18 * 60,  23 * 60))
            {
                DayState = StateOfDay.EVENING;
            }
            else
            {
                DayState = StateOfDay.NIGHT;
            }
        }


        public override void OnUpdate()
        {
        }

    }
}
