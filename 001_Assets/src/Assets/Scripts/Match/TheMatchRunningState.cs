/*
 * Holds the live state of one match for Calchester_Assembled: the fixture, weather, both clubs and
 * their per-match states, card decks, the clock, possession, score and derived power values.
 * SetupMatchBeforeCards runs first. It finds this week's fixture, rolls the weather and builds the
 * full decks. SetupMatchAfterCards then builds the chosen game deck and resets the clock.
 * MatchStarts uses the per-match states and the fixture from the first step to decide kickoff and
 * queue the opening events. During play, AddPlayMinutes advances the clock,
 * UpdateBothTeamStatsOnManoeuvreEffort and UpdateGoalStats change team stats, and
 * RecomputeDominance derives power values from those stats and the win state. The zone queries
 * combine CalcHasPossession, IsCalcHome and CurrentPeriod to tell which end the team in possession
 * attacks.
 */
using System;
using System.Collections.Generic;
using DG.Debugging;
using DG.DeAudio;
using DG.DeExtensions;
using DG.Tweening;
using JetBrains.Annotations;
using OL;
using static OL.TT;
using UnityEngine;

namespace FootballDrama
{
	public class TheMatchRunningState : ScriptableObject
	{
		/// <summary>
		/// Declaration order matters: weeks 2 to 4 draw an index from 0 to 4, so only SUNNY through
		/// STORM can occur there, while FOGGY and SNOWING need week 5 or later.
		/// </summary>
		public enum Weather
		{
			SUNNY,
			CLOUDY,
			CHILLY,
			RAINY,
			STORM,
			FOGGY,
			SNOWING
		}

		/// <summary>
		/// Created in SetupMatchBeforeCards from this week's fixture pair; its scores are raised by
		/// UpdateGoalStats.
		/// </summary>
		public Match CurrentMatch;
		public Weather MatchWeather;

		/// <summary>
		/// Replaced with a new Memory on every SetupMatchBeforeCards call, like the other two
		/// Memory fields.
		/// </summary>
		public Memory Events;
		public Memory DefenceGrabOnInitiatives;
		public float BoredomLevel;

		/// <summary>
		///     Boredom is based on the events that happen on field. Certain events must be excepted from boredom calculation.
		///     All events added to this list are not checked against boredom.
		/// </summary>
		public Memory NoBoredomEvents;

		/// <summary>
		/// Built in SetupMatchBeforeCards from inventory entries with a count above zero; each such
		/// card type is added once, whatever its count.
		/// </summary>
		public List<CardType> CalcesterFullDeck;
		/// <summary>
		/// Filled from the opposition's CardsForAway when Calc is home and from CardsForHome
		/// otherwise.
		/// </summary>
		public List<CardType> OpponentFullDeck;
		/// <summary>
		/// Built in SetupMatchAfterCards from the selected card names; a name selected twice is
		/// added twice.
		/// </summary>
		public List<CardType> CalcesterGameDeck;
		public List<CardType> OpponentGameDeck;
		public List<CardType> CardsPlayedInThisSession;

		/// <summary>
		///     First half player minutes, in the second half the playMinute goes back to 0.
		///     This is the minimum time that must be played before the half ends.
		///     An action's duration adds on top of it.
		/// </summary>
		public float TotalHalfDurationPlusExtra;

		public enum Period
		{
			FIRST_HALF,
			SECOND_HALF
		}

		/// <summary>
		/// Switching to SECOND_HALF makes PlayMinute read the second-half counter and swaps which
		/// end each team attacks in the north/south queries.
		/// </summary>
		public Period CurrentPeriod;

		public enum ProgressConst
		{
			PLAYERS_FEEDBACK,
			START_MATCH,
			PLAYING
		}

		/// <summary>
		///     This is the time in which the match already was played in total, so on the second half, the first half's 45 minutes
		///     plus extra are set here.
		/// </summary>
		public int TotalTime;

		public ProgressConst Progress;
		public ClubInstance Calc;
		public ClubInstanceConfig CalcConfig;
		/// <summary>
		/// Set from Clone() of the club's persistent match state; per-match counters such as
		/// TurnsInControl and Initiatives are incremented on this field.
		/// </summary>
		public TeamMatchState CalcLocalMatchState;
		public ClubInstance Opposition;
		public ClubInstanceConfig OppConfig;
		public TeamMatchState OppLocalMatchState;

		/// <summary>
		/// Compared with CalcHasPossession throughout: when the two are equal, the home team is the
		/// one in possession.
		/// </summary>
		public bool IsCalcHome;

