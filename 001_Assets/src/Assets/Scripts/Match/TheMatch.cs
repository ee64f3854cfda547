/*
 * Runs one match: Update steps through three setup phases in order (info, training, deck) and then
 * kicks off. After kick-off, each button press resolves one action against the opponent's AI and
 * queues events for display. PlayAction advances the clock, recomputes dominance, fires due coach
 * cards and calls Resolve, whose contest, foul, move and shot steps change possession and position
 * in the shared running state RS. When the queued events have been shown, OnEventsDisplayed picks
 * what comes next: a card's effect, the half-time or full-time message, a tutorial step, or the
 * buttons again. EndOfHalf is reached twice per half, first to queue the announcement and then to
 * show the score, and closing that message leads to SecondHalf or EndMatch.
 */
using System.Linq;
using DG.Debugging;
using OL;
using UnityEngine;

namespace FootballDrama
{
    /// <summary>
    ///     The MatchReport scene's match: info, training and deck, then both halves action by action (the player's
    ///     control or risk against OpponentAI), then the result recorded and the story going on.
    /// </summary>
    public class TheMatch : MonoBehaviour
    {
        public enum TypeOfDefence
        {
            MARK,
            TACKLE
        }

        public enum TypeOfManoeuvre
        {
            CONTROL,
            RISK
        }

        public enum TypeOfAttack
        {
            TEAM,
            HERO
        }

        public static TheMatch I;

        public TheMatchConfig Config;
        public EndogenousLikelyhoods Likelyhoods;
        public MatchEventsConfig EventsConfig;

        /// <summary>
        /// Created in Awake and not serialized; every rule below reads and writes the match state
        /// through it.
        /// </summary>
        [System.NonSerialized] public TheMatchRunningState RS;
        public Setuppable InfoMatch;
        public Setuppable Training;
        public Setuppable BuildDeck;
        /// <summary>
        /// While true, PlayAction ignores presses.
        /// </summary>
        public bool Paused;

        /// <summary>
        /// Once true, Update stops stepping the setup phases, so KickOff runs a single time.
        /// </summary>
        bool kickedOff;
        /// <summary>
        /// Set when the full-time score message is written; from then on PlayAction and
        /// OnEventsDisplayed return at once.
        /// </summary>
        bool over;
        /// <summary>
        /// Flips so that EndOfHalf queues the announcement on its first call and shows the score
        /// message on the next.
        /// </summary>
        bool halfAnnounced;
        /// <summary>
        /// Set by a card that succeeded in TriggerDueCoachMoves and shown by OnEventsDisplayed
        /// before anything else. When several succeed in one action, only the last is kept.
        /// </summary>
        CardType cardEffectToShow;
        /// <summary>
        /// Counts only the player's card outcomes; EndMatch writes both counts to the match.
        /// </summary>
        int cardsSucceeded;
        int cardsFailed;

        void Awake()
        {
            I = this;
            // Each scene load gets a fresh running state and fresh phases, and the event writer is
            // reset.
            RS = ScriptableObject.CreateInstance<TheMatchRunningState>();
            InfoMatch = Setuppable.NewInstance();
            Training = Setuppable.NewInstance();
            BuildDeck = Setuppable.NewInstance();
            MatchEventUIWriter.Reset();
        }

        void Start()
        {
            RS.SetupMatchBeforeCards();
            Begin(InfoMatch);
            MatchUIManager.I.ShowInfo();
        }

        static void Begin(Setuppable phase)
        {
            phase.SetupCompleted(false);
            phase.Run();
        }

        void Update()
        {
            // Polls each frame only until kick-off. Each branch waits for the previous phase to
            // end and the next to be ready, in the order info, training, deck.
            if (kickedOff) return;
            var single = FVManager.I().SingleMatch;
            if (InfoMatch.IsEnded() && Training.IsToBeSetupped())
            {
                Begin(Training);
                // A single match ends training at once, and in the deck step it shows its own
                // intro instead of the deck builder.
                if (single)
                    Training.End();
                else
                    TrainingManager.I.ShowInfoAndtrainingOptions();
            }
            else if (Training.IsEnded() && BuildDeck.IsToBeSetupped())
            {
                Begin(BuildDeck);
                if (single)
                    SingleMatchIntro.I.Show();
                else
                    MatchDeckBuilder.I.SetupCards();
            }
            else if (BuildDeck.IsEnded())
            {
                KickOff(single);
            }
        }

