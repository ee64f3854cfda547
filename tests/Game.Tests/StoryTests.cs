/*
 * Drives the game through GameHost to check the story. Each job test boots the game, seeds state,
 * sets and runs a story step on FVManager and loads its scene. It then presses input actions,
 * waits for texts on screen and asserts what the dialogue left on the characters. The PlotManager
 * tests play no scene: they call Next in a chain, with experiences, week and standings seeded, and
 * check each step PlotManager picks. Every wait goes through Until, so a timeout reports the scene
 * and the visible texts. The Game collection keeps these tests from running in parallel with each
 * other, since they share one game state.
 */
using System;
using System.Linq;
using FootballDrama;
using InputManager;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Step = FootballDrama.StoryStepConfig.StepName;

/// <summary>Story and dialogue: each job through the Dialogues and PlotEvents scenes, then PlotManager's branches.</summary>
[Collection("Game")]
public class StoryTests
{
    #region Helpers

    /// <summary>
    /// Every helper and test reaches the shared game state through this accessor, so whatever one
    /// step writes is what the next step and the asserts read.
    /// </summary>
    static FVManager FV => FVManager.I();

    /// <summary>
    /// RunUntil returns false when the time runs out. The exception then adds the active scene and
    /// every visible text, so a failed wait shows where the game stopped.
    /// </summary>
    static void Until(Func<bool> condition, float seconds, string what)
    {
        if (!GameHost.RunUntil(condition, seconds))
            throw new TimeoutException(what + "; scene " + GameHost.ActiveScene() + "; texts: " + string.Join(" | ", GameHost.VisibleTexts()));
    }

    static void See(string text, float seconds = 15)
    {
        // Fails with the quoted text when it does not appear within the time given, which is 15 by
        // default.
        Until(() => GameHost.Sees(text), seconds, "'" + text + "' not seen");
    }

    /// <summary>Waits until the dialogue takes a click (its balloon or its choices shown), then presses the keys</summary>
    static void Answer(params InputAction[] keys)
    {
        // A click only counts when input is on and no node is still being displayed. The UI must
        // also be listening for a simple or a choice click, or a special layout (zoom or choice
        // layout) must be open, since those take their clicks themselves.
        Until(() => GameHost.InputEnabled() && !DialogueUIManager.I.DisplayingNode &&
                    (DialogueUIManager.I.WhichClick() == DialogueUIHelper.WhichClicksToListen.SIMPLE_CLICK ||
                     DialogueUIManager.I.WhichClick() == DialogueUIHelper.WhichClicksToListen.CHOICE_CLICK ||
                     SpecialLayoutManager.I.SpecialLayoutActive), 15, "the dialogue waits for no click");
        // Keys are pressed in the given order, so DOWN, FIRE moves off the first choice and
        // confirms the second.
        foreach (InputAction key in keys)
            GameHost.Press(key, 0.3f);
    }

    /// <summary>Presses FIRE on each line until the text shows</summary>
    static void FireUntil(string text, int lines = 10)
    {
        // Presses at most `lines` times and stops early once the text is visible. The final See
        // turns a text that never came into a timeout with the screen's contents.
        for (int i = 0; i < lines && !GameHost.Sees(text); i++)
        {
            Answer(InputAction.FIRE);
            GameHost.Run(1);
        }
        See(text, 5);
    }

    /// <summary>Boots and opens the Dialogues scene on a story step, after the setup given</summary>
    static void Play(Step step, Action setup = null)
    {
        // Setup runs after Boot and before the step is set and run, so whatever it seeds (a match,
        // a love state, inventory items) is in place when the step and its dialogue read it.
        GameHost.Boot();
        setup?.Invoke();
        FV.SetStoryStep(step);
        FV.CurrentStoryStep.Run();
        SceneManager.LoadScene("Dialogues");
        Func<bool> started = () => DialogueManager.I != null && DialogueManager.I.CurrentDialogue != null && DialogueManager.I.CurrentDialogue.currentNode != null;
        // Some dialogues first show a badge whose focused button is CloseIntroduction. FIRE is
        // pressed only in that case, because pressing it once a node has started would advance the
        // dialogue instead.
        Until(() => started() || GameHost.InputEnabled() && GameHost.Focused() == "CloseIntroduction", 20, "the badge of " + step);
        if (!started())
            GameHost.Press(InputAction.FIRE);
        Until(started, 20, "the first node of " + step);
    }