		/// <summary>True if Calc team HS is the one we're going to control.</summary>
		public bool CalcHasPossession;

		/// <summary>
		/// Kickoff possession as decided in MatchStarts; not changed by SwitchControl.
		/// </summary>
		public bool CalcStartedMatch;

		/// <summary>
		/// Counts goals by either side.
		/// </summary>
		public int TotalGoalsDone;

		/// <summary>
		/// The numeric values are added to Calc's dominance and subtracted from the opponent's in
		/// RecomputeDominance; a lead of two or more (for example 3-1) gives CALC_WINNING, which is
		/// worth +2 to Calc and -2 to the opponent.
		/// </summary>
		public enum WinState
		{
			DRAW,
			CALC_ADVANTAGE = 1,
			CALC_WINNING = 2,
			CALC_DISADVANTAGE = -1,
			CALC_LOSING = -2
		}

		public int LastMinuteWithGoalAttempts;
		public PitchState CurrentPitchState;
		public WinState CurrentWinState;
		public MatchEventType SomeEventType;
		public FinNum JustRegainedControlBonusIfInDefense;
		public List<TriggerableCoachMove> CoachPendingMoves;
		public Queue<MatchLog> Logs;

		/// <summary>
		///     Use this to make a decision about need for resetFormation. It can be null, if not reacting to
		///     CHANGE_FORMATION events yet. Start it off with a random formation.
		/// </summary>
		[CanBeNull]
		public CardType LastAdoptedFormationCalc;

		/// <summary>
		/// Reset to null together with the Calc formation at each SetupMatchBeforeCards.
		/// </summary>
		[CanBeNull]
		public CardType LastAdoptedFormationOpp;

		public void SetupMatchBeforeCards()
		{
			SettingsManager.I.TurnOffSettingsButton();
			if (FVState.ShowTutorials == FVState.TutorialState.SHOWN_NOW)
				FVState.ShowTutorials = FVState.TutorialState.SHOWN_BEFORE;

			// POWER BALANCE
			ShownPowerBalance = false;

			// AtChampionshipWeek counts from 1 while AllFixtures is indexed from 0, so week 1
			// reads AllFixtures[0].
			var weekWeAreToPlay = FVManager.I().AtChampionshipWeek - 1;
			Delogger.Log("Index", $"{weekWeAreToPlay} - {FVManager.I().AllFixtures.Count}");
			var fixturesPerWeek = FVManager.I().AllFixtures[weekWeAreToPlay];
			ClubInstance.ClubName[] matchConfiguration = null;
			// The week's fixtures must include a pair with Calchester_Assembled; if more than one
			// pair matches, the last one found is used.
			foreach (var matchPair in fixturesPerWeek)
				if (matchPair[0] == ClubInstance.ClubName.Calchester_Assembled || matchPair[1] == ClubInstance.ClubName.Calchester_Assembled)
					matchConfiguration = matchPair;
			// Element 0 of the pair is the home club and element 1 the visitors.
			CurrentMatch = new Match {HomeID = matchConfiguration[0], VisitorsID = matchConfiguration[1]};
			LastAdoptedFormationCalc = null;
			LastAdoptedFormationOpp = null;

			// First avoid night weather in first match. More chance to have it in later weeks
			isNight = false;
			if (FVManager.I().AtChampionshipWeek < 2)
				MatchWeather = Weather.SUNNY;
			else if (FVManager.I().AtChampionshipWeek > 4)
			{
				// Random.Range with int bounds excludes the upper bound, so every enum value from
				// 0 to the count minus one can be drawn.
				MatchWeather = (Weather) UnityEngine.Random.Range(0, typeof(Weather).GetEnumValues().Length);
				if (MatchWeather != Weather.SUNNY)
				{
					// 1 / 3 chance to have night
					isNight = UnityEngine.Random.Range(0, 3) == 0;
				}
			}
			else
				MatchWeather = (Weather) UnityEngine.Random.Range(0, 5);

			// Per-match collections are rebuilt here so nothing carries over from a previous
			// match.
			CoachPendingMoves = new List<TriggerableCoachMove>();
			Logs = new Queue<MatchLog>();
			Events = new Memory(0.1f);
			NoBoredomEvents = new Memory(0.001f);
			DefenceGrabOnInitiatives = new Memory(0.01f);
			CalcConfig = FVManager.I().InstancesConfig.Get(ClubInstance.ClubName.Calchester_Assembled);
			// The branch only decides which side of the fixture is Calc; both branches clone
			// Calc's state from ClubInstance.Calc and the opponent's from ClubInstances by fixture
			// ID.
			if (CurrentMatch.Home().ID == ClubInstance.ClubName.Calchester_Assembled)
			{
				Calc = CurrentMatch.Home();
				Opposition = CurrentMatch.Visitors();
				OppConfig = FVManager.I().InstancesConfig.Get(Opposition.ID);

				CalcLocalMatchState = ClubInstance.Calc.MatchStatePersistent.Clone();
				OppLocalMatchState = ClubInstance.ClubInstances[CurrentMatch.VisitorsID].MatchStatePersistent.Clone();

				IsCalcHome = true;
			}
			else
			{
				Calc = CurrentMatch.Visitors();
				Opposition = CurrentMatch.Home();
				OppConfig = FVManager.I().InstancesConfig.Get(Opposition.ID);

				CalcLocalMatchState = ClubInstance.Calc.MatchStatePersistent.Clone();
				OppLocalMatchState = ClubInstance.ClubInstances[CurrentMatch.HomeID].MatchStatePersistent.Clone();

				IsCalcHome = false;
			}

			CalcesterFullDeck = new List<CardType>();
			OpponentFullDeck = new List<CardType>();
			foreach (var card in FVManager.I().Rocco.CardInventory)
				if (card.Value > 0)
					CalcesterFullDeck.Add(CardType.CardTypes[card.Key]);

			if (IsCalcHome)
				OpponentFullDeck.AddRange(Opposition.CardsForAway);
			else
				OpponentFullDeck.AddRange(Opposition.CardsForHome);

			// The UI and pitch are set up last because they read the state assigned above;
			// PitchManager receives this object.
			MatchUIManager.I.Setup(ClubInstance.ClubName.Calchester_Assembled, Opposition.ID);
			PitchManager.I.Setup(this);
		}

