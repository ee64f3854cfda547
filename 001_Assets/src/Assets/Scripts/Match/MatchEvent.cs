/*
 * Holds one thing that happened in a match. The constructors set the zone, scores and supporter
 * stand states, and the second also sets the type. The type supplies the flashes, whistles and
 * text templates. GetContent and GetColourContent build their text from those templates on first
 * use and cache it; Fill puts the two teams' commentary names into the placeholders. The Emulator
 * fields describe an animation the UI writer plays instead of the pitch update.
 */
using System;

namespace FootballDrama
{
    /// <summary>Something that happened in the match, shown by MatchEventUIWriter.</summary>
    public class MatchEvent
    {
        public enum HowExcitingKind
        {
            SO_SO,
            EXCITING
        }

        /// <summary>Animator "StandState": 1 applause, 2 excited.</summary>
        public enum SupportersState
        {
            QUIET,
            APPLAUSE,
            EXCITED
        }

        /// <summary>
        /// True when the event concerns the calc side. It decides which team name fills the first
        /// placeholder and is passed on to the pitch update.
        /// </summary>
        public bool ConcerningCalc;
        public PitchState.FieldZone Zone;
        public int HomeScore;
        public int VisitorsScore;
        public int HappenedAtMinute;
        public bool OnPitch;
        public MatchEventType Type;

        /// <summary>
        /// None means the UI writer plays no emulator animation for this event.
        /// </summary>
        public EmulatorConfiguration.ActionGroup EmulatorAnimation = EmulatorConfiguration.ActionGroup.None;
        public string EmulatorAnnouncement = "";
        public bool EmulatorHasTunnel;
        public bool EmulatorAnimationCloseByHand;
        public bool EmulatorSuccess;
        public bool EmulatorDefenceKeepsPossession;

        public bool WillRemainVisible;
        /// <summary>
        /// Set by MatchEventUIWriter once the event is written, and used to find the first event
        /// still to show.
        /// </summary>
        public bool HasBeenPrinted;
        /// <summary>
        /// Invoked after the event has been displayed, before the next event is shown.
        /// </summary>
        public Action CallbackOnDisplay;
        public SupportersState BallOwnerStandState;
        public SupportersState BallNotOwnerStandState;

        string content;
        string colourContent;

        public MatchEvent(bool concerningCalc, PitchState.FieldZone zone, int homeScore, int visitorsScore, bool onPitch, HowExcitingKind excitement)
        {
            ConcerningCalc = concerningCalc;
            Zone = zone;
            HomeScore = homeScore;
            VisitorsScore = visitorsScore;
            OnPitch = onPitch;
            // Only the team with the ball reacts, with applause when the event is EXCITING; the
            // other stand always starts quiet.
            BallOwnerStandState = excitement == HowExcitingKind.EXCITING ? SupportersState.APPLAUSE : SupportersState.QUIET;
            BallNotOwnerStandState = SupportersState.QUIET;
        }

        public MatchEvent(bool concerningCalc, PitchState.FieldZone zone, int homeScore, int visitorsScore, bool onPitch, MatchEventType type, HowExcitingKind excitement)
            : this(concerningCalc, zone, homeScore, visitorsScore, onPitch, excitement)
        {
            Type = type;
        }

        public bool DoPowerFlashes { get { return Type.PowerFlashes; } }

        public int WhistleTimes { get { return Type.WhistleTimes; } }

        public string GetContent()
        {
            // Built on first call and cached. Team names are read at that moment, so later changes
            // are not reflected. Fill returns "" rather than null, so empty text is cached too.
            return content ?? (content = Fill(Type.Text()));
        }

        public string GetColourContent()
        {
            return colourContent ?? (colourContent = Fill(Type.ColourText()));
        }

        public string GetRefereeWhistle()
        {
            return Type.Whistle;
        }

        /// <summary>Fills the %% placeholders: first the team concerned, then the other one.</summary>
        string Fill(string text)
        {
            // Null or empty templates give an empty string.
            if (string.IsNullOrEmpty(text)) return "";
            var RS = TheMatch.I.RS;
            // The first name is the team the event concerns and the second is the other team.
            var names = ConcerningCalc
                ? new[] {RS.Calc.CommentaryName, RS.Opposition.CommentaryName}
                : new[] {RS.Opposition.CommentaryName, RS.Calc.CommentaryName};
            var at = 0;
            int i;
            // Each "%%" is replaced in turn, alternating the two names. With ConcerningCalc true,
            // "%% beats %% and %% scores" gives calc, opposition, calc.
            while ((i = text.IndexOf("%%", StringComparison.Ordinal)) >= 0)
            {
                text = text.Substring(0, i) + names[at % 2] + text.Substring(i + 2);
                at++;
            }
            return text;
        }
    }
}