    /// <summary>
    /// Clicks through line by line until `last` is visible. At a choice it presses the given keys,
    /// or FIRE when none are given, which takes the focused option. The final FIRE closes the last
    /// line, so the dialogue's end runs.
    /// </summary>
    static void PlayToEnd(Step step, Action setup, string last, params InputAction[] choice)
    {
        Play(step, setup);
        while (!GameHost.Sees(last))
        {
            bool choosing = DialogueUIManager.I.WhichClick() == DialogueUIHelper.WhichClicksToListen.CHOICE_CLICK && choice.Length > 0;
            Answer(choosing ? choice : new[] { InputAction.FIRE });
            GameHost.Run(1);
        }
        Answer(InputAction.FIRE);
    }

    static string TextOf(string name)
    {
        // Returns the text of the first TMP_Text whose GameObject has this name, or null when none
        // is found.
        return UnityEngine.Object.FindObjectsOfType<TMP_Text>().FirstOrDefault(t => t.name == name)?.text;
    }

    /// <summary>Ends the step as if played and lets PlotManager choose the next one</summary>
    static Step Next(Step from)
    {
        // Plays a step without its scene: sets it, runs it, ends it and asks PlotManager for the
        // next. It returns the step PlotManager made current, so chained calls walk the plot one
        // step at a time from the seeded state.
        FV.SetStoryStep(from);
        FV.CurrentStoryStep.Run();
        FV.CurrentStoryStep.End();
        PlotManager.SetNextStoryStep(false);
        return FV.CurrentStoryStep.Step;
    }

    static void Experienced(params Step[] steps)
    {
        // The tests use this to mark steps as already lived before asking PlotManager for the next
        // step.
        foreach (Step step in steps)
            FV.Rocco.MoveToExperiences(step);
    }

    /// <summary>
    /// Nine early steps. The Splatter test seeds only the first five, INTRO through
    /// LADY_DESCRIBE_STATE.
    /// </summary>
    static readonly Step[] Fillers = { Step.INTRO, Step.MEET_LADY, Step.MEET_SILVIO, Step.WHAT_IS_FOOTBALL, Step.LADY_DESCRIBE_STATE, Step.ROCCOS_STORY, Step.PASOLINI, Step.MEMORABLE_MATCHES, Step.SPLATTER_CALL };

    /// <summary>The first weeks played: Calchester wins (first) or loses (last) each match, the others draw</summary>
    static void Standings(bool calchesterWins, int weeks)
    {
        // Fills PlayedMatches for weeks 0 to weeks-1 from AllFixtures. Every match without
        // Calchester is a 1-1 draw.
        for (int w = 0; w < weeks; w++)
        {
            for (int m = 0; m < FV.AllFixtures[w].Count; m++)
            {
                var teams = FV.AllFixtures[w][m];
                var match = new Match { HomeID = teams[0], VisitorsID = teams[1], HomeScore = 1, VisitorsScore = 1 };
                if (teams.Contains(ClubInstance.ClubName.Calchester_Assembled))
                {
                    bool home = teams[0] == ClubInstance.ClubName.Calchester_Assembled;
                    // The 3-0 is given to whichever side should win. For example, Calchester away
                    // with calchesterWins true: home is false, false != true gives HomeScore 0,
                    // and VisitorsScore becomes 3. Losing at home gives 0-3 the same way.
                    match.HomeScore = home == calchesterWins ? 3 : 0;
                    match.VisitorsScore = 3 - match.HomeScore;
                }
                FV.PlayedMatches[w, m] = match;
            }
        }
    }