		public bool IsNight()
		{
			// A forced night applies only outside Production builds with ForceNightMode on;
			// otherwise the isNight roll from setup decides.
			return (!FVManager.I().Production && FVManager.I().ForceNightMode) || isNight;
		}

		/// <summary>
		/// Builds one rich-text block of stadium, home and away clubs; the three HD methods below
		/// return the same parts separately, without the comma after the home manager.
		/// </summary>
		public string DescribeMatch()
		{
			var home = CurrentMatch.Home();
			var away = CurrentMatch.Visitors();
			return $"{I18n.T("FROM")} {home.Stadium}" +
			       "\n\n<b><size=65>" + home.DisplayName + "</size></b>" +
			       "\n\"" + home.Nickname + "\" " + I18n.T("(HOME)") + "\n" + I18n.T("MANAGER") + " <b>" + home.Trainer + "</b>," +
			       "<line-height=140%>\n" + I18n.T("VS.") + "\n" +
			       "</line-height><b><size=65>" + away.DisplayName + "</size></b>" +
			       "\n\"" + away.Nickname + "\"" +
			       "\n" + I18n.T("MANAGER") + " <b>" + away.Trainer + "</b>";
		}

		public string DescribeMatchHDStadium()
		{
			var home = CurrentMatch.Home();
			return $"{I18n.T("FROM")} {home.Stadium}";
		}

		public string DescribeMatchHDHome()
		{
			var home = CurrentMatch.Home();
			return "<b><size=65>" + home.DisplayName + "</size></b>" +
			       "\n\"" + home.Nickname + "\" " + I18n.T("(HOME)") + "\n" + I18n.T("MANAGER") + " <b>" + home.Trainer + "</b>";
		}

		public string DescribeMatchHDVisitors()
		{
			var away = CurrentMatch.Visitors();
			return "<b><size=65>" + away.DisplayName + "</size></b>" +
			       "\n\"" + away.Nickname + "\"" +
			       "\n" + I18n.T("MANAGER") + " <b>" + away.Trainer + "</b>";
		}