        void KickOff(bool single)
        {
            kickedOff = true;
            if (single)
            {
                // A single match has no deck building, so the first five cards of the full deck
                // are used.
                RS.SetupMatchAfterCards(RS.CalcesterFullDeck.Take(5).Select(c => c.Type).ToList());
                MatchUIManager.I.DeckPanel.gameObject.SetActive(false);
                MatchUIManager.I.MatchPanel.alpha = 1f;
                MatchUIManager.I.MatchPanel.gameObject.SetActive(true);
            }
            // Progress stays START_MATCH while the stadium is uncovered and becomes PLAYING only
            // in the callback, where the match starts.
            RS.Progress = TheMatchRunningState.ProgressConst.START_MATCH;
            PitchManager.I.UncoverStadium(RS, () =>
            {
                RS.Progress = TheMatchRunningState.ProgressConst.PLAYING;
                RS.MatchStarts();
            });
        }

        public void PauseMatch()
        {
            Paused = true;
        }

        public void UnpauseMatch()
        {
            Paused = false;
        }

        // PLAYER'S CHOICES ---------------------------------------------------

        /// <summary>Control button: control (in possession), mark (defending), team play (in front of goal).</summary>
        public void PlayControl()
        {
            PlayAction(false);
        }

        /// <summary>Risk button: risk, tackle, hero.</summary>
        public void PlayRisk()
        {
            if (RS.RiskIsBlocked()) return;
            PlayAction(true);
        }

        void PlayAction(bool calcRisk)
        {
            // Drops presses after full time, while paused, before kick-off or while the buttons
            // are disabled, so only one action is resolved per restore.
            if (over || Paused || !kickedOff || !MatchUIButtonsManager.I.Control.interactable) return;
            // Disabled at once so that a second press cannot resolve another action before this
            // one's events are shown.
            MatchUIButtonsManager.I.TurnPlayerButtonsOff(false);
            MatchActionDetailManager.I.Close();

            var state = RS.GetPossessionState();
            bool attackRisk, defenceTackle;
            string ai;
            // The player's button means attack risk when in possession and tackle when defending.
            // The AI picks the other side: a defence when the player attacks, a shot kind in
            // shooting states, or a manoeuvre otherwise.
            if (RS.CalcHasPossession)
            {
                attackRisk = calcRisk;
                var defence = OpponentAI.Defend(RS);
                defenceTackle = defence == TypeOfDefence.TACKLE;
                ai = defence.ToString();
            }
            else
            {
                defenceTackle = calcRisk;
                if (IsShooting(state))
                {
                    var attack = OpponentAI.Attack(RS);
                    attackRisk = attack == TypeOfAttack.HERO;
                    ai = attack.ToString();
                }
                else
                {
                    var manoeuvre = OpponentAI.Manoeuvre(RS);
                    attackRisk = manoeuvre == TypeOfManoeuvre.RISK;
                    ai = manoeuvre.ToString();
                }
            }
            MatchSceneTester.I.AI.text = "AI " + ai;
            Delogger.Log("MATCH", $"{RS.PlayMinute()}' {state} calc {(RS.CalcHasPossession ? "attacks" : "defends")} risk:{calcRisk} AI:{ai}");

            // Stamina effort is booked from both sides' choices before the clock moves.
            RS.UpdateBothTeamStatsOnManoeuvreEffort(attackRisk, defenceTackle);
            // An action lasts 2 to 5 minutes times the config factor; for example, 3.5 × 1.2 gives
            // 4.2 minutes.
            var minutes = Random.Range(2f, 5f) * Config.EventDurationFactorizer;
            RS.AddPlayMinutes(minutes, 0f);
            Config.RecomputeAllAtNewMinute(minutes, RS.Calc.ID, RS.Opposition.ID);
            // Recomputed before coach cards and Resolve, because Power reads the dominance values.
            RS.RecomputeDominance();
            TriggerDueCoachMoves();
            Resolve(state, attackRisk, defenceTackle);
            MatchEventUIWriter.UpdateUIAndDoCallbacks();
        }

        /// <summary>
        /// Initiative, penalty and free kick are the shooting states; a side attack is not one of
        /// them.
        /// </summary>
        public static bool IsShooting(TheMatchRunningState.PossState state)
        {
            return state == TheMatchRunningState.PossState.INITIATIVE || state == TheMatchRunningState.PossState.PENALTY
                                                                     || state == TheMatchRunningState.PossState.FREE_KICK;
        }