    #endregion

    #region Jobs

    /// <summary>
    /// A first FIRE from boot starts a new game on CAT_DIALOGUE. The test then goes through the
    /// badge, a full-screen text, a speaker's balloon and a choice. The choice's Chaos point must
    /// reach Rocco's trait once the Theme scene loads.
    /// </summary>
    [Fact]
    public void NewGame_PlaysTheCatDialogue_BadgeBalloonsChoice_ThenTheTheme()
    {
        GameHost.Boot();
        GameHost.Press(InputAction.FIRE);
        Until(() => GameHost.ActiveScene() == "Dialogues", 5, "the Dialogues scene");
        Assert.Equal(Step.CAT_DIALOGUE, FV.CurrentStoryStep.Step);

        See("The Cat");
        See("The stadium has an old guardian, and she talks.");
        Until(() => GameHost.InputEnabled() && GameHost.Focused() == "CloseIntroduction", 10, "the badge's close");
        GameHost.Press(InputAction.FIRE);
        See("Calchester, a grey Sunday. Rocco has just signed as the new coach.");
        Assert.Equal("Calchester, a grey Sunday. Rocco has just signed as the new coach.", TextOf("FullScreenText"));
        See("So you are the new coach.");
        Assert.True(GameHost.Sees("Rocco"));

        FireUntil("Tell me, coach: why football?");
        Answer(InputAction.FIRE);
        See("To win. Whatever it takes.");
        // The second option gives Chaos +1. After confirming, the other option must be gone from
        // the screen.
        Answer(InputAction.DOWN, InputAction.FIRE);
        See("Chaos +1");
        See("Winning. Careful: the game keeps its own accounts.");
        Assert.False(GameHost.Sees("For the beauty of the game."));

        Answer(InputAction.FIRE);
        Until(() => GameHost.ActiveScene() == "Theme", 10, "the Theme scene");
        Assert.Equal(Step.THEME, FV.CurrentStoryStep.Step);
        Assert.Equal(1, FV.Rocco.Chaos);
        Assert.Equal("A chaotic coach", FV.Rocco.DescribeCurrentTrait());
    }

    /// <summary>
    /// A zoom layout opens on one line and must close before the promise choice. Two DOWNs pick the
    /// third answer, which sets the president's expectations to CHAMPIONS, and the end moves the
    /// plot to MEET_LADY.
    /// </summary>
    [Fact]
    public void MeetPresident_ZoomLayout_ThenThePromiseSetsHisExpectations()
    {
        Play(Step.MEET_PRESIDENT);
        FireUntil("Our supporters are tired of losing.");
        Until(() => TextOf("ZoomInText") == "Then we will give them something to sing about.", 15, "the zoom layout");
        Assert.True(SpecialLayoutManager.I.SpecialLayoutActive);
        FireUntil("What do you promise me for this season?");
        Until(() => !SpecialLayoutManager.I.SpecialLayoutActive, 5, "the zoom closed");
        FireUntil("We will win the championship!");
        Answer(InputAction.DOWN, InputAction.DOWN, InputAction.FIRE);
        See("Champions! I will hold you to that, coach.");
        Answer(InputAction.FIRE);
        GameHost.Run(1);
        Assert.Equal(President.ChampionshipExpectations.CHAMPIONS, FV.Boris.Expectations);
        Assert.Equal(Step.MEET_LADY, FV.CurrentStoryStep.Step);
    }