		/// <summary>
		/// Requires SetupMatchBeforeCards to have run, since it reads CurrentMatch and both
		/// per-match states.
		/// </summary>
		public void MatchStarts()
		{
			var uiSettings = FVManager.I().UISettings;
			var emulator = EmulatorManagerForWorld.I;

			// The BoolRND result gives kickoff possession and is kept in WhoStarts,
			// CalcHasPossession and CalcStartedMatch.
			WhoStarts = BoolRND();
			CalcHasPossession = WhoStarts;

			CalcStartedMatch = CalcHasPossession;
			LastPenaltyAtMinute = 0;
			LastYellowAtMinute = 0;

			// These first values have no home bonus, win-state term or AI bonus;
			// RecomputeDominance adds those later.
			LastComputedDominanceCalc = CalcLocalMatchState.DominanceScore();
			LastComputedTotalPowerCalc = CalcLocalMatchState.DominanceScore() + CalcLocalMatchState.DefensivePower()
			                             + CalcLocalMatchState.ScoringPower();

			LastComputedDominanceOpp = OppLocalMatchState.DominanceScore();
			LastComputedTotalPowerOpp = OppLocalMatchState.DominanceScore() + OppLocalMatchState.DefensivePower()
			                            + OppLocalMatchState.ScoringPower();

			// Play starts in the central midfield zone with the kicking-off side from WhoStarts.
			CurrentPitchState = new PitchState(WhoStarts, PitchState.FieldZone.MIDFIELD_MIDFIELD);
			MatchUIManager.I.SetupManagersCards(this);

			ATeamsAction = new ATeamsAction();

			MatchUIManager.I.UpdateTeamDescriptions(this);

			MatchUIManager.I.InfoPitchText.text = "...";

			// The commentators event is skipped only when MatchJumpToMatch is set in a
			// non-Production build.
			if (!FVManager.I().MatchJumpToMatch || FVManager.I().Production)
				MatchEventBuilder.MakeEventHappenAndAddToDisplayQueue(new MatchEvent(
					CalcHasPossession,
					CurrentPitchState.CurrentPosition(),
					CurrentMatch.HomeScore,
					CurrentMatch.VisitorsScore,
					true,
					MatchEventType.Get("COMMENTATORS"),
					MatchEvent.HowExcitingKind.EXCITING), this);

			// When the enter-field event is skipped (AutoSpeedUp after week 1), the input switch
			// is deferred to the delayed call below instead of the event's display callback.
			var hasToSwitchInput = false;
			if (!FVManager.I().AutoSpeedUp || FVManager.I().AtChampionshipWeek <= 1)
			{
				var enterFieldEvent = new MatchEvent(
					CalcHasPossession,
					CurrentPitchState.CurrentPosition(),
					CurrentMatch.HomeScore, CurrentMatch.VisitorsScore,
					true,
					MatchEventType.Get("ENTER_FIELD"),
					MatchEvent.HowExcitingKind.EXCITING);

				// ACTION
				emulator.AnnouncementText.text = "";
				emulator.AnnouncementText.color = uiSettings.Napoli;
				// The attackers' entrance animation plays when the home team has possession, the
				// defenders' otherwise.
				if (CalcHasPossession == IsCalcHome)
					enterFieldEvent.EmulatorAnimation = EmulatorConfiguration.ActionGroup.ENTER_FIELD_ATTACKERS;
				else
					enterFieldEvent.EmulatorAnimation = EmulatorConfiguration.ActionGroup.ENTER_FIELD_DEFENDERS;
				enterFieldEvent.EmulatorAnnouncement = I18n.T("ANNOUNCEMENT_MATCH_PROMO_%%_%%", CurrentMatch.Home().Code, CurrentMatch.Visitors().Code);
				enterFieldEvent.EmulatorHasTunnel = true;
				enterFieldEvent.EmulatorAnimationCloseByHand = true;

				// In the tutorial branch the settings button and team info stay as they were; the
				// tutorial callback takes over.
				if (FVState.ShowTutorials == FVState.TutorialState.TO_BE_SHOWN /* first match with card suggestion */ && !FVManager.I().MatchJumpToMatch)
					enterFieldEvent.CallbackOnDisplay = () => TutorialController.I.NextOrClose();
				else
				{
					if (FVManager.I().IsHDVersion) // this is needed because mobile doesn't have a manager in match view for now
					{
						enterFieldEvent.CallbackOnDisplay = () => SwitchToMatchInput();
					}
					SettingsManager.I.TurnOnSettingsButton();
					TeamInfoManager.I.Disabled = false;
				}

				MatchEventBuilder.MakeEventHappenAndAddToDisplayQueue(enterFieldEvent, this);
			}
			else
			{
				SettingsManager.I.TurnOnSettingsButton();
				TeamInfoManager.I.Disabled = false;
				hasToSwitchInput = true;
			}

			PitchManager.I.ActivateStadium(this);
			// After 0.7 seconds the ball animation, queued UI callbacks, crowd crossfade and any
			// deferred input switch run together.
			DOVirtual.DelayedCall(0.7f, () =>
				{
					BallAnimationManager.I.SetAnimationTo(BallAnimationManager.AnimationState.CHOOSE_MANOUVRE);
					MatchEventUIWriter.UpdateUIAndDoCallbacks();
					DeAudioClipData aud = FVManager.I().Audios.GetAudioByName("CROWD");
					aud.volume = 0.5f;
					DeAudioManager.Crossfade(aud, 4, true);
					if (hasToSwitchInput)
						SwitchToMatchInput();
				}
			);
		}

