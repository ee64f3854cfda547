/*
 * Holds the match tuning data as a ScriptableObject: camera sizes and replay offsets with HD
 * twins, team colours, commentator sprites, event timings, action costs and bonuses. The camera
 * getters pick the HD or standard value from FVManager.I().IsHDVersion each time they are called.
 * RecomputeAllAtNewMinute passes the elapsed minutes on to both clubs' instances.
 * TeamDimensionConfig is a per-team gauge. Setup binds its UI and resets its match state, and
 * RecomputeAtNewMinute must come after Setup; each call turns a triangle wave over TeamTime into a
 * level, advances TeamTime and animates a fill image.
 */
using UnityEngine;
using DG.DeInspektor.Attributes;

using DG.Tweening;  
using TMPro;        
using UnityEngine.UI;

namespace FootballDrama
{
    public class TheMatchConfig : ScriptableObject
    {
        /// <summary>
        /// These fields are private and read only through the accessors below, which choose between
        /// each standard and HD pair.
        /// </summary>
        [DeHeader("Emulator Camera config", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
        [SerializeField] private float ReferenceSize;
        [SerializeField] private float ReferenceSizeReplay;
        [SerializeField] private float ReferenceSizeHD;
        [SerializeField] private float ReferenceSizeReplayHD;
        [SerializeField] private float EmulatorCameraX;
        [SerializeField] private float EmulatorCameraXHD;
        [SerializeField] private float ReplayShiftX;
        [SerializeField] private float ReplayShiftY;
        [SerializeField] private float ReplayShiftXHD;
        [SerializeField] private float ReplayShiftYHD;
        
        [DeHeader("Teams UI", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
        public Color CalcesterColor;
        public Color OppositionColor;
        
        [DeHeader("Teams Switch UI position", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
        [SerializeField] private float TeamColumnX;
        [SerializeField] private float TeamColumnOffsetX;

        [DeHeader("Commentator UI", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
        public Sprite MainCommentator;
        public Sprite ColourCommentator;

        [DeHeader("Event UI", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
        public float EmulatorCelebrationDuration;
        public float EmulatorDescriptionPostPause;
        public float EmulatorShakeMajorEventDuration;
        public float EmulatorShakeMajorEventStrength;
        public int EmulatorShakeMajorEventVibrato;

        [DeHeader("In match time multiplier", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
        public float EventDurationFactorizer;

        [DeHeader("Action costs / control", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
        [DeRange(-1f, 0f)]
        public float PressureControlCost;
        [DeRange(-1f, 0f)]
        public float FocusControlCost;
        [DeRange(-1f, 0f)]
        public float SurpriseControlCost;

        [DeHeader("Action costs / risk", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
        [DeRange(-1f, 0f)]
        public float PressureRiskCost;
        [DeRange(-1f, 0f)]
        public float FocusRiskCost;
        [DeRange(-1f, 0f)]
        public float SurpriseRiskCost;

        [DeHeader("Action costs / mark", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
        [DeRange(-1f, 0f)]
        public float PressureMarkCost;
        [DeRange(-1f, 0f)]
        public float FocusMarkCost;
        [DeRange(-1f, 0f)]
        public float SurpriseMarkCost;

        [DeHeader("Action costs / tackle", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
        [DeRange(-1f, 0f)]
        public float PressureTackleCost;
        [DeRange(-1f, 0f)]
        public float FocusTackleCost;
        [DeRange(-1f, 0f)]
        public float SurpriseTackleCost;

        [DeHeader("Bonuses", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
        [DeRange(0, 10)]
        public int ActiveOpeningMin;
        [DeRange(0, 10)]
        public int ActiveOpeningMax;
        [DeRange(0, 10)]
        public int DefenseControlBonus;
        [DeRange(0, 10)]
        public int MidfieldControlBonus;
        [DeRange(0, 10)]
        public int CautiousControlBonus;
        [DeRange(0, 10)]
        public int KeepingControlBonus;
        [DeRange(0f, 1f)]
        public float BonusOnPenaltyForStriker;

        /// <summary>
        /// Each club is looked up separately, so passing the same club twice recomputes that
        /// instance twice for one minute.
        /// </summary>
        public void RecomputeAllAtNewMinute(float minuteElapsed, ClubInstance.ClubName TeamA, ClubInstance.ClubName TeamB)
        {
            FVManager.I().InstancesConfig.Get(TeamA).RecomputeAllAtNewMinute(minuteElapsed);
            FVManager.I().InstancesConfig.Get(TeamB).RecomputeAllAtNewMinute(minuteElapsed);
        }

        public float EmulatorCameraReferenceSize()
        {
            // The flag is read on every call, so changing it takes effect on the next camera query
            // without reloading the asset.
            return (FVManager.I().IsHDVersion) ? ReferenceSizeHD : ReferenceSize;
        }
        
        public float EmulatorCameraReferenceSizeReplay()
        {
            return (FVManager.I().IsHDVersion) ? ReferenceSizeReplayHD : ReferenceSizeReplay;
        }

        public float ReplayCameraShiftX()
        {
            return (FVManager.I().IsHDVersion) ? ReplayShiftXHD : ReplayShiftX;
        }
        
        public float ReplayCameraShiftY()
        {
            return (FVManager.I().IsHDVersion) ? ReplayShiftYHD : ReplayShiftY;
        }

        public float EmulatorCameraDefaultX()
        {
            return (FVManager.I().IsHDVersion) ? EmulatorCameraXHD : EmulatorCameraX;
        }

        public float TeamSwitchColumnX() { return TeamColumnX; }
        public float TeamSwitchColumnOffsetX() { return TeamColumnOffsetX; }
    }

    #region outside FV
    
    [System.Serializable]
    public class TeamDimensionConfig
    {
        /// <summary>
        /// This is the length of one half-cycle of the gauge in TeamTime units; it divides TeamTime
        /// below, so it needs to stay positive.
        /// </summary>
        public int PeriodWidth = 5;
        public float TeamConsumptionRateWhenHigh = 1f;
        public float TeamConsumptionRateWhenLow = 1f;
        
        public float TeamShift;

        [Header("Match scoped")]
        public float TeamTime;
        public float BonusMalusForThisMatch;

        [Header("Recomputed")]
        public float CurrentLevelPerc;

        private string label;
        private Image level;
        private TextMeshProUGUI text;

        /// <summary>
        /// This clears the match-scoped values and keeps the UI references, and it must run before
        /// RecomputeAtNewMinute, which throws while either UI reference is null.
        /// </summary>
        public void Setup(string label, TextMeshProUGUI text, Image level)
        {
            BonusMalusForThisMatch = 0f;
            TeamTime = 0f;
            CurrentLevelPerc = 0f;

            this.label = label;
            this.text = text;
            this.level = level;
        }
        
        public void RecomputeAtNewMinute(float minutes)
        {
            // A malus shrinks toward zero by a fifth of itself each minute, for example -0.5, then
            // -0.4, then -0.32; it never quite reaches zero, and a positive bonus is left
            // unchanged.
            if (BonusMalusForThisMatch < 0f) 
            {
                BonusMalusForThisMatch += Mathf.Abs(BonusMalusForThisMatch) / 5f;
            }

            // The decay above has already been applied when this check throws.
            if (text == null || level == null) throw new System.Exception("No UI");

            var timePerc = 0f; 

            // This builds a triangle wave in which even periods ramp up and odd periods ramp down.
            // With PeriodWidth 5, TeamTime 3 is in period 0 and gives 0.6, and TeamTime 7 is in
            // period 1 and gives (5 - 2) / 5 = 0.6.
            if (OL.TT.IsEven((int)(TeamTime / PeriodWidth))) 
            {
                timePerc = (TeamTime % PeriodWidth) / PeriodWidth; 
            }
            else 
            {
                timePerc = (PeriodWidth - (TeamTime % PeriodWidth)) / PeriodWidth;
            }

            // The bonus or malus is added after shaping, and the result is clamped at 0 but has no
            // upper limit.
            CurrentLevelPerc = Mathf.Max(TheMatchFlowTester.SineMe(timePerc) + BonusMalusForThisMatch, 0f);

            // The current level decides how fast the team's time runs. With a rate of 1 and
            // minutes = 2, TeamTime grows by about 1.9 to 2.1 because of the ±0.05 random jitter.
            if (CurrentLevelPerc >= .5f)
            {
                TeamTime += (TeamConsumptionRateWhenHigh + UnityEngine.Random.Range(-.05f,.05f)) * minutes;
            }
            else
            {
                TeamTime += (TeamConsumptionRateWhenLow + UnityEngine.Random.Range(-.05f,.05f)) * minutes;
            }
                
            text.text = label;
            // The fill is kept at 0.01 or more so the bar never shows as fully empty, and it
            // tweens over 0.3 seconds.
            level.DOFillAmount(Mathf.Max(CurrentLevelPerc, .01f), .3f);
        }
    }
    #endregion
}