        // THE RULES ----------------------------------------------------------

        void Resolve(TheMatchRunningState.PossState state, bool attackRisk, bool defenceTackle)
        {
            // A pending set piece skips the contest: it is cleared and shot at once. A penalty
            // starts at 0.75 plus the striker bonus, and a free kick at 70% of the normal goal
            // chance.
            if (state == TheMatchRunningState.PossState.PENALTY || state == TheMatchRunningState.PossState.FREE_KICK)
            {
                RS.SetPending = TheMatchRunningState.SetPiecePending.NONE;
                var penalty = state == TheMatchRunningState.PossState.PENALTY;
                Shot(penalty ? EmulatorConfiguration.ActionGroup.PENALTY : EmulatorConfiguration.ActionGroup.FREE_KICK,
                    penalty ? 0.75f + Config.BonusOnPenaltyForStriker : Likelyhoods.ChanceOfGoal() * 0.7f);
                return;
            }
            // A tackle can end the action as a foul, and the team with the ball keeps it.
            if (defenceTackle && Foul()) return;
            // Ties go to the attacker, since only a strictly lower attack power loses the ball. A
            // won tackle is queued as exciting, and a ball lost to marking as so-so.
            if (AttackPower(state, attackRisk) < Power(false, defenceTackle))
            {
                RS.SwitchControl();
                Queue(defenceTackle ? MatchEventTypeId.TACKLE_WON : MatchEventTypeId.BALL_LOST,
                    defenceTackle ? MatchEvent.HowExcitingKind.EXCITING : MatchEvent.HowExcitingKind.SO_SO);
                return;
            }
            // Direction and starting zone are read only once the attacker is known to keep the
            // ball.
            var north = RS.IsControllerTheOneAttackingNorth();
            var from = RS.CurrentPitchState.CurrentPosition();
            switch (state)
            {
                case TheMatchRunningState.PossState.INITIATIVE:
                    // A hero shot adds 0.05; for example, a base of 0.20 becomes 0.25 before Shot
                    // adjusts it for skills.
                    Shot(attackRisk ? EmulatorConfiguration.ActionGroup.HERO_SHOT : EmulatorConfiguration.ActionGroup.TEAM_SHOT,
                        Likelyhoods.ChanceOfGoal() + (attackRisk ? 0.05f : 0f));
                    return;
                case TheMatchRunningState.PossState.SIDE_ATTACK:
                    // From the sides, the attacker shoots a cross with the configured chance, or
                    // else moves one zone forward.
                    if (Random.Range(0f, 1f) < Likelyhoods.ChanceOfInitiativeFromSides)
                        Shot(EmulatorConfiguration.ActionGroup.CROSS_SHOT, Likelyhoods.ChanceOfGoal());
                    else
                        Move(PitchState.GetNextZoneForward(from, north), MatchEventTypeId.ADVANCE);
                    return;
            }
            // All other states: a cautious choice keeps the ball and changes zone only with the
            // configured chance. A risky choice in the free-kick shot area may shoot at 60% of the
            // goal chance or jump to the attacking centre zone, and otherwise it advances one
            // zone.
            if (!attackRisk)
            {
                var moves = Random.Range(0f, 1f) < Likelyhoods.RangeThatControlChangesArea;
                Move(moves ? PitchState.GetRandomZone(from, true, north) : from, MatchEventTypeId.KEEP_CONTROL);
            }
            else if (RS.IsActionInFreeKickShotArea() && Random.Range(0f, 1f) < Likelyhoods.ChanceOfInitiativeFromAdvancedMidfield)
                Shot(EmulatorConfiguration.ActionGroup.HERO_SHOT, Likelyhoods.ChanceOfGoal() * 0.6f);
            else if (RS.IsActionInFreeKickShotArea() && Random.Range(0f, 1f) < Likelyhoods.ChanceToMoveFromMidFieldToCenterArea)
                Move(north ? PitchState.FieldZone.NORTH_CENTRE : PitchState.FieldZone.SOUTH_CENTRE, MatchEventTypeId.ADVANCE);
            else
                Move(PitchState.GetNextZoneForward(from, north), MatchEventTypeId.ADVANCE);
        }