		private void SwitchToMatchInput()
		{
			// Does nothing on non-HD versions or when the scene has no MatchReportInput.
			if (FVManager.I().IsHDVersion)
			{
				Delogger.Log("INPUT", "true before match");
				var matchReportInput = FindObjectOfType<MatchReportInput>();
				if (matchReportInput != null)
				{
					matchReportInput.SwitchToMatchInput();
				}
			}
		}

		/// <summary>
		/// Example: Calc DominanceScore 10, home, CALC_ADVANTAGE gives 10+2+1=13; opponent
		/// DominanceScore 9, away, gives 9-1 plus bonusForAI. In week 5 that bonus is drawn from 0
		/// to 4; with 3 it gives 11. Then the summed minutes add to both opponent values, so 63.5
		/// minutes adds 6.
		/// </summary>
		public void RecomputeDominance()
		{
			LastComputedDominanceCalc = CalcLocalMatchState.DominanceScore() + (IsCalcHome ? 2 : 0) + (int) CurrentWinState;
			LastComputedTotalPowerCalc = LastComputedDominanceCalc + CalcLocalMatchState.DefensivePower()
			                             + CalcLocalMatchState.ScoringPower();

			// rubber band AI
			int bonusForAI = UnityEngine.Random.Range(0, FVManager.I().AtChampionshipWeek);
			// Appends to the tester's text on every call, so the text grows with each recompute.
			MatchSceneTester.I.AI.text += " bonusForAI " + bonusForAI;
			LastComputedDominanceOpp = OppLocalMatchState.DominanceScore() + (!IsCalcHome ? 2 : 0) - (int) CurrentWinState + bonusForAI;
			// bonusForAI enters the opponent's total power twice: once through
			// LastComputedDominanceOpp and once directly.
			LastComputedTotalPowerOpp = LastComputedDominanceOpp + OppLocalMatchState.DefensivePower() + OppLocalMatchState.ScoringPower()
			                            + bonusForAI;
			
			// Give the AI a bonus that grows as the match goes on
			LastComputedDominanceOpp += (int)(PlayMinuteSummed() /10f);
			LastComputedTotalPowerOpp += (int)(PlayMinuteSummed() / 10f);
		}

		/// <summary>
		/// Must run before play: it resets both half counters and sets the first-half minimum to 45
		/// minutes.
		/// </summary>
		public void SetupMatchAfterCards(List<string> playerSelectedMatchCards)
		{
			Progress = ProgressConst.PLAYERS_FEEDBACK;
			CalcesterGameDeck = new List<CardType>();
			CardsPlayedInThisSession = new List<CardType>();
			foreach (var cn in playerSelectedMatchCards)
				CalcesterGameDeck.Add(CardType.CardTypes[cn]);
			TotalTime = 90;
			playMinuteFirstHalf = 0;
			playMinuteSecondHalf = 0;
			CurrentPeriod = Period.FIRST_HALF;
			TotalHalfDurationPlusExtra = 45f;

			PlayCard.I.SetupCards(CalcesterGameDeck);
		}

		public int PlayMinute()
		{
			// The cast truncates, so 44.9 minutes reads as 44.
			return (int) (IsFirstHalf() ? playMinuteFirstHalf : playMinuteSecondHalf);
		}

		public float PlayMinuteSummed()
		{
			return playMinuteFirstHalf + playMinuteSecondHalf;
		}