    [Fact]
    public void PressMeeting_FullScreenText_AndConsequenceChoiceLayout()
    {
        // The seeded 3-1 home win is what the press text reports as goal difference +2 (3 minus
        // 1).
        Play(Step.PRESS_MEETING, () => FV.LatestCompletedCalcMatch = new Match { HomeID = ClubInstance.ClubName.Calchester_Assembled, VisitorsID = ClubInstance.ClubName.FC_Bollywood, HomeScore = 3, VisitorsScore = 1 });
        See("Press room, week 1.");
        Assert.StartsWith("Press room, week 1. Calchester is number", TextOf("FullScreenText"));
        FireUntil("A victory, goal difference +2!");
        FireUntil("Answer us, coach!");
        See("Ask the referee, not me!");
        Assert.True(GameHost.Sees("We play for the supporters."));
        Answer(InputAction.DOWN, InputAction.FIRE);
        See("Chaos +1");
        // After the choice the consequence layout must close before the dialogue goes on.
        Until(() => !SpecialLayoutManager.I.SpecialLayoutActive, 5, "the choice layout closed");
        FireUntil("Thank you, coach. See you next week.");
        Answer(InputAction.FIRE);
        GameHost.Run(1);
        Assert.Equal(1, FV.Rocco.Chaos);
        Assert.Equal(Step.POST_PRESS_MEETING, FV.CurrentStoryStep.Step);
    }

    [Fact]
    public void DialogueVariables_ChangeTheNpcs()
    {
        // The second option at the first meeting sets the lady's love state and her relationship
        // with the coach.
        PlayToEnd(Step.MEET_LADY, null, "Oh, a charmer.", InputAction.DOWN, InputAction.FIRE);
        GameHost.Run(1);
        Assert.Equal(Lady.LoveState.SEDUCTION, FV.Monica.Love);
        Assert.Equal(OL.TT.RelativeFinNum.One, FV.Monica.RelationshipWithCoach);

        // the lady's setup call picks the dialogue's branch
        Play(Step.LADY_DESCRIBE_STATE, () => FV.Monica.Love = Lady.LoveState.SEDUCTION);
        FireUntil("And I talk about you, coach. Only good things.");

        // the president's setup call shows the option of a coach whose cards worked
        Play(Step.MATCH_MEET_THE_PRESIDENT_BAD, () => FV.LatestCompletedCalcMatch = new Match { NumberOfCalcCardsPlayedSuccess = 1 });
        FireUntil("My moves worked: the team is responding.");

        // The two seeded games have goal deltas +3 and -2. The dialogue must name the +3 game as
        // the best and the -2 game as the worst.
        Play(Step.MEMORABLE_MATCHES, () => MemorableMatchesManager.ClassifiedMatches.AddRange(new[]
        {
            new ClassifiedGame { Result = "Calchester 3 - Legio 0", GoalDelta = 3 }, new ClassifiedGame { Result = "Calchester 0 - Ptg 2", GoalDelta = -2 }
        }));
        FireUntil("The worst: Calchester 0 - Ptg 2.");
        Assert.True(GameHost.Sees("The best day: Calchester 3 - Legio 0."));

        PlayToEnd(Step.SPLATTER_CALL, null, "Think about it, coach.", InputAction.FIRE);
        Assert.Contains(CardsConfig.InventoryItem.RECORDING_CALL, FV.Rocco.Inventory);
        // The item must also show in the dialogue's inventory, as an active object named after it.
        Assert.True(OL.TT.Search(DialogueUIElements.I.InventoryRoot, "RECORDING_CALL", true).gameObject.activeSelf);

        // Ending the fixed-match dialogue must record Rocco's intention to question, which the
        // plot later reads to offer EVENT_BRING_SPLATTER_DOWN.
        PlayToEnd(Step.POST_MATCH_FIXED_CAT_DIALOGUE, null, "Then go and see the journalist.", InputAction.FIRE);
        Assert.True(FV.Rocco.DoesIntendToQuestion(Step.EVENT_BRING_SPLATTER_DOWN));
    }