        /// <summary>The team with the ball: its power, and the cautious choice's bonus.</summary>
        int AttackPower(TheMatchRunningState.PossState state, bool risk)
        {
            // A risky choice gets no bonus. Cautious play in a shooting state gets only the
            // cautious bonus. Otherwise the defence-zone and midfield bonuses stack with the
            // keeping bonus: for example, power 12 with a defence bonus of 2 and a keeping bonus
            // of 1, outside midfield, gives 15.
            var power = Power(true, risk);
            if (risk) return power;
            if (IsShooting(state)) return power + Config.CautiousControlBonus;
            if (RS.IsCurrentZoneDefenseOfController()) power += Config.DefenseControlBonus;
            if (PitchState.IsMidfieldZone(RS.CurrentPitchState.CurrentPosition())) power += Config.MidfieldControlBonus;
            return power + Config.KeepingControlBonus;
        }

        /// <summary>
        ///     Half the team's dominance and a die, then for an active choice (risk, tackle) an opening and its surprise
        ///     (attacking) or pressure (defending), else its focus.
        /// </summary>
        int Power(bool attacking, bool active)
        {
            // Selects the player's side when its possession matches the side asked for, so
            // Power(false, …) always scores the team without the ball.
            var calc = RS.CalcHasPossession == attacking;
            var dimensions = calc ? RS.CalcConfig : RS.OppConfig;
            // Integer halving drops the odd point, and the int Random.Range excludes its maximum.
            // For example, dominance 17 gives 8, plus a die roll of 0 to 5.
            var power = (calc ? RS.LastComputedDominanceCalc : RS.LastComputedDominanceOpp) / 2 + Random.Range(0, 6);
            // For a risk or tackle, the opening range includes its maximum through the +1. The
            // dimension level is scaled by 3 and truncated, so 0.5 adds (int)1.5 = 1.
            if (active)
                return power + Random.Range(Config.ActiveOpeningMin, Config.ActiveOpeningMax + 1)
                             + (int) (3 * (attacking ? dimensions.Surprise : dimensions.Pressure).CurrentLevelPerc);
            return power + (int) (3 * dimensions.Focus.CurrentLevelPerc);
        }

        /// <summary>A tackle may be a foul: the team with the ball keeps it, maybe with a card, a free kick or a penalty.</summary>
        bool Foul()
        {
            var minute = RS.PlayMinute();
            // No foul within the minimum gap since the last one; otherwise it is one chance in
            // TackleFoulMaxRange.
            if (minute - RS.LastFoulAtMinute < Likelyhoods.MinMinsBetweenFouls || Random.Range(0, Likelyhoods.TackleFoulMaxRange) != 0)
                return false;
            RS.LastFoulAtMinute = minute;
            RS.AddPlayMinutes(0f, 0.5f);
            // The fouler is always the team without the ball.
            var fouler = RS.CalcHasPossession ? RS.OppLocalMatchState : RS.CalcLocalMatchState;
            Queue(MatchEventTypeId.FOUL, MatchEvent.HowExcitingKind.SO_SO);
            // A yellow also needs its own minimum gap since the last yellow, whichever team
            // received it.
            if (minute - RS.LastYellowAtMinute >= Likelyhoods.MinMinsBetweenYellow && Random.Range(0, Likelyhoods.TackleFoulYellowMaxRange) == 0)
            {
                RS.LastYellowAtMinute = minute;
                fouler.YellowCarded++;
                Queue(MatchEventTypeId.YELLOW_CARD, MatchEvent.HowExcitingKind.EXCITING, false);
            }
            // A penalty needs an attack in the penalty area and a gap since the last penalty. It
            // is left pending for Resolve to shoot on the next action, and only a penalty foul can
            // bring a red card.
            if (RS.IsActionAnAttackInPenaltyArea() && minute - RS.LastPenaltyAtMinute >= Likelyhoods.MinMinsBetweenPenalty
                                                   && Random.Range(0f, 1f) < Likelyhoods.BasicChanceOfPenalty())
            {
                RS.LastPenaltyAtMinute = minute;
                RS.SetPending = TheMatchRunningState.SetPiecePending.PENALTY;
                Queue(MatchEventTypeId.PENALTY, MatchEvent.HowExcitingKind.EXCITING);
                if (Random.Range(0, Likelyhoods.PenaltyRedCardMaxRange) == 0)
                {
                    fouler.RedCarded++;
                    Queue(MatchEventTypeId.RED_CARD, MatchEvent.HowExcitingKind.EXCITING, false);
                }
            }
            else if (RS.IsActionInFreeKickShotArea() && Random.Range(0f, 1f) < Likelyhoods.BasicChanceOfFreeKickWithGoalChance())
            {
                RS.SetPending = TheMatchRunningState.SetPiecePending.FREE_KICK;
                Queue(MatchEventTypeId.FREE_KICK, MatchEvent.HowExcitingKind.EXCITING);
            }
            // True for every foul, with or without a card or set piece, so Resolve ends the action
            // with possession unchanged.
            return true;
        }