		/// <summary>
		/// After minute 45 both increments are divided by 5 in the first half and by 3 in the
		/// second; for example, at minute 46 a delta of 2 and extra of 1 add 0.4 and 0.2.
		/// </summary>
		public void AddPlayMinutes(float delta, float extraTime)
		{
			if (IsFirstHalf())
			{
				// slower top 5 min
				if (playMinuteFirstHalf > 45f)
				{
					// this will make that it stays until the first half is done
					delta /= 5f;
					extraTime /= 5f;
				}

				playMinuteFirstHalf += delta;
				TotalHalfDurationPlusExtra += extraTime;
			}
			else
			{
				// slower top 3 min
				if (playMinuteSecondHalf > 45f)
				{
					// this will make that it stays until the second half is done
					delta /= 3f;
					extraTime /= 3f;
				}

				playMinuteSecondHalf += delta;
				TotalHalfDurationPlusExtra += extraTime;

				// Once the second half passes minute 2, the tutorial state moves on; on Switch the
				// feedback is not shown but the state still advances.
				if (playMinuteSecondHalf > 2 && FVState.ShowTutorials == FVState.TutorialState.SHOWN_ALSO_CARD_PLAY)
				{
					if (Application.platform != RuntimePlatform.Switch)
						TutorialController.I.ShowVuvuzelasFeedback();
					FVState.ShowTutorials = FVState.TutorialState.SHOWN_ALSO_VUVUZELAS_TIP;
				}
			}
		}

		/// <summary>
		/// The team in possession gains a turn and pays the risk costs if strained or the control
		/// costs if not; the other team pays tackle costs if defence is active or mark costs
		/// otherwise.
		/// </summary>
		public void UpdateBothTeamStatsOnManoeuvreEffort(bool attackIsStrained, bool defenseIsActive)
		{
			var cfg = TheMatch.I.Config;
			if (CalcHasPossession)
			{
				CalcLocalMatchState.TurnsInControl += 1;

				if (attackIsStrained)
				{
					CalcConfig.Pressure.BonusMalusForThisMatch += UnityEngine.Random.Range(0, cfg.PressureRiskCost);
					CalcConfig.Focus.BonusMalusForThisMatch += UnityEngine.Random.Range(0, cfg.FocusRiskCost);
					CalcConfig.Surprise.BonusMalusForThisMatch += UnityEngine.Random.Range(0, cfg.SurpriseRiskCost);
				}
				else
				{
					CalcConfig.Pressure.BonusMalusForThisMatch += UnityEngine.Random.Range(0, cfg.PressureControlCost);
					CalcConfig.Focus.BonusMalusForThisMatch += UnityEngine.Random.Range(0, cfg.FocusControlCost);
					CalcConfig.Surprise.BonusMalusForThisMatch += UnityEngine.Random.Range(0, cfg.SurpriseControlCost);
				}

				if (defenseIsActive)
				{
					OppConfig.Pressure.BonusMalusForThisMatch += UnityEngine.Random.Range(0, cfg.PressureTackleCost);
					OppConfig.Focus.BonusMalusForThisMatch += UnityEngine.Random.Range(0, cfg.FocusTackleCost);
					OppConfig.Surprise.BonusMalusForThisMatch += UnityEngine.Random.Range(0, cfg.SurpriseTackleCost);
				}
				else
				{
					OppConfig.Pressure.BonusMalusForThisMatch += UnityEngine.Random.Range(0, cfg.PressureMarkCost);
					OppConfig.Focus.BonusMalusForThisMatch += UnityEngine.Random.Range(0, cfg.FocusMarkCost);
					OppConfig.Surprise.BonusMalusForThisMatch += UnityEngine.Random.Range(0, cfg.SurpriseMarkCost);
				}
			}
			else
			{
				OppLocalMatchState.TurnsInControl += 1;

				if (attackIsStrained)
				{
					OppConfig.Pressure.BonusMalusForThisMatch += UnityEngine.Random.Range(0, cfg.PressureRiskCost);
					OppConfig.Focus.BonusMalusForThisMatch += UnityEngine.Random.Range(0, cfg.FocusRiskCost);
					OppConfig.Surprise.BonusMalusForThisMatch += UnityEngine.Random.Range(0, cfg.SurpriseRiskCost);
				}
				else
				{
					OppConfig.Pressure.BonusMalusForThisMatch += UnityEngine.Random.Range(0, cfg.PressureControlCost);
					OppConfig.Focus.BonusMalusForThisMatch += UnityEngine.Random.Range(0, cfg.FocusControlCost);
					OppConfig.Surprise.BonusMalusForThisMatch += UnityEngine.Random.Range(0, cfg.SurpriseControlCost);
				}

				if (defenseIsActive)
				{
					CalcConfig.Pressure.BonusMalusForThisMatch += UnityEngine.Random.Range(0, cfg.PressureTackleCost);
					CalcConfig.Focus.BonusMalusForThisMatch += UnityEngine.Random.Range(0, cfg.FocusTackleCost);
					CalcConfig.Surprise.BonusMalusForThisMatch += UnityEngine.Random.Range(0, cfg.SurpriseTackleCost);
				}
				else
				{
					CalcConfig.Pressure.BonusMalusForThisMatch += UnityEngine.Random.Range(0, cfg.PressureMarkCost);
					CalcConfig.Focus.BonusMalusForThisMatch += UnityEngine.Random.Range(0, cfg.FocusMarkCost);
					CalcConfig.Surprise.BonusMalusForThisMatch += UnityEngine.Random.Range(0, cfg.SurpriseMarkCost);
				}
			}
		}