    [Theory]
    [InlineData(true, "Federation president Splatter arrested", CoachBase.BringDownSplatterResult.BRING_DOWN_SPLATTER_SUCCEEDED)]
    [InlineData(false, "The accusations against Splatter collapse.", CoachBase.BringDownSplatterResult.BRING_DOWN_SPLATTER_FAILED)]
    public void BringingSplatterDown_DependsOnTheProof(bool proof, string news, CoachBase.BringDownSplatterResult result)
    {
        // Proof means both the recording and the bet receipt are in the inventory. With neither of
        // them the news is the collapse, and the result is FAILED.
        Play(Step.EVENT_BRING_SPLATTER_DOWN_RESULT, () =>
        {
            if (proof)
                FV.Rocco.Inventory.AddRange(new[] { CardsConfig.InventoryItem.RECORDING_CALL, CardsConfig.InventoryItem.SPLATTER_BET_RECEIPT });
        });
        FireUntil(news);
        Assert.Equal(result, FV.Rocco.BringDownSplatter);
    }

    [Fact]
    public void DialogueEnd_ChoosesTheNextStep_AndLoadsItsScene()
    {
        // With four fillers already lived, ending the good president meeting must lead to
        // LADY_DESCRIBE_STATE and week 2, and reload Dialogues with the town talk. The I Ching
        // step then leads to MATCH and the MatchReport scene.
        PlayToEnd(Step.MATCH_MEET_THE_PRESIDENT_GOOD, () => Experienced(Step.INTRO, Step.MEET_LADY, Step.MEET_SILVIO, Step.WHAT_IS_FOOTBALL),
            "Thank you, president.");
        Until(() => FV.CurrentStoryStep.Step == Step.LADY_DESCRIBE_STATE, 5, "the next step");
        Assert.Equal(2, FV.AtChampionshipWeek);
        See("Town talk", 20);
        Assert.Equal("Dialogues", GameHost.ActiveScene());

        PlayToEnd(Step.CONSULT_ICHING, null, "Hexagram");
        Until(() => GameHost.ActiveScene() == "MatchReport", 10, "the match");
        Assert.Equal(Step.MATCH, FV.CurrentStoryStep.Step);
    }

    [Fact]
    public void GameOver_ShowsTheEnding_ThenTheRestartMenu()
    {
        // The ending loads PlotEvents with the season summary. Three FIRE presses pass the song
        // screens and reach the restart menu, where the focus starts on Quit.
        PlayToEnd(Step.GAME_OVER_FINISHED_CHAMPIONSHIP_SIMPLE, null, "See you next season, president.");
        Until(() => GameHost.ActiveScene() == "PlotEvents", 5, "the PlotEvents scene");
        See("Game over");
        Assert.True(GameHost.Sees("Season over") && GameHost.Sees("Week 1, Calchester at place"));
        Until(GameHost.InputEnabled, 5, "the input");
        GameHost.Press(InputAction.FIRE, 1);
        See("Listen to the song");
        GameHost.Press(InputAction.FIRE, 1);
        See("Oh Calchester, grey and proud");
        GameHost.Press(InputAction.FIRE, 1);
        See("Play again");
        Assert.Equal("Quit", GameHost.Focused());
        // DOWN moves the focus off Quit before FIRE. The Intro must load with no current story
        // step left.
        GameHost.Press(InputAction.DOWN, 1);
        GameHost.Press(InputAction.FIRE, 2);
        Until(() => GameHost.ActiveScene() == "Intro", 5, "the Intro");
        Until(GameHost.StartPanelReady, 40, "the start panel");
        Assert.Null(FV.CurrentStoryStep);
    }

    [Fact]
    public void ContinuedGame_ShowsTheStoryStateFirst_AndSettingsPauseTheDialogue()
    {
        GameHost.Boot();
        // With ShowIntro set, the story state panel comes first, and no node starts until its
        // close button is pressed.
        StoryStateManager.ShowIntro = true;
        FV.SetStoryStep(Step.MEET_LADY);
        FV.CurrentStoryStep.Run();
        SceneManager.LoadScene("Dialogues");
        See("Week 1 - The club's bar, and its owner.");
        Until(() => GameHost.InputEnabled() && GameHost.Focused() == StoryStateManager.I.CloseButton.name, 5, "the story state's close");
        Assert.Null(DialogueManager.I.CurrentDialogue.currentNode);
        GameHost.Press(InputAction.FIRE);
        See("You must be the new coach.", 20);

        // OPTIONS during the dialogue switches input to the settings context. CANCEL must return
        // to the dialogue context, and the dialogue must still advance.
        Answer(InputAction.OPTIONS);
        Assert.Equal(InputContext.SETTINGS, InputCollectRemapRaise.I.GetCurrentContext());
        GameHost.Press(InputAction.CANCEL, 1);
        Assert.Equal(InputContext.DIALOGUE, InputCollectRemapRaise.I.GetCurrentContext());
        FireUntil("Rocco. Nice to meet you.");
    }