        void Move(PitchState.FieldZone to, MatchEventTypeId id)
        {
            // Midfield zones count as so-so and any other zone as exciting.
            RS.CurrentPitchState.SetCurrentPosition(to);
            Queue(id, PitchState.IsMidfieldZone(to) ? MatchEvent.HowExcitingKind.SO_SO : MatchEvent.HowExcitingKind.EXCITING);
        }

        /// <summary>
        ///     A shot, replayed by the emulator. A goal is decided here; a miss is told by the emulator (bounce, out,
        ///     goal kick), which also gives the ball to whom it goes.
        /// </summary>
        void Shot(EmulatorConfiguration.ActionGroup group, float baseChance)
        {
            RS.LastMinuteWithGoalAttempts = RS.PlayMinute();
            var attacker = RS.CalcHasPossession ? RS.CalcLocalMatchState : RS.OppLocalMatchState;
            var defender = RS.CalcHasPossession ? RS.OppLocalMatchState : RS.CalcLocalMatchState;
            // the attack's average scoring level (3 skills) against the defence's (5)
            var chance = Mathf.Clamp(baseChance + 0.15f * (attacker.ScoringPower() / 3f - defender.DefensivePower() / 5f), 0.05f, 0.95f);
            // For example, a base of 0.30 with scoring 9 and defence 10 gives 0.30 + 0.15 × (3 −
            // 2) = 0.45, kept within 0.05 to 0.95.
            var success = Random.Range(0f, 1f) < chance;
            // Only open-play successes can be cancelled as offside, which hands the ball over and
            // queues no shot.
            if (success && group != EmulatorConfiguration.ActionGroup.PENALTY && group != EmulatorConfiguration.ActionGroup.FREE_KICK
                && Random.Range(0f, 1f) < Likelyhoods.ChanceOfAttackFailingBecauseOffside())
            {
                RS.SwitchControl();
                Queue(MatchEventTypeId.OFFSIDE, MatchEvent.HowExcitingKind.SO_SO);
                return;
            }
            var shot = NewEvent(MatchEventTypeId.SHOT, MatchEvent.HowExcitingKind.EXCITING);
            shot.EmulatorAnimation = group;
            shot.EmulatorSuccess = success;
            // Drawn for every shot; after a goal, Goal itself hands the ball over.
            shot.EmulatorDefenceKeepsPossession = Random.Range(0f, 1f) >= Likelyhoods.ChanceOfAttackKeepingControlAfterFailedShot();
            shot.EmulatorAnnouncement = I18n.T("ANNOUNCEMENT_" + group);
            MatchEventBuilder.MakeEventHappenAndAddToDisplayQueue(shot, RS);
            // The shot is queued before the goal so that its replay comes first.
            if (success) Goal();
        }

        void Goal()
        {
            // Read before UpdateGoalStats and SwitchControl, since the scorer is the team in
            // possession.
            var calcScored = RS.CalcHasPossession;
            RS.UpdateGoalStats();
            RS.AddPlayMinutes(0f, 1f);
            var goal = NewEvent(MatchEventTypeId.GOAL, MatchEvent.HowExcitingKind.EXCITING);
            goal.BallOwnerStandState = MatchEvent.SupportersState.EXCITED;
            MatchEventBuilder.MakeEventHappenAndAddToDisplayQueue(goal, RS);
            if (AchievementManager.I != null)
                AchievementManager.I.UnlockAchievement(calcScored ? "MyFirstGoal" : "TheirFirstGoal");
            // The conceding team restarts with the ball in the centre.
            RS.SwitchControl();
            RS.CurrentPitchState.SetCurrentPosition(PitchState.FieldZone.MIDFIELD_MIDFIELD);
        }

        // COACH CARDS --------------------------------------------------------