		public void SwitchControl()
		{
			CalcHasPossession = !CalcHasPossession;
		}

		/// <summary>
		/// True when the team in possession stands in the centre zone of the end it attacks.
		/// </summary>
		public bool IsActionAnAttackInPenaltyArea()
		{
			return (IsControllerTheOneAttackingNorth()
			        && CurrentPitchState.CurrentPosition() == PitchState.FieldZone.NORTH_CENTRE)
			       ||
			       (!IsControllerTheOneAttackingNorth()
			        && CurrentPitchState.CurrentPosition() == PitchState.FieldZone.SOUTH_CENTRE);
		}

		/// <summary>
		/// True when the team in possession is in the midfield band next to the end it attacks.
		/// </summary>
		public bool IsActionInFreeKickShotArea()
		{
			return (IsControllerTheOneAttackingNorth() &&
			        CurrentPitchState.CurrentPosition() == PitchState.FieldZone.MIDFIELD_NORTH)
			       ||
			       (!IsControllerTheOneAttackingNorth() &&
			        CurrentPitchState.CurrentPosition() == PitchState.FieldZone.MIDFIELD_SOUTH);
		}

		public int CalcScore()
		{
			return CurrentMatch.CalcScore();
		}

		/// <summary>
		/// Credits the goal to the team in possession, so it must be called before possession
		/// switches.
		/// </summary>
		public void UpdateGoalStats()
		{
			TotalGoalsDone++;

			if (CalcHasPossession == IsCalcHome)
				CurrentMatch.HomeScore += 1;
			else
				CurrentMatch.VisitorsScore += 1;

			if (CalcHasPossession)
				CalcLocalMatchState.Initiatives++;
			else
				OppLocalMatchState.Initiatives++;

			var calcScore = IsCalcHome ? CurrentMatch.HomeScore : CurrentMatch.VisitorsScore;
			var oppScore = IsCalcHome ? CurrentMatch.VisitorsScore : CurrentMatch.HomeScore;
			// A one-goal lead gives ADVANTAGE and two or more give WINNING; the losing side
			// mirrors this.
			if (calcScore > oppScore)
				CurrentWinState = (calcScore - oppScore) > 1 ? WinState.CALC_WINNING : WinState.CALC_ADVANTAGE;
			else if (calcScore < oppScore)
				CurrentWinState = (oppScore - calcScore) > 1 ? WinState.CALC_LOSING : WinState.CALC_DISADVANTAGE;
			else
				CurrentWinState = WinState.DRAW;
		}

		public bool IsFirstHalf()
		{
			return CurrentPeriod == Period.FIRST_HALF;
		}

		public bool IsControllerHomeTeam()
		{
			return CalcHasPossession == IsCalcHome;
		}

		public bool IsControllerTheOneAttackingNorth()
		{
			// In the first half the home team attacks north. Example: Calc away in possession in
			// the second half gives false, flipped to true, so Calc attacks north.
			var northTeam = CalcHasPossession == IsCalcHome;
			if (CurrentPeriod == Period.SECOND_HALF)
				northTeam = !northTeam;
			return northTeam;
		}

		public bool IsControllerTheOneAttackingNorthForEvent(MatchEvent me)
		{
			// Same rule as above, but the side comes from the event's ConcerningCalc instead of
			// current possession.
			var northTeam = me.ConcerningCalc == IsCalcHome;
			if (CurrentPeriod == Period.SECOND_HALF)
				northTeam = !northTeam;
			return northTeam;
		}

		public bool IsCurrentZoneDefenseOfController()
		{
			// The defensive end is the three zones at the end opposite the one the team in
			// possession attacks.
			if (IsControllerTheOneAttackingNorth())
				return CurrentPitchState.CurrentPosition() == PitchState.FieldZone.SOUTH_CENTRE
				       || CurrentPitchState.CurrentPosition() == PitchState.FieldZone.SOUTH_EAST
				       || CurrentPitchState.CurrentPosition() == PitchState.FieldZone.SOUTH_WEST;
			return CurrentPitchState.CurrentPosition() == PitchState.FieldZone.NORTH_CENTRE
			       || CurrentPitchState.CurrentPosition() == PitchState.FieldZone.NORTH_EAST
			       || CurrentPitchState.CurrentPosition() == PitchState.FieldZone.NORTH_WEST;
		}

