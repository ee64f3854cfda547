/*
 * Drives the MatchReport scene end to end through its UI objects. Each test boots the game through
 * GameHost, sets up the cards or the match state, then clicks buttons found by component or by
 * transform path and waits with Until on conditions checked frame by frame. The helpers chain in
 * the order the scene runs: OpenMatch, then PassTraining and StartDeck for a story match or
 * SingleMatchAtFirstChoice for a single match, then KickOff, Play and PlayACard. Private flags are
 * read by reflection through Field. The Rules test calls TheMatchRunningState and OpponentAI
 * directly to check dominance, scoring, possession, risk blocking and card arithmetic.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FootballDrama;
using OL;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static FootballDrama.TheMatchRunningState;

/// <summary>The match (MatchReport scene): each job through the scene's objects, then the rules.</summary>
[Collection("Game")]
public class MatchTests
{
    #region Helpers

    /// <summary>
    /// Read again on every use because TheMatch.I belongs to the loaded scene. A test that checks
    /// the state after the scene has changed copies it to a local first, as rs is copied in the
    /// story and single-match tests.
    /// </summary>
    static TheMatchRunningState RS => TheMatch.I.RS;

    /// <summary>
    /// Fails the test instead of clicking a button that is off screen, since onClick.Invoke would
    /// fire anyway. The 0.1 s run afterwards lets the handlers and their UI changes advance before
    /// the caller checks anything.
    /// </summary>
    static void Click(Button button)
    {
        Assert.True(button.gameObject.activeInHierarchy, button.name + " is not on screen");
        button.onClick.Invoke();
        GameHost.Run(0.1f);
    }

    /// <summary>
    /// A path missing under parent makes Find return null, so the test fails here with a
    /// NullReferenceException.
    /// </summary>
    static Button Named(Transform parent, string path)
    {
        return parent.Find(path).GetComponent<Button>();
    }

    /// <summary>
    /// On timeout the message names what was awaited and adds the visible texts and only the first
    /// three logged errors, to keep the failure short. A quit request also ends the wait early, and
    /// that is reported as a timeout too.
    /// </summary>
    static void Until(Func<bool> condition, float seconds, string what)
    {
        if (!GameHost.RunUntil(condition, seconds))
            throw new TimeoutException(what + "; texts: " + string.Join(" | ", GameHost.VisibleTexts()) + "; errors: " + string.Join("\n", GameHost.Errors.Take(3)));
    }

    /// <summary>Boots, gives Rocco the cards named first then others up to six, and opens the MatchReport scene at the match info</summary>
    static void OpenMatch(bool single, int seed = 1, params string[] cards)
    {
        GameHost.Boot();
        // Seeded after the boot, so random draws made during the boot frames do not shift the
        // sequence the match uses.
        UnityEngine.Random.InitState(seed);
        FVManager fv = FVManager.I();
        fv.SingleMatch = single;
        fv.Rocco.CardInventory.Clear();
        // Named cards come first and are not filtered by category. Every non-training type follows
        // in dictionary order, Distinct drops the repeats of named ones and Take(6) caps the
        // inventory. With three named karma cards, the inventory holds those three plus the first
        // three other non-training types. An unknown name throws KeyNotFoundException.
        foreach (CardType card in cards.Select(c => CardType.CardTypes[c]).Concat(CardType.CardTypes.Values.Where(c => c.Category != CardType.CardCategory.TRAINING)).Distinct().Take(6))
            fv.Rocco.AddCardToInventory(card);
        SceneManager.LoadScene("MatchReport");
        // TheMatch.I is tested first so the && short-circuit keeps the MatchUIManager checks from
        // running before the scene has been composed.
        Until(() => TheMatch.I != null && MatchUIManager.I.InfoOK.alpha >= 1f && MatchUIManager.I.InfoOK.gameObject.activeInHierarchy, 20, "the match info");
        Click(MatchUIManager.I.InfoOK.GetComponentInChildren<Button>());
        // Waiting for the info step to end keeps the next helper from acting while the info panel
        // is still closing.
        Until(() => TheMatch.I.InfoMatch.IsEnded(), 5, "info closed");
    }

    static void PassTraining(string card)
    {
        // Closes the intro, then picks the option for the card. The card's index in cardTypeList
        // doubles as the child index under the UI manager, so the list order and the child order
        // must match. The option list is awaited because it fills only after the intro closes.
        TrainingManager training = TrainingManager.I;
        Until(() => training.Intro.alpha >= 1f && training.TrainingPanel.gameObject.activeSelf, 10, "training intro");
        Click(training.CloseBtn.GetComponent<Button>());
        Until(() => training.cardTypeList.Contains(card), 10, "training options");
        Click(Named(training.UIManager.transform.GetChild(training.cardTypeList.IndexOf(card)), "Bottom/Button"));
        // Waits on the game's own private flag rather than on the panel's look, so the click lands
        // only once the game accepts closing the feedback.
        Until(() => (bool) Field(training, "closeTrainingEnabled"), 20, "training feedback");
        Click(training.FeedbackPanel.GetComponent<Button>());
        CloseCardEffect();
        Until(() => TheMatch.I.Training.IsEnded(), 5, "training ended");
    }

    static void CloseCardEffect()
    {
        // Closes in two stages: the card panel's closer once closeCardEnabled is set, then the
        // team-stats panel once closeEnabled is set. The second run lets the match resume before
        // the caller goes on. Play also calls this whenever a card effect pops up mid-match.
        PlayCardEffect effect = PlayCardEffect.I;
        Until(() => (bool) Field(effect, "closeCardEnabled"), 20, "card effect");
        Click((Field(effect, "CloserButton") as Transform).GetComponent<Button>());
        Until(() => (bool) Field(effect, "closeEnabled"), 5, "teams state after card");
        Click(FindObjectOfType<MatchReportInput>().CloseTeamStats.GetComponent<Button>());
        GameHost.Run(1f);
    }

    static void StartDeck()
    {
        // Only dismisses the deck builder's intro; picking cards and pressing Play are left to
        // each test.
        MatchDeckBuilder deck = MatchDeckBuilder.I;
        Until(() => deck.IntroCloseButton.gameObject.activeSelf, 20, "deck intro");
        Click(deck.IntroCloseButton.GetComponent<Button>());
    }

    static void KickOff()
    {
        // Also returns when the tutorial's large covering shows, because on a first match the
        // tutorial comes before any choice. Until throws if neither happens within the limit.
        Until(() => MatchUIButtonsManager.I.Control.interactable || TutorialController.I.LargeCovering.gameObject.activeSelf, 90, "the first choice");
    }

    /// <summary>Plays choices while the condition holds: risk when allowed and the chooser says so, else control; closes what opens</summary>
    static int Play(Func<bool> risk, Func<bool> goOn, float maxSeconds = 900)
    {
        int actions = 0;
        // Measured in unscaled time, like GameHost.RunUntil, so speed-ups that raise
        // Time.timeScale do not change the budget.
        float until = Time.unscaledTime + maxSeconds;
        while (goOn())
        {
            if (Time.unscaledTime > until)
                throw new TimeoutException("still playing; texts: " + string.Join(" | ", GameHost.VisibleTexts()) + "; errors: " + string.Join("\n", GameHost.Errors.Take(3)));
            // One blocker is handled per pass, checked in this order: the half-time message, a
            // tutorial panel only while tutorials are still to be shown, a pending card effect. A
            // choice is counted and made only when none of these blocks it.
            if (MatchMessageWriter.I.MatchMessagePanel.gameObject.activeSelf && MatchMessageWriter.I.MatchMessagePanel.alpha >= 1f)
                Click(FindObjectOfType<MatchReportInput>().CloseHalfTime.GetComponent<Button>());
            else if (TutorialController.I.LargeCovering.gameObject.activeSelf && FVState.ShowTutorials == FVState.TutorialState.TO_BE_SHOWN)
                Click(TutorialController.I.transform.parent.Find("Tutorial/TutorialRoot/Button").GetComponent<Button>());
            else if ((bool) Field(PlayCardEffect.I, "closeCardEnabled"))
                CloseCardEffect();
            else if (MatchUIButtonsManager.I.Control.interactable)
            {
                actions++;
                // The && short-circuits, so a chooser such as Sometimes draws a random number only
                // when Risk is interactable. That keeps the seeded draws tied to the real risk
                // choices.
                Click(MatchUIButtonsManager.I.Risk.interactable && risk() ? MatchUIButtonsManager.I.Risk : MatchUIButtonsManager.I.Control);
            }
            // Steps the engine 0.1 s on every pass, even when nothing was clicked, so the match
            // keeps advancing while it animates; goOn is then checked again.
            Engine.Frame(0.1f);
        }
        // Counts only the choices made, not the overlays closed.
        return actions;
    }

    static int PlayToEnd(Func<bool> risk)
    {
        // Ends as soon as the active scene is no longer MatchReport, whichever scene the match
        // hands over to.
        return Play(risk, () => GameHost.ActiveScene() == "MatchReport");
    }

    static bool Sometimes()
    {
        // Range with int arguments excludes the maximum, so this is 0 or 1 with equal odds, drawn
        // from the sequence seeded in OpenMatch.
        return UnityEngine.Random.Range(0, 2) == 0;
    }

    static T FindObjectOfType<T>() where T : UnityEngine.Object
    {
        // Returns the first active loaded object of the type, or null when there is none.
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    static object Field(object target, string name)
    {
        // Walks up the base types because GetField with NonPublic does not return private fields
        // declared on a base class. The most derived declaration wins, and a missing name throws
        // MissingFieldException instead of returning null.
        for (Type type = target.GetType(); type != null; type = type.BaseType)
        {
            var field = type.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            if (field != null)
                return field.GetValue(target);
        }
        throw new MissingFieldException(name);
    }

    /// <summary>A single match at its first choice, the tutorial already seen</summary>
    static void SingleMatchAtFirstChoice(int seed = 1, params string[] cards)
    {
        OpenMatch(true, seed, cards);
        // Set after OpenMatch because the boot puts the game's statics back to their first values,
        // which would undo an earlier assignment.
        FVState.ShowTutorials = FVState.TutorialState.SHOWN_BEFORE;
        Until(() => (Field(SingleMatchIntro.I, "Buttons") as CanvasGroup).alpha >= 1f, 10, "single match cards");
        Click(FindObjectOfType<MatchReportInput>().CloseSingleMatch.GetComponent<Button>());
        // Closing the single-match card panel starts the match. Waiting for Control skips the
        // kick-off sequence, so the test begins at a choice.
        Until(() => MatchUIButtonsManager.I.Control.interactable, 90, "the first choice");
    }

    /// <summary>Opens the hand, plays the card, reads the drawn feedback and waits for the next choice</summary>
    static Transform PlayACard(CardType card)
    {
        Until(() => MatchUIButtonsManager.I.Special.interactable, 30, "a choice");
        // The Special button opens the hand and pauses the match, which is asserted next. The card
        // is then found by the object name DECK_CARD_ plus its type, so only a card in the game
        // deck can be played.
        Click(MatchUIButtonsManager.I.Special);
        Assert.True(TheMatch.I.Paused);
        Transform played = GameObject.Find("DECK_CARD_" + card.Type).transform;
        // Read before the click: when the flag is still false, a drawn-feedback panel follows the
        // play and must be confirmed. When it is already true, no panel is awaited.
        bool first = !(bool) Field(PlayCard.I, "shownDrawnFeedback");
        Click(Named(played, "Bottom/Play/Button"));
        if (first)
        {
            Transform confirm = FindObjectOfType<MatchReportInput>().ClosePlayedCard;
            Until(() => PlayCard.I.CardsContainer.alpha >= 1f && confirm.gameObject.activeInHierarchy, 5, "drawn feedback");
            GameHost.Run(2f);
            Click(confirm.GetComponent<Button>());
        }
        // The match must run again after the play. The next interactable Control shows the coach's
        // move has been told.
        Assert.False(TheMatch.I.Paused);
        Until(() => MatchUIButtonsManager.I.Control.interactable, 30, "the coach's move told");
        return played;
    }

    #endregion

    #region Jobs

    [Fact]
    public void TrainingAndDeckBuildingComeBeforeTheKickOff()
    {
        OpenMatch(false);
        // The clone is taken before training so the training card's deltas can be checked.
        // Athletic condition adds the delta cast to int, while stamina goes through
        // TT.AddToFinNum.
        TeamMatchState before = RS.CalcLocalMatchState.Clone();
        PassTraining("TRAIN_RUNNING");
        CardType running = CardType.CardTypes["TRAIN_RUNNING"];
        Assert.Equal(before.AthleticCondition + (int) running.AthleticConditionDelta, RS.CalcLocalMatchState.AthleticCondition);
        Assert.Equal(TT.AddToFinNum(before.Stamina, running.StaminaDelta), RS.CalcLocalMatchState.Stamina);

        StartDeck();
        MatchDeckBuilder deck = MatchDeckBuilder.I;
        // Deck buttons are found by GameObject.Find on the card type, so each button's object must
        // be named exactly after its type. Five clicks fill the pick, and the picked panel then
        // shows the fifth card's description.
        List<string> types = RS.CalcesterFullDeck.Select(c => c.Type).ToList();
        Assert.True(types.Count > 5);
        foreach (string type in types.Take(5))
            Click(GameObject.Find(type).GetComponent<Button>());
        Until(() => deck.PickedPanel.alpha >= 1f, 5, "the picked cards");
        Assert.True(GameHost.Sees(CardType.CardTypes[types[4]].Description()));
        Click(deck.Cancel);
        // With five picked, a click on a sixth card is answered with the CARD_UNSELECT message.
        Click(GameObject.Find(types[5]).GetComponent<Button>());
        Assert.Equal(I18n.T("CARD_UNSELECT"), deck.MessageText.text);
        Click(deck.Play);
        KickOff();
        // The game deck must hold the first five cards of the full deck, in the order they were
        // clicked.
        Assert.Equal(types.Take(5), RS.CalcesterGameDeck.Select(c => c.Type));
        Assert.Empty(GameHost.Errors);
        Assert.Equal(5, PlayCard.I.cardTypeList.Count);
        Assert.False(deck.PickerPanel.gameObject.activeInHierarchy && MatchUIManager.I.DeckPanel.gameObject.activeSelf);
    }

    [Fact]
    public void StoryMatchIsPlayedToAResultThatEntersTheWeekAndTheStandings()
    {
        GameHost.Boot();
        // Setting and running the MATCH story step before loading the scene makes it a story
        // match, with training and the deck builder, rather than a single match.
        FVManager.I().CurrentStoryStep = StoryStepConfig.StoryStep.Get(StoryStepConfig.StepName.MATCH);
        FVManager.I().CurrentStoryStep.Run();
        SceneManager.LoadScene("MatchReport");
        Until(() => TheMatch.I != null && MatchUIManager.I.InfoOK.alpha >= 1f && MatchUIManager.I.InfoOK.gameObject.activeInHierarchy, 20, "the match info");
        Click(MatchUIManager.I.InfoOK.GetComponentInChildren<Button>());
        PassTraining("TRAIN_TACTICS");
        StartDeck();
        // Done with nothing picked shows the no-cards message; Cancel returns to the picker.
        Click(MatchDeckBuilder.I.DoneBtn);
        Assert.True(GameHost.Sees(I18n.T("NO_CARDS_PICKED_FOR_MATCH")));
        Click(MatchDeckBuilder.I.Cancel);
        string pick = RS.CalcesterFullDeck[0].Type;
        Click(GameObject.Find(pick).GetComponent<Button>());
        Click(MatchDeckBuilder.I.DoneBtn);
        Click(MatchDeckBuilder.I.Play);
        KickOff();
        // Kept because TheMatch.I belongs to the MatchReport scene, and the asserts below run
        // after that scene has handed over.
        TheMatchRunningState rs = RS;
        // Plays until the hand can open, then plays the one picked card, so exactly one card is
        // counted in the match's success and failure totals checked below.
        Play(Sometimes, () => !MatchUIButtonsManager.I.Special.interactable);
        PlayACard(CardType.CardTypes[pick]);
        int actions = PlayToEnd(Sometimes);

        Match played = rs.CurrentMatch;
        FVManager fv = FVManager.I();
        Assert.True(actions > 10, actions + " choices");
        Assert.Same(played, fv.LatestCompletedCalcMatch);
        Assert.Equal(played.HomeScore + played.VisitorsScore, rs.TotalGoalsDone);
        // Row 0 of PlayedMatches holds the week's five matches: the played one must be among them
        // and all five must be filled.
        Assert.Contains(played, Enumerable.Range(0, 5).Select(i => fv.PlayedMatches[0, i]));
        Assert.All(Enumerable.Range(0, 5), i => Assert.NotNull(fv.PlayedMatches[0, i]));
        List<ChampionshipGenerator.Standing> standings = ChampionshipGenerator.CurrentStandings();
        // All ten clubs in the standings have played exactly one game after the first week.
        Assert.Equal(10, standings.Count);
        Assert.All(standings, s => Assert.Equal(1, s.GamesPlayed));
        ChampionshipGenerator.Standing calc = standings.Single(s => s.Name == ClubInstance.ClubName.Calchester_Assembled);
        Assert.Equal(played.CalcScore(), calc.GoalsScored);
        Assert.Equal(StoryStepConfig.StepName.POST_MATCH, fv.CurrentStoryStep.Step);
        // The scene change is awaited only after the result checks, which read the state left by
        // the match.
        Until(() => GameHost.ActiveScene() == "PostMatch", 15, "the post-match scene");

        // the memorable matches' variables
        ClassifiedGame classified = MemorableMatchesManager.ClassifiedMatches.Single();
        Assert.Equal(played.Result(), classified.Result);
        Assert.Equal(played.CalcScore() - played.OpponentScore(), classified.GoalDelta);
        Assert.Equal(1, played.NumberOfCalcCardsPlayedSuccess + played.NumberOfCalcCardsPlayedFailure);
        Assert.Equal(played.NumberOfCalcCardsPlayedSuccess, classified.SuccessfullCards);
        Assert.Equal(played.NumberOfCalcCardsPlayedFailure, classified.FailedCards);
        // Copies the classified result into the dialogue's string variables, and both slots are
        // expected to hold the same result.
        MemorableMatchesManager.SetupDialogue();
        Assert.Equal(played.Result(), OutVar.SpecialIncomingStringValueFive);
        Assert.Equal(played.Result(), OutVar.SpecialIncomingStringValueFour);
        Assert.Empty(GameHost.Errors);
    }

    [Fact]
    public void SingleMatchFromTheIntroGoesBackToTheIntro()
    {
        GameHost.Boot();
        // The single-match button is reached by its child name under the start panel.
        Click(IntroManager.I.StartPanel.transform.Find("SingleMatch").GetComponent<Button>());
        Until(() => GameHost.ActiveScene() == "MatchReport" && MatchUIManager.I.InfoOK.alpha >= 1f && MatchUIManager.I.InfoOK.gameObject.activeInHierarchy, 20, "the match info");
        Click(MatchUIManager.I.InfoOK.GetComponentInChildren<Button>());
        Until(() => (Field(SingleMatchIntro.I, "Buttons") as CanvasGroup).alpha >= 1f, 10, "single match cards");
        // Every card type in the inventory must be on screen by its description while the
        // single-match cards show.
        foreach (string card in FVManager.I().Rocco.CardInventory.Keys)
            Assert.True(GameHost.Sees(CardType.CardTypes[card].Description()), card);
        Click(FindObjectOfType<MatchReportInput>().CloseSingleMatch.GetComponent<Button>());
        KickOff();
        // The game deck gets one card per inventory entry whose count is above zero.
        Assert.Equal(FVManager.I().Rocco.CardInventory.Count(c => c.Value > 0), RS.CalcesterGameDeck.Count);
        TheMatchRunningState rs = RS;
        PlayToEnd(Sometimes);
        Assert.Equal("Intro", GameHost.ActiveScene());
        // A single match must not become the latest completed match of the story.
        Assert.NotSame(rs.CurrentMatch, FVManager.I().LatestCompletedCalcMatch);
        Assert.Empty(GameHost.Errors);
    }

    [Fact]
    public void PlayedCardTakesEffectOnTheTeamWhenDue()
    {
        SingleMatchAtFirstChoice(7, "KARMA_CHEER_FANS", "KARMA_PRAY", "KARMA_FAIR_PLAY");
        // Karma and harmony are raised so the karmish cards are likely to succeed.
        RS.CalcLocalMatchState.Karma = 10;
        RS.CalcLocalMatchState.TeamHarmony = TT.FinNum.Three;
        // After a card is played, this tutorial state moves to SHOWN_ALSO_CARD_PLAY, as asserted
        // in the loop.
        FVState.ShowTutorials = FVState.TutorialState.SHOWN_NOW;
        bool success = false;
        // each karmish card succeeds 9 times in 10 here: play them until one does
        foreach (CardType card in RS.CalcesterGameDeck.Where(c => c.Category == CardType.CardCategory.KARMISH_BEHAVIOUR).ToList())
        {
            int inInventory = FVManager.I().Rocco.CardInventory[card.Type];
            Transform played = PlayACard(card);
            // GetValueOrDefault lets an entry that was removed on reaching zero read as 0.
            Assert.Equal(inInventory - 1, FVManager.I().Rocco.CardInventory.GetValueOrDefault(card.Type));
            Assert.Single(RS.CoachPendingMoves);
            Assert.Equal(FVState.TutorialState.SHOWN_ALSO_CARD_PLAY, FVState.ShowTutorials);

            TeamMatchState before = RS.CalcLocalMatchState.Clone();
            // Takes only control choices while the move is pending. The loop ends once the move
            // has triggered and left the pending list.
            Play(() => false, () => RS.CoachPendingMoves.Count > 0);
            Assert.Contains(card, RS.CardsPlayedInThisSession);
            // Exactly one of the two stamps shows; Stamp1 is read as success and Stamp2 as
            // failure.
            success = played.Find("Stamp1").gameObject.activeSelf;
            Assert.NotEqual(success, played.Find("Stamp2").gameObject.activeSelf);
            if (!success)
                continue;
            Until(() => (bool) Field(PlayCardEffect.I, "closeCardEnabled"), 20, "the card's effect");
            foreach (KeyValuePair<string, TT.RelativeFinNum> delta in card.GetAlteredDimensions())
                Assert.True(GameHost.Sees(I18n.T("CARD_FEEDBACK_LABEL_" + delta.Key)), delta.Key);
            // Karma adds the delta cast to int, while attack goes through TT.AddToFinNum, the same
            // split as in training.
            Assert.Equal(before.Karma + (int) card.KarmaLevelDelta, RS.CalcLocalMatchState.Karma);
            Assert.Equal(TT.AddToFinNum(before.Attack, card.AttackDelta), RS.CalcLocalMatchState.Attack);
            CloseCardEffect();
            break;
        }
        // Fails when no karmish card in the deck succeeded.
        Assert.True(success);

        // the vuvuzelas' tip, two minutes into the second half after the first card
        Play(() => false, () => RS.IsFirstHalf() || RS.PlayMinute() <= 2);
        Until(() => FVState.ShowTutorials == FVState.TutorialState.SHOWN_ALSO_VUVUZELAS_TIP, 30, "the vuvuzelas' tip");
        Assert.True(GameHost.Sees(I18n.T("TUT_VUVUZELAS")));
        Assert.Empty(GameHost.Errors);
    }


    [Fact]
    public void EmulatorReplaysShotsAndTheirOutcomes()
    {
        // Seed 5 with the default inventory.
        SingleMatchAtFirstChoice(5);
        EmulatorManagerForWorld emulator = EmulatorManagerForWorld.I;
        var woods = new[] { EmulatorManager.EmulatorResult.NO_GOAL_BOUNCED_CROSSBAR, EmulatorManager.EmulatorResult.NO_GOAL_BOUNCED_POST,
            EmulatorManager.EmulatorResult.NO_GOAL_OUT_HIT_CROSSBAR, EmulatorManager.EmulatorResult.NO_GOAL_OUT_HIT_POST };
        var results = new List<EmulatorManager.EmulatorResult>();
        EmulatorManager.EmulatorResult seen = EmulatorManager.EmulatorResult.NONE;
        // a penalty at every choice; each replayed shot ends as TheMatch decided it, a miss bounced to the attack keeps the ball
        Play(() => true, () =>
        {
            if (MatchUIButtonsManager.I.Control.interactable)
            {
                // Before each choice the ball is put at the centre zone of the half the
                // controlling side attacks, north or south, and a penalty is set pending.
                RS.CurrentPitchState.SetCurrentPosition(RS.IsControllerTheOneAttackingNorth() ? PitchState.FieldZone.NORTH_CENTRE : PitchState.FieldZone.SOUTH_CENTRE);
                RS.SetPending = SetPiecePending.PENALTY;
            }
            // The assignment inside the condition updates seen on every change. A shot is counted
            // only when LatestResult changes to a value other than NONE.
            if (emulator.LatestResult != seen && (seen = emulator.LatestResult) != EmulatorManager.EmulatorResult.NONE)
            {
                MatchEvent shot = emulator.MatchEventForCallback;
                Assert.Equal(shot.EmulatorSuccess, seen == EmulatorManager.EmulatorResult.GOAL);
                if (!shot.EmulatorSuccess && emulator.DefenceLosePossession == EmulatorManager.DefenceLosePossessionType.BOUNCED_TO_ATTACK)
                    Assert.Equal(shot.ConcerningCalc, RS.CalcHasPossession);
                results.Add(seen);
            }
            // Keeps playing until the results hold at least one goal and at least one hit on the
            // post or crossbar.
            return !results.Contains(EmulatorManager.EmulatorResult.GOAL) || !results.Any(woods.Contains);
        });
        Until(() => MatchUIButtonsManager.I.Control.interactable, 60, "the next choice");
        // Each goal result matches one goal on the scoreboard, and each woodwork result matches
        // one wood in the two teams' counts.
        Assert.Equal(results.Count(r => r == EmulatorManager.EmulatorResult.GOAL), RS.CurrentMatch.HomeScore + RS.CurrentMatch.VisitorsScore);
        Assert.Equal(results.Count(woods.Contains), RS.CalcLocalMatchState.NumberOfWoods + RS.OppLocalMatchState.NumberOfWoods);
        Assert.False(emulator.EmulatorCamera.gameObject.activeSelf);
        // The log panel's text begins with the newest log entry, as its minute, an apostrophe and
        // its content.
        Assert.StartsWith(RS.Logs.Last().MinuteOfPlay + "' " + RS.Logs.Last().Content, OuterCanvasesManager.I.MatchLogsText.text);
        Assert.Empty(GameHost.Errors);
    }

    [Fact]
    public void TesterPanelReplaysADirectorConfig()
    {
        // The working directory is moved to the project root for the tester commands and put back
        // in finally, so later tests run from the original folder even when an assert fails.
        string folder = Directory.GetCurrentDirectory();
        try
        {
            // Skips the wait for the start panel, since the tester scene is opened directly by
            // command.
            GameHost.Boot(toStartPanel: false);
            Directory.SetCurrentDirectory(GameHost.ProjectRoot);
            Program.Command(new[] { "open", "EmulatorTester" });
            EmulatorManagerWithTester tester = EmulatorManagerWithTester.I;
            Assert.Empty(GameHost.Errors);
            // Seven config buttons are expected in the tester's panel.
            Assert.Equal(7, tester.ConfigButtonPanel.childCount);
            Assert.True(GameHost.Sees("TEAM SHOT PASS"));
            Program.Command(new[] { "click", "TEAM_SHOT_PASS" });
            Assert.Equal("TEAM_SHOT", tester.Group);
            Assert.Equal(new Vector3(2, 6, 0), GameObject.Find("Att2").transform.position);
            Program.Command(new[] { "click", "Success" });
            Assert.True(GameHost.Sees("GOAL True"));
            float firstRun = Time.unscaledTime;
            Program.Command(new[] { "click", "Test" });
            Until(() => tester.LatestResult != EmulatorManager.EmulatorResult.NONE, 10, "the shot");
            Assert.Equal(EmulatorManager.EmulatorResult.GOAL, tester.LatestResult);
            Assert.True(Ball.I.transform.position.y > FieldActorPerformer.GoalLineY);
            // Runs out the rest of eleven seconds counted from the first Test click, so the second
            // run starts a fixed time after the first whatever the shot took.
            GameHost.Run(11 - (Time.unscaledTime - firstRun));
            Program.Command(new[] { "click", "Test" });
            Until(() => tester.LatestResult != EmulatorManager.EmulatorResult.NONE, 10, "the shot run again");
            Assert.Equal(EmulatorManager.EmulatorResult.GOAL, tester.LatestResult);
        }
        finally
        {
            Directory.SetCurrentDirectory(folder);
        }
    }

    [Fact]
    public void TeamInfoTellsEachTeamsState()
    {
        SingleMatchAtFirstChoice();
        // Control choices until the two teams' turns in control add up to three, so possession has
        // data.
        Play(() => false, () => RS.CalcLocalMatchState.TurnsInControl + RS.OppLocalMatchState.TurnsInControl < 3);
        Until(() => MatchUIButtonsManager.I.Control.interactable, 30, "a choice");
        MatchReportInput input = FindObjectOfType<MatchReportInput>();
        foreach (bool calc in new[] { true, false })
        {
            Click(calc ? input.RedTeamBtnAction : input.BlueTeamBtnAction);
            GameHost.Run(2f);
            ClubInstance team = calc ? RS.Calc : RS.Opposition;
            // ComputePossession takes whether the share is for the home side. Calc at home asks
            // for home, the opponent for away. The int cast truncates, so two turns of three shows
            // 66, not 67.
            int possession = (int) RS.ComputePossession(calc == RS.IsCalcHome);
            Assert.True(GameHost.Sees(team.DisplayName));
            // The two leading spaces are part of the expected text, so the number must appear with
            // that prefix.
            Assert.True(GameHost.Sees("  " + possession + "%"), "possession " + possession);
            Assert.True(GameHost.Sees("  " + (calc ? RS.LastComputedTotalPowerCalc : RS.LastComputedTotalPowerOpp)));
            Click(input.CloseTeamBtn);
            GameHost.Run(1f);
        }
    }

    [Fact]
    public void SpeedUpByTapKeyAndAuto()
    {
        SingleMatchAtFirstChoice();
        MatchReportInput input = FindObjectOfType<MatchReportInput>();
        // A tap on the empty match area speeds time to 3 and it drops back to 1 within 2.5 s. Left
        // shift is then checked the same way.
        Click(MatchUIButtonsManager.I.transform.parent.parent.Find("MatchPanel/VoidTap").GetComponent<Button>());
        Assert.Equal(3f, Time.timeScale);
        GameHost.Run(2.5f);
        Assert.Equal(1f, Time.timeScale);

        GameHost.Press("left shift", 0.1f);
        Assert.Equal(3f, Time.timeScale);
        GameHost.Run(2.5f);
        Assert.Equal(1f, Time.timeScale);

        // With auto speed-up on, the scale stays at 3 without any input. It is switched off again
        // before the phase check.
        FVManager.I().AutoSpeedUp = true;
        GameHost.Run(2.5f);
        Assert.Equal(3f, Time.timeScale);
        FVManager.I().AutoSpeedUp = false;
        Assert.True(input.IsMatchPhase());
    }

    [Fact]
    public void FirstMatchShowsTheTutorialThePowersAndTheLateTip()
    {
        OpenMatch(true);
        Until(() => (Field(SingleMatchIntro.I, "Buttons") as CanvasGroup).alpha >= 1f, 10, "single match cards");
        Click(FindObjectOfType<MatchReportInput>().CloseSingleMatch.GetComponent<Button>());
        // The cover shows while the teams enter. It is clicked after half a second, and the
        // tutorial must follow within 8 s of entering.
        Until(() => MatchUIManager.I.EmulatorCover.gameObject.activeSelf, 30, "the teams entering the field");
        float entered = Time.unscaledTime;
        GameHost.Run(0.5f);
        Click(MatchUIManager.I.EmulatorCover.GetComponent<Button>());
        Until(() => TutorialController.I.LargeCovering.gameObject.activeSelf, 60, "the tutorial");
        Assert.True(Time.unscaledTime - entered < 8f, "closed by hand before the 12 s watchdog");
        GameHost.Run(0.5f);
        Assert.True(GameHost.Sees(I18n.T("TUT_TITLE")), string.Join(" | ", GameHost.VisibleTexts()));
        Button next = TutorialController.I.transform.parent.Find("Tutorial/TutorialRoot/Button").GetComponent<Button>();
        // Panels 2 to 9 are each shown after a Next click, with half a second before each click;
        // the last one leads to the play prompt and then the power badges.
        for (int panel = 2; panel <= 9; panel++)
        {
            GameHost.Run(0.5f);
            Click(next);
            Assert.True(GameHost.Sees(I18n.T("TUT_" + panel)), "panel " + panel);
        }
        GameHost.Run(0.5f);
        Click(next);
        Assert.True(GameHost.Sees(I18n.T("TUTORIAL_NOW_PLAY")));
        Click(next);
        Until(() => PitchManager.I.HomePowerBadge.gameObject.activeSelf, 5, "the powers");
        Assert.Equal(FVState.TutorialState.SHOWN_NOW, FVState.ShowTutorials);
        // The home badge shows the total score of whichever team is at home.
        Assert.Equal((RS.IsCalcHome ? RS.CalcLocalMatchState : RS.OppLocalMatchState).TotalScore().ToString(), PitchManager.I.HomePowerScore.text);
        Until(() => MatchUIButtonsManager.I.Control.interactable, 15, "the first choice");

        // Plays the first half only; the late tip on cards must show once the second half offers a
        // choice.
        Play(Sometimes, () => RS.IsFirstHalf());
        Until(() => MatchUIButtonsManager.I.Control.interactable, 60, "the second half");
        Assert.True(GameHost.Sees(I18n.T("TUT_CARDS_LATER")));
        Assert.Empty(GameHost.Errors);
    }

    [Fact]
    public void OptionsInAMatchOpenTheSettingsThatBringTheTutorialBack()
    {
        SingleMatchAtFirstChoice();
        // GameHost.Press sends keyboard keys, so the match's input must be enabled first or the
        // presses would be ignored.
        Until(GameHost.InputEnabled, 10, "the match's input");
        // The action is turned into the first key that InputMap.json binds to it.
        GameHost.Press(InputManager.InputAction.OPTIONS, 1f);
        Assert.True(GameHost.Sees(I18n.T("RESTORE_TUTORIAL")), string.Join(" | ", GameHost.VisibleTexts()));
        GameHost.Press(InputManager.InputAction.CANCEL, 1f);
        // Cancel closes the options and returns the input context to MATCH.
        Assert.Equal(InputManager.InputContext.MATCH, InputManager.InputCollectRemapRaise.I.GetCurrentContext());
        Assert.False(GameHost.Sees(I18n.T("RESTORE_TUTORIAL")));

        GameHost.Press(InputManager.InputAction.OPTIONS, 1f);
        // The settings' tutorial button brings the tutorial back in the middle of a match.
        Click(SettingsManager.I.TutorialBtn);
        Until(() => GameHost.Sees(I18n.T("TUT_TITLE")), 5, "the tutorial again");
        Assert.Empty(GameHost.Errors);
    }

    [Fact]
    public void AWorkingCardIsItsTeamsLastMoveInTheTeamInfoAndOnThePitch()
    {
        SingleMatchAtFirstChoice();
        MatchReportInput input = FindObjectOfType<MatchReportInput>();
        CardType card = CardType.CardTypes["TECH_PRESSING"];
        string name = I18n.T(card.Type);
        int shown = 0;
        foreach (bool calc in new[] { true, false })
        {
            Play(() => false, () =>
            {
                // Whenever the pending list is empty, a TECH_PRESSING move dated five minutes back
                // is added for the chosen team. Play continues until that team's last adopted
                // formation is the card.
                if (RS.CoachPendingMoves.Count == 0)
                    RS.CoachPendingMoves.Add(new TriggerableCoachMove { Card = card, GaveOrderAtMinute = RS.PlayMinute() - 5, IsHome = calc == RS.IsCalcHome });
                return (calc ? RS.LastAdoptedFormationCalc : RS.LastAdoptedFormationOpp) != card;
            });
            // Closes overlays without choosing until the next choice is offered.
            Play(() => false, () => !MatchUIButtonsManager.I.Control.interactable);
            // Each team's card puts one more copy of its name on screen, so the counts are 1 and
            // then 2.
            Assert.Equal(++shown, GameHost.VisibleTexts().Count(t => t == name));
            Click(calc ? input.RedTeamBtnAction : input.BlueTeamBtnAction);
            GameHost.Run(2f);
            Assert.Contains(name, (Field(TeamInfoManager.I, "Info") as TMPro.TextMeshProUGUI).text);
            Click(input.CloseTeamBtn);
            GameHost.Run(1f);
        }
    }

    #endregion

    #region Rules

    [Fact]
    public void Rules()
    {
        // CHAOS_HARD_TACKLES is put first in the inventory for the due-cards rule at the end.
        SingleMatchAtFirstChoice(1, "CHAOS_HARD_TACKLES");
        FVManager.I().AtChampionshipWeek = 1;

        // dominance: home +2, the win state for Calc and against the opponent, no AI bonus in week 1
        RS.CurrentWinState = WinState.CALC_ADVANTAGE;
        RS.RecomputeDominance();
        int calcHome = RS.IsCalcHome ? 2 : 0;
        // Worked example: with the opponent at home, a dominance score of 5 and a summed minute of
        // 25, the opponent gets 5 + 2 - 0 - 1 + 2 = 8, the last term being the truncated tenth of
        // the minutes.
        Assert.Equal(RS.CalcLocalMatchState.DominanceScore() + calcHome + 1, RS.LastComputedDominanceCalc);
        Assert.Equal(RS.OppLocalMatchState.DominanceScore() + 2 - calcHome - 1 + (int) (RS.PlayMinuteSummed() / 10f), RS.LastComputedDominanceOpp);
        RS.CurrentWinState = WinState.DRAW;

        // goal stats: the team with the ball scores, the win state follows
        bool home = RS.IsCalcHome;
        // Two goals with the ball make it 2-0, winning. An opponent goal gives 2-1, advantage. Two
        // more give 2-3, disadvantage, with five goals in all.
        RS.CalcHasPossession = true;
        RS.UpdateGoalStats();
        RS.UpdateGoalStats();
        Assert.Equal(WinState.CALC_WINNING, RS.CurrentWinState);
        Assert.Equal(2, home ? RS.CurrentMatch.HomeScore : RS.CurrentMatch.VisitorsScore);
        RS.CalcHasPossession = false;
        RS.UpdateGoalStats();
        Assert.Equal(WinState.CALC_ADVANTAGE, RS.CurrentWinState);
        RS.UpdateGoalStats();
        RS.UpdateGoalStats();
        Assert.Equal(WinState.CALC_DISADVANTAGE, RS.CurrentWinState);
        Assert.Equal(5, RS.TotalGoalsDone);

        // possession: each team's share of the turns in control, for Calc home or away
        RS.CalcLocalMatchState.TurnsInControl = 3;
        RS.OppLocalMatchState.TurnsInControl = 1;
        Assert.Equal(75f, RS.ComputePossession(RS.IsCalcHome));
        Assert.Equal(25f, RS.ComputePossession(!RS.IsCalcHome));

        // risk is blocked by the strain
        RS.CalcHasPossession = true;
        // With all three maluses at -0.6, risk is blocked. The Risk button goes inactive, PlayRisk
        // leaves the minutes unchanged, and without the ball the risk button reads as a tackle.
        RS.CalcConfig.Pressure.BonusMalusForThisMatch = RS.CalcConfig.Focus.BonusMalusForThisMatch = RS.CalcConfig.Surprise.BonusMalusForThisMatch = -0.6f;
        Assert.True(RS.RiskIsBlocked());
        MatchUIButtonsManager.I.DoRestore(RS);
        Assert.False(MatchUIButtonsManager.I.Risk.interactable);
        float minutes = RS.PlayMinuteSummed();
        TheMatch.I.PlayRisk();
        Assert.Equal(minutes, RS.PlayMinuteSummed());
        Assert.Equal(I18n.T("BUTTON_CONTROL"), MatchUIButtonsManager.I.ControlText.text);
        RS.CalcHasPossession = false;
        MatchUIButtonsManager.I.DoRestore(RS);
        Assert.Equal(I18n.T("BUTTON_TACKLE"), MatchUIButtonsManager.I.RiskText.text);
        RS.CalcConfig.ResetMalus();

        RS.CurrentWinState = WinState.DRAW;

        // the opponent's branches: tired beyond 1.25 x its risk boundary for the score, it marks and controls
        ClubInstanceConfig opp = RS.OppConfig;
        // The boundary 0.4 times 1.25 gives 0.5. A malus of -0.49 stays within it and the AI
        // tackles and risks; -0.51 goes past it and the AI marks and controls.
        opp.RiskBoundaryWhenDraw = 0.4f;
        opp.Pressure.BonusMalusForThisMatch = opp.Focus.BonusMalusForThisMatch = opp.Surprise.BonusMalusForThisMatch = -0.49f;
        Assert.Equal(TheMatch.TypeOfDefence.TACKLE, OpponentAI.Defend(RS));
        Assert.Equal(TheMatch.TypeOfManoeuvre.RISK, OpponentAI.Manoeuvre(RS));
        opp.Pressure.BonusMalusForThisMatch = opp.Focus.BonusMalusForThisMatch = opp.Surprise.BonusMalusForThisMatch = -0.51f;
        Assert.Equal(TheMatch.TypeOfDefence.MARK, OpponentAI.Defend(RS));
        Assert.Equal(TheMatch.TypeOfManoeuvre.CONTROL, OpponentAI.Manoeuvre(RS));
        // When Calc is winning, the opponent uses its losing boundary: 0.9 times 1.25 is 1.125,
        // well past the -0.51 malus, so it tackles again.
        opp.RiskBoundaryWhenLoosing = 0.9f;
        RS.CurrentWinState = WinState.CALC_WINNING;
        Assert.Equal(TheMatch.TypeOfDefence.TACKLE, OpponentAI.Defend(RS));
        RS.CurrentWinState = WinState.DRAW;
        opp.ResetMalus();

        // due cards: their deltas kept within 0..3 when they succeed
        TeamMatchState state = RS.CalcLocalMatchState;
        CardType tackles = CardType.CardTypes["CHAOS_HARD_TACKLES"];
        // Stamina starts at its lowest value and defense at its highest, so the cards' deltas on
        // them hit the bounds.
        state.Chaos = 20;
        state.Stamina = TT.FinNum.Zero;
        state.Defense = TT.FinNum.Three;
        for (int i = 0; i < 3; i++)
            RS.CoachPendingMoves.Add(new TriggerableCoachMove { Card = tackles, GaveOrderAtMinute = RS.PlayMinute() - 5, IsHome = RS.IsCalcHome });
        // A single control choice triggers all three due moves at once, leaving the pending list
        // empty and three cards in the session.
        Click(MatchUIButtonsManager.I.Control);
        Assert.Empty(RS.CoachPendingMoves);
        Assert.Equal(3, RS.CardsPlayedInThisSession.Count);
        Assert.True(state.Chaos > 20);
        Assert.Equal(TT.FinNum.Zero, state.Stamina);
        Assert.Equal(TT.FinNum.Three, state.Defense);
    }

    #endregion
}