        void TriggerDueCoachMoves()
        {
            // ToList copies the due moves, so removing them from the pending list inside the loop
            // is allowed.
            foreach (var move in RS.CoachPendingMoves.Where(m => m.IsDue(RS)).ToList())
            {
                RS.CoachPendingMoves.Remove(move);
                RS.CardsPlayedInThisSession.Add(move.Card);
                // The card's home flag is compared with the player's side to find its owner. The
                // opponent's cards resolve here too, but only the player's are reported and
                // counted.
                var calcMove = move.IsHome == RS.IsCalcHome;
                var state = calcMove ? RS.CalcLocalMatchState : RS.OppLocalMatchState;
                var success = Random.Range(0f, 1f) < CardSuccessChance(move.Card, state);
                if (calcMove)
                {
                    PlayCard.I.CardResult(move.Card, success);
                    if (success) cardsSucceeded++;
                    else cardsFailed++;
                }
                if (success)
                {
                    state.SuccessfullyApplyCard(move.Card);
                    // Kept as the team's last adopted formation, and dominance is recomputed at
                    // once so that this action's Resolve uses it.
                    if (calcMove) RS.LastAdoptedFormationCalc = move.Card;
                    else RS.LastAdoptedFormationOpp = move.Card;
                    RS.RecomputeDominance();
                    cardEffectToShow = move.Card;
                }
                // Both outcomes are queued as off-pitch card events; a success is exciting.
                var me = new MatchEvent(calcMove, RS.CurrentPitchState.CurrentPosition(), RS.CurrentMatch.HomeScore, RS.CurrentMatch.VisitorsScore,
                    false, MatchEventType.Get(success ? MatchEventTypeId.CARD_SUCCESS : MatchEventTypeId.CARD_FAILURE),
                    success ? MatchEvent.HowExcitingKind.EXCITING : MatchEvent.HowExcitingKind.SO_SO);
                MatchEventBuilder.MakeEventHappenAndAddToDisplayQueue(me, RS);
            }
        }

        /// <summary>Karmish cards rest on karma, chaotic ones on chaos, the others on team harmony.</summary>
        public static float CardSuccessChance(CardType card, TeamMatchState state)
        {
            // For example, karma 3 gives 0.35 + 0.3 = 0.65. A level of 6 or more hits the 0.9 cap,
            // and −3 or less hits the 0.1 floor.
            int level;
            switch (card.Category)
            {
                case CardType.CardCategory.KARMISH_BEHAVIOUR:
                    level = state.Karma;
                    break;
                case CardType.CardCategory.CHAOTIC_BEHAVIOUR:
                    level = state.Chaos;
                    break;
                default:
                    level = (int) state.TeamHarmony;
                    break;
            }
            return Mathf.Clamp(0.35f + 0.1f * level, 0.1f, 0.9f);
        }

        // AFTER EACH ACTION --------------------------------------------------

        /// <summary>The current action's events are all shown: card effect, half time, end, or the next choice.</summary>
        public void OnEventsDisplayed()
        {
            if (over) return;
            // A card effect is shown first and calls back here when done, so half time and the
            // buttons wait behind it.
            if (cardEffectToShow != null)
            {
                var card = cardEffectToShow;
                cardEffectToShow = null;
                if (FVManager.I().IsHDVersion)
                    FindObjectOfType<MatchReportInput>().SwitchToCardEffectInput();
                PlayCardEffect.I.FeedbackOnCard(card, OnEventsDisplayed);
                return;
            }
            // The half ends at the first display whose minute reaches the half's length plus
            // extra, truncated to an int.
            if (RS.PlayMinute() >= (int) RS.TotalHalfDurationPlusExtra)
            {
                EndOfHalf();
                return;
            }
            if (FVState.ShowTutorials == FVState.TutorialState.TO_BE_SHOWN && TutorialController.I.LargeCovering.gameObject.activeSelf)
                return; // the first match's tutorial shows the powers and gives the buttons back
            // The power balance is shown once per running state before the first restore.
            if (!RS.ShownPowerBalance)
            {
                RS.ShownPowerBalance = true;
                TutorialController.I.ShowPower();
                return;
            }
            MatchUIButtonsManager.I.DoRestore(RS);
        }