		public bool IsActionAnAttackFromSides()
		{
			// Wide zones in the team's own defensive end are excluded, so only the east and west
			// zones at the attacked end count.
			if (IsCurrentZoneDefenseOfController())
				return false;
			return CurrentPitchState.CurrentPosition() == PitchState.FieldZone.NORTH_EAST
			       || CurrentPitchState.CurrentPosition() == PitchState.FieldZone.NORTH_WEST
			       || CurrentPitchState.CurrentPosition() == PitchState.FieldZone.SOUTH_EAST
			       || CurrentPitchState.CurrentPosition() == PitchState.FieldZone.SOUTH_WEST;
		}

		public enum PossState
		{
			MANOEUVRE,
			FREE_KICK,
			PENALTY,
			SIDE_ATTACK,
			INITIATIVE
		}

		/// <summary>
		/// Checks in order: penalty area (PENALTY if pending, else INITIATIVE), then free-kick area
		/// only with a pending free kick, then wide attack, else MANOEUVRE; a pending corner gives
		/// no state of its own.
		/// </summary>
		public PossState GetPossessionState()
		{
			var retVal = PossState.MANOEUVRE;
			if (IsActionAnAttackInPenaltyArea())
			{
				if (SetPending == SetPiecePending.PENALTY)
					retVal = PossState.PENALTY;
				else
					retVal = PossState.INITIATIVE;
			}
			else if (IsActionInFreeKickShotArea() && SetPending == SetPiecePending.FREE_KICK)
				retVal = PossState.FREE_KICK;
			else if (IsActionAnAttackFromSides()) retVal = PossState.SIDE_ATTACK;

			return retVal;
		}

		public bool RiskIsBlocked()
		{
			// Calc's risk counts as blocked once its average malus reaches -0.5 or lower.
			return CalcConfig.AverageMalus() <= -0.5f;
		}

		public void ResetAteamsAction()
		{
			ATeamsAction = null;
		}

		public ATeamsAction CreateATeamsActionIfNeeded()
		{
			// Created on demand; after ResetAteamsAction the next call returns a new instance.
			if (ATeamsAction == null)
				ATeamsAction = new ATeamsAction();
			return ATeamsAction;
		}

		public float ComputePossession(bool home)
		{
			// Percentage of counted turns, e.g. 30 against 20 gives 60; with both counts at zero
			// the float division gives NaN.
			if (home == IsCalcHome) return 100f * ((float) CalcLocalMatchState.TurnsInControl / (CalcLocalMatchState.TurnsInControl + OppLocalMatchState.TurnsInControl));
			return 100f * ((float) OppLocalMatchState.TurnsInControl / (OppLocalMatchState.TurnsInControl + CalcLocalMatchState.TurnsInControl));
		}

		public enum SetPiecePending
		{
			NONE,
			CORNER,
			FREE_KICK,
			PENALTY
		}

		/// <summary>
		/// Reset to 0 together with LastPenaltyAtMinute in MatchStarts.
		/// </summary>
		[Header("Half scoped")] public int LastYellowAtMinute;
		public int LastPenaltyAtMinute;
		public int LastFoulAtMinute;

		[Header("Action scoped")] private ATeamsAction ATeamsAction;

		/// <summary>
		/// Read by GetPossessionState to choose PENALTY or FREE_KICK.
		/// </summary>
		public SetPiecePending SetPending;
		public bool OriginatingFromCorner;
		public bool CornerIsRight;
		public bool WhoStarts;
		public bool ShownPowerBalance;
		public bool isNight;

		/// <summary>
		/// Written in MatchStarts and again by each RecomputeDominance call.
		/// </summary>
		public int LastComputedDominanceCalc;
		public int LastComputedTotalPowerCalc;
		public int LastComputedDominanceOpp;
		public int LastComputedTotalPowerOpp;
		/// <summary>
		/// Per-half clocks, reset in SetupMatchAfterCards and advanced by AddPlayMinutes;
		/// PlayMinuteSummed adds both.
		/// </summary>
		private float playMinuteFirstHalf;
		private float playMinuteSecondHalf;
	}
}