    [Fact]
    public void Italian_DialogueAndTitles()
    {
        GameHost.Boot();
        // The language is set before the step runs, so both the title and the lines must come out
        // in Italian.
        IntroManager.I.SetDefaultLanguage("IT");
        GameHost.Run(1);
        FV.SetStoryStep(Step.MEET_SILVIO);
        FV.CurrentStoryStep.Run();
        SceneManager.LoadScene("Dialogues");
        See("Il Commissario");
        See("Sono Silvio, il capo della polizia.", 20);
        Assert.True(GameHost.Sees("Commissario Silvio"));
    }

    #endregion

    #region PlotManager

    /// <summary>
    /// With only INTRO lived, each Next must give the next forced step in this order. The week
    /// stays 1 until the first president meeting.
    /// </summary>
    [Fact]
    public void ForcedSteps_FromTheIntroToTheFirstPresidentMeeting()
    {
        GameHost.Boot();
        var expected = new[] { Step.CAT_DIALOGUE, Step.THEME, Step.MEET_PRESIDENT, Step.MEET_LADY, Step.MEET_SILVIO, Step.WHAT_IS_FOOTBALL, Step.MATCH,
            Step.POST_MATCH, Step.PRESS_MEETING, Step.POST_PRESS_MEETING };
        Step step = Step.INTRO;
        Experienced(Step.INTRO);
        foreach (Step next in expected)
            Assert.Equal(next, step = Next(step));
        Assert.Equal(Step.MATCH_MEET_THE_PRESIDENT_GOOD, Next(step));
        Assert.Equal(1, FV.AtChampionshipWeek);

        // week 2: the meeting moves the week on, an even early week adds the coach drama
        Assert.Equal(Step.LADY_DESCRIBE_STATE, Next(Step.MATCH_MEET_THE_PRESIDENT_GOOD));
        Assert.Equal(2, FV.AtChampionshipWeek);
        Assert.Equal(Step.MATCH, Next(Step.LADY_DESCRIBE_STATE));
        // In week 2 the step after MATCH must be COACH_DRAMA.
        Assert.Equal(Step.COACH_DRAMA, Next(Step.MATCH));
    }

    /// <summary>
    /// Week 5 with five won weeks seeded. PlotManager may put CONSULT_ICHING first, without
    /// changing the week. Either way the next step must be MATCH, with the week moved on to 6.
    /// </summary>
    [Fact]
    public void AGoodResultInMidSeason_JumpsAWeek()
    {
        GameHost.Boot();
        Experienced(Fillers);
        FV.AtChampionshipWeek = 5;
        Standings(true, 5);
        Step next = Next(Step.POST_PRESS_MEETING);
        if (next == Step.CONSULT_ICHING)
        {
            Assert.Equal(5, FV.AtChampionshipWeek);
            next = Next(Step.CONSULT_ICHING);
        }
        Assert.Equal(Step.MATCH, next);
        Assert.Equal(6, FV.AtChampionshipWeek);
    }