        void EndOfHalf()
        {
            var firstHalf = RS.IsFirstHalf();
            // First call: queue the announcement and display it. That display ends back in
            // OnEventsDisplayed, which comes here again because the minute is still past the end.
            if (!halfAnnounced)
            {
                halfAnnounced = true;
                Queue(firstHalf ? MatchEventTypeId.HALF_TIME : MatchEventTypeId.END_MATCH, MatchEvent.HowExcitingKind.EXCITING, false);
                MatchEventUIWriter.UpdateUIAndDoCallbacks();
                return;
            }
            halfAnnounced = false;
            // over is set before the message so that no action or display callback runs after full
            // time.
            over = !firstHalf;
            var m = RS.CurrentMatch;
            var score = m.Home().DisplayName + " " + m.HomeScore + " - " + m.VisitorsScore + " " + m.Visitors().DisplayName;
            // Closing the message runs SecondHalf after the first half and EndMatch after the
            // second.
            MatchMessageWriter.I.WriteMatchMessage(I18n.T(firstHalf ? "HALF_TIME" : "FULL_TIME"), score, firstHalf ? (System.Action) SecondHalf : EndMatch);
            if (FVManager.I().IsHDVersion)
                FindObjectOfType<MatchReportInput>().SwitchToHalfTime();
        }

        void SecondHalf()
        {
            RS.CurrentPeriod = TheMatchRunningState.Period.SECOND_HALF;
            // The second half gets a fresh 45-minute limit, and the team that did not start the
            // match takes the ball in the centre.
            RS.TotalHalfDurationPlusExtra = 45f;
            RS.CalcHasPossession = !RS.CalcStartedMatch;
            RS.CurrentPitchState.SetCurrentPosition(PitchState.FieldZone.MIDFIELD_MIDFIELD);
            RS.SetPending = TheMatchRunningState.SetPiecePending.NONE;
            // The foul, yellow and penalty gaps start again for the new half.
            RS.LastFoulAtMinute = 0;
            RS.LastYellowAtMinute = 0;
            RS.LastPenaltyAtMinute = 0;
            PitchManager.I.SwitchSides(RS);
            if (FVManager.I().IsHDVersion)
                FindObjectOfType<MatchReportInput>().SwitchToMatchInput();
            if (FVState.ShowTutorials == FVState.TutorialState.SHOWN_NOW)
                TutorialController.I.ShowLateFeedback();
            // This event's display leads back to OnEventsDisplayed and from there to the buttons.
            Queue(MatchEventTypeId.SECOND_HALF, MatchEvent.HowExcitingKind.EXCITING);
            MatchEventUIWriter.UpdateUIAndDoCallbacks();
        }

        /// <summary>Records the result (week's results, memorable matches) and goes on with the story, or back to the intro after a single match.</summary>
        void EndMatch()
        {
            var m = RS.CurrentMatch;
            m.NumberOfCalcCardsPlayedSuccess = cardsSucceeded;
            m.NumberOfCalcCardsPlayedFailure = cardsFailed;
            if (m.CalcResult() == Match.ResultType.VICTORY && AchievementManager.I != null)
                AchievementManager.I.UnlockAchievement("WonFirstMatch");
            VoidTapCollector.RestoreScale();
            var fv = FVManager.I();
            Delogger.Log("MATCH", "END " + m.Result());
            // A single match stores nothing further and returns to the intro.
            if (fv.SingleMatch)
            {
                SceneChanger.ChangeScene(PlotManager.Scene.Intro.ToString(), true, 0.75f);
                return;
            }
            // Stores the match, classifies it, fills in this week's other results, then moves the
            // story on.
            fv.LatestCompletedCalcMatch = m;
            MemorableMatchesManager.ClassifyMatch(RS);
            ChampionshipGenerator.FillUpThisWeekMatches();
            PlotManager.EndCurrentSetNextStoryStepAndChangeScene();
        }

        // EVENTS -------------------------------------------------------------

        MatchEvent NewEvent(MatchEventTypeId id, MatchEvent.HowExcitingKind kind, bool onPitch = true)
        {
            // Each event records who has the ball, the current zone and the score at queue time.
            // onPitch false is used for cards and the half and end announcements.
            return new MatchEvent(RS.CalcHasPossession, RS.CurrentPitchState.CurrentPosition(), RS.CurrentMatch.HomeScore,
                RS.CurrentMatch.VisitorsScore, onPitch, MatchEventType.Get(id), kind);
        }

        void Queue(MatchEventTypeId id, MatchEvent.HowExcitingKind kind, bool onPitch = true)
        {
            MatchEventBuilder.MakeEventHappenAndAddToDisplayQueue(NewEvent(id, kind, onPitch), RS);
        }
    }
}