    [Fact]
    public void PlotTurns_TheSplatterAffair()
    {
        GameHost.Boot();
        Experienced(Fillers.Take(5).ToArray());
        FV.AtChampionshipWeek = 8;
        // A bad meeting in week 8 opens the Splatter affair and moves the week to 9. The affair's
        // steps then follow in a fixed chain.
        Assert.Equal(Step.SPLATTER_CALL, Next(Step.MATCH_MEET_THE_PRESIDENT_BAD));
        Assert.Equal(9, FV.AtChampionshipWeek);
        Assert.Equal(Step.SILVIO_DEAL, Next(Step.SPLATTER_CALL));
        Assert.Equal(Step.PRE_MATCH_JOURNO_MEETING, Next(Step.SILVIO_DEAL));
        Assert.Equal(Step.MATCH, Next(Step.PRE_MATCH_JOURNO_MEETING));

        // A 0-2 home loss after the call must lead to the fixed-match dialogue and record that
        // Splatter gained from it.
        FV.LatestCompletedCalcMatch = new Match { HomeID = ClubInstance.ClubName.Calchester_Assembled, VisitorsID = ClubInstance.ClubName.Barcina_Carthaginiensis, HomeScore = 0, VisitorsScore = 2 };
        Assert.Equal(Step.POST_MATCH_FIXED_CAT_DIALOGUE, Next(Step.MATCH_MEET_THE_PRESIDENT_BAD));
        Assert.Equal(FifaPresident.FixedMatchResult.LOST_SPLATTER_GAINED, FV.Splatter.FixedMatchOutcome);
        // Once the coach intends to question, the bad meeting must lead to the bring-down event
        // and then to its result.
        FV.Rocco.IntendsToQuestion.Add(Step.EVENT_BRING_SPLATTER_DOWN);
        Assert.Equal(Step.EVENT_BRING_SPLATTER_DOWN, Next(Step.MATCH_MEET_THE_PRESIDENT_BAD));
        Assert.Equal(Step.EVENT_BRING_SPLATTER_DOWN_RESULT, Next(Step.EVENT_BRING_SPLATTER_DOWN));
    }

    [Theory]
    [InlineData(true, Step.GAME_OVER_WON_CHAMPIONSHIP_SIMPLE)]
    [InlineData(false, Step.GAME_OVER_FINISHED_CHAMPIONSHIP_SIMPLE)]
    public void Endings_AtTheLastWeek(bool first, Step ending)
    {
        GameHost.Boot();
        // Week 18 with eighteen weeks seeded: all wins must give the won ending, all losses the
        // finished one. Only the won ending goes on to the celebration.
        FV.AtChampionshipWeek = 18;
        Standings(first, 18);
        Assert.Equal(ending, Next(Step.POST_PRESS_MEETING));
        if (first)
            Assert.Equal(Step.GAME_OVER_WON_CHAMPIONSHIP_CELEBRATE, Next(Step.GAME_OVER_WON_CHAMPIONSHIP_SIMPLE));

        // an early end: the week would pass the 18th
        FV.Rocco.Experiences.Clear();
        // With the experiences cleared, the good meeting must lead to the same ending, and the
        // week must stay at 18.
        Assert.Equal(ending, Next(Step.MATCH_MEET_THE_PRESIDENT_GOOD));
        Assert.Equal(18, FV.AtChampionshipWeek);
    }

    [Fact]
    public void Endings_FiredAndResigned()
    {
        GameHost.Boot();
        // A firing meeting must end the game at once.
        Assert.Equal(Step.GAME_OVER_SIMPLY_GOT_AXED, Next(Step.MATCH_MEET_THE_PRESIDENT_FIRED));
        FV.AtChampionshipWeek = 10;
        FV.Rocco.BringDownSplatter = CoachBase.BringDownSplatterResult.BRING_DOWN_SPLATTER_FAILED;
        // A failed bring-down by week 10 must make the coach resign. With it reset and ten lost
        // weeks, the next step must be the firing meeting.
        Assert.Equal(Step.GAME_OVER_RESIGNED_BY_SPLATTER, Next(Step.POST_PRESS_MEETING));
        FV.Rocco.BringDownSplatter = CoachBase.BringDownSplatterResult.NONE;
        Standings(false, 10);
        Assert.Equal(Step.MATCH_MEET_THE_PRESIDENT_FIRED, Next(Step.POST_PRESS_MEETING));
    }

    #endregion
}
