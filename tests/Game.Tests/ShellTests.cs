/*
 * Drives the game's shell the way a player does, through GameHost: boot into a save folder, press
 * input actions with simulated time after each, then check the active scene, input context,
 * focused control, visible texts and the save file read back as JSON. The helpers cover three
 * jobs: reading the save, building a game saved one step in, and capturing standard output, where
 * link opening and achievement messages appear. Many tests boot the same folder a second time to
 * check what survives a new launch. The "Game" collection keeps these tests from running in
 * parallel with other tests in that collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using FootballDrama;
using InputManager;
using MacFrameworks;
using OL;
using Steamworks;
using UnityEngine;
using Xunit;

/// <summary>The start, the shell's scenes, input, settings, saves and achievements, each run as the player runs it.</summary>
[Collection("Game")]
public class ShellTests
{
    /// <summary>
    /// The save always has this one file name inside the folder that GameHost.Boot returns.
    /// </summary>
    static string SaveFile(string folder) => Path.Combine(folder, "FootballDrama.es3");

    /// <summary>
    /// Parses the file again on each call, so each read shows what is on disk at that moment; it
    /// throws if the file is missing or is not valid JSON.
    /// </summary>
    static JsonObject Save(string folder) => JsonNode.Parse(File.ReadAllText(SaveFile(folder))).AsObject();

    /// <summary>
    /// Each saved key holds an object whose "value" carries the data; the step is stored by name,
    /// e.g. "THEME".
    /// </summary>
    static string SavedStep(string folder) => (string)Save(folder)["currentStoryStep.Step"]["value"];

    /// <summary>A new game, then the end of its first step as the dialogue ends it: a game saved at THEME</summary>
    static string GameSavedAtTheme()
    {
        // Pressing FIRE on the focused NewGame and running 4 seconds reaches the Dialogues scene
        // at CAT_DIALOGUE.
        string folder = GameHost.Boot();
        GameHost.Press(InputAction.FIRE, 4);
        // Ending that step moves the story to THEME and writes the save; the one-second run lets
        // the scene change begin.
        PlotManager.EndCurrentSetNextStoryStepAndChangeScene();
        GameHost.Run(1);
        return folder;
    }

    /// <summary>
    /// Used as the failure message: scene, input context, focused control in brackets, visible
    /// texts joined by " | ", then any logged errors.
    /// </summary>
    static string State() => GameHost.ActiveScene() + " " + InputCollectRemapRaise.I.GetCurrentContext() + " [" + GameHost.Focused() + "] "
        + string.Join(" | ", GameHost.VisibleTexts()) + " " + string.Join("\n", GameHost.Errors);

    /// <summary>
    /// On failure the message is the State string, so a wrong focus shows the whole screen.
    /// </summary>
    static void Focus(string name) => Assert.True(GameHost.Focused() == name, State());

    /// <summary>
    /// Always returns true, so inside a RunUntil predicate "!Pressed(...)" is false after pressing;
    /// the predicate then presses FIRE on each poll until the text it waits for appears.
    /// </summary>
    static bool Pressed(InputAction action, float thenRun)
    {
        GameHost.Press(action, thenRun);
        return true;
    }

    /// <summary>
    /// Runs 0.3 seconds after each action, so one press moves focus one step before the next press.
    /// </summary>
    static void Press(params InputAction[] actions)
    {
        foreach (InputAction action in actions)
            GameHost.Press(action, 0.3f);
    }

    /// <summary>
    /// Named like System.Console, which is why the class is fully qualified inside.
    /// </summary>
    static string Console(Action act)
    {
        // The writer in use is kept so the finally block can put it back even if act throws, and
        // later tests keep normal output.
        TextWriter was = System.Console.Out;
        StringWriter output = new StringWriter();
        System.Console.SetOut(output);
        try
        {
            act();
        }
        finally
        {
            System.Console.SetOut(was);
        }
        // Returns all text written while act ran, e.g. an "OpenURL ..." line from a button.
        return output.ToString();
    }

    [Fact]
    public void Boot_SetupLogosAndHeadphoneNoteLeadToTheStartPanel()
    {
        // Booting without going to the start panel lets the test watch the logos and the headphone
        // note.
        GameHost.Boot(toStartPanel: false);
        Assert.True(GameHost.RunUntil(() => FVManager.I().FrameworkAndPlayState.IsRunning(), 2));
        Assert.True(IntroManager.I.LogosPanel.gameObject.activeSelf);
        // While the logos show, no text is visible.
        Assert.Empty(GameHost.VisibleTexts());

        // Once the headphone note is fully shown, the logos are gone and "New game" is already
        // visible, but input is still disabled.
        Assert.True(GameHost.RunUntil(() => IntroManager.I.UseEarphoneCanvas.alpha >= 1, 6));
        Assert.False(IntroManager.I.LogosPanel.gameObject.activeSelf);
        Assert.True(GameHost.Sees("New game"));
        Assert.False(GameHost.InputEnabled());

        // When the panel is ready the note has faded back to zero and focus starts on NewGame.
        Assert.True(GameHost.RunUntil(GameHost.StartPanelReady, 7));
        Assert.Equal(0, IntroManager.I.UseEarphoneCanvas.alpha);
        Focus("NewGame");
        // With no save, Continue cannot be chosen.
        Assert.False(IntroManager.I.ContinueButton.interactable);
        Assert.Equal("Intro", GameHost.ActiveScene());
        Assert.Empty(GameHost.Errors);
    }

    [Fact]
    public void Language_ChosenFromTheStartPanelIsSavedAndSwitchesTextsAndDialogues()
    {
        string folder = GameHost.Boot();
        // Two DOWN presses from NewGame pass SingleMatch and reach Language.
        Press(InputAction.DOWN, InputAction.DOWN);
        Focus("Language");
        // FIRE opens the language list in the LANGUAGE context with English focused.
        GameHost.Press(InputAction.FIRE, 1);
        Assert.Equal(InputContext.LANGUAGE, InputCollectRemapRaise.I.GetCurrentContext());
        Focus("LANGUAGE_EN");
        Assert.True(GameHost.Sees("Italiano"));

        // RIGHT moves to Italian and FIRE picks it; the texts switch, the context returns to INTRO
        // and the choice is already saved under "LANG".
        Press(InputAction.RIGHT, InputAction.FIRE);
        Assert.Equal("IT", I18n.CurrentLanguage);
        Assert.True(GameHost.Sees("Nuova partita"));
        Assert.False(GameHost.Sees("New game"));
        Assert.Equal(InputContext.INTRO, InputCollectRemapRaise.I.GetCurrentContext());
        Assert.Equal("IT", (string)Save(folder)["LANG"]["value"]);

        // Booting the same folder reads the language back, and the dialogues use it too.
        GameHost.Boot(folder);
        Assert.True(GameHost.Sees("Nuova partita"));
        GameHost.Press(InputAction.FIRE, 4);
        Assert.True(GameHost.Sees("La Gatta"));
        // Dialogue lines advance only on FIRE, so the predicate presses it on each poll until the
        // line shows, within a limit of 10.
        Assert.True(GameHost.RunUntil(() => GameHost.Sees("Calchester, una domenica grigia.") || !Pressed(InputAction.FIRE, 1), 10));
    }

    [Fact]
    public void NewGame_GoesToTheFirstStepsSceneAndDeletesTheOldSaveAfterAWarning()
    {
        string folder = GameHost.Boot();
        GameHost.Press(InputAction.FIRE, 4);
        Assert.Equal("Dialogues", GameHost.ActiveScene());
        Assert.Equal(StoryStepConfig.StepName.CAT_DIALOGUE, FVManager.I().CurrentStoryStep.Step);
        // Ending the first step saves the game, which creates the AtChampionshipWeek key.
        PlotManager.EndCurrentSetNextStoryStepAndChangeScene();
        GameHost.Run(1);
        Assert.True(Save(folder).ContainsKey("AtChampionshipWeek"));

        // With a save on disk, Continue is enabled, and FIRE on NewGame opens a warning in the
        // WARNING context with Cancel focused.
        GameHost.Boot(folder);
        Assert.True(IntroManager.I.ContinueButton.interactable);
        GameHost.Press(InputAction.FIRE, 1);
        Assert.Equal(InputContext.WARNING, InputCollectRemapRaise.I.GetCurrentContext());
        Focus("Cancel");
        Assert.True(GameHost.Sees("A new game deletes the saved one. Are you sure?"));
        // CANCEL closes the warning and focus returns to NewGame in the Intro scene.
        GameHost.Press(InputAction.CANCEL, 1);
        Assert.Equal(InputContext.INTRO, InputCollectRemapRaise.I.GetCurrentContext());
        Focus("NewGame");
        Assert.Equal("Intro", GameHost.ActiveScene());

        // FIRE opens the warning again and DOWN moves to Sure.
        Press(InputAction.FIRE, InputAction.DOWN);
        Focus("Sure");
        GameHost.Press(InputAction.FIRE, 4);
        Assert.Equal("Dialogues", GameHost.ActiveScene());
        // Confirming deletes the old save, so the key is gone once the new game starts at
        // CAT_DIALOGUE.
        Assert.False(Save(folder).ContainsKey("AtChampionshipWeek"));
        Assert.Equal(StoryStepConfig.StepName.CAT_DIALOGUE, FVManager.I().CurrentStoryStep.Step);
    }

    [Fact]
    public void Saving_AtEveryStepWithTheIconAndOnQuit_IsReadBackByContinue()
    {
        string folder = GameHost.Boot();
        GameHost.Press(InputAction.FIRE, 4);
        PlotManager.EndCurrentSetNextStoryStepAndChangeScene();
        // Half a second after a step ends, the save icon is showing and the file already holds
        // THEME and week 1.
        GameHost.Run(0.5f);
        Assert.True(SaveCanvasManager.I.SaveIcon.gameObject.activeSelf);
        Assert.Equal("THEME", SavedStep(folder));
        Assert.Equal(1, (int)Save(folder)["AtChampionshipWeek"]["value"]);
        Assert.Equal("Dialogues", GameHost.ActiveScene());
        // After 6 more seconds the Theme scene is loaded and the icon is hidden again.
        GameHost.Run(6);
        Assert.Equal("Theme", GameHost.ActiveScene());
        Assert.False(SaveCanvasManager.I.SaveIcon.gameObject.activeSelf);

        // FIRE on the Theme scene moves to MEET_PRESIDENT and saves it.
        GameHost.Press(InputAction.FIRE, 7);
        Assert.Equal("MEET_PRESIDENT", SavedStep(folder));
        Assert.Equal("Dialogues", GameHost.ActiveScene());
        // Kept to check after reload that the same fixtures are read back.
        var fixtures = FVManager.I().AllFixtures;
        FVManager.I().AutoSpeedUp = true;
        // Quitting also saves, so AutoSpeedUp, set just before, is in the file.
        Application.Quit();
        Assert.True(Engine.QuitRequested);
        Assert.True((bool)Save(folder)["AutoSpeedUp"]["value"]);

        GameHost.Boot(folder);
        Assert.True(FVManager.I().AutoSpeedUp);
        // With a save, DOWN from NewGame reaches Continue.
        Press(InputAction.DOWN);
        GameHost.Press(InputAction.FIRE, 3);
        Assert.Equal(StoryStepConfig.StepName.MEET_PRESIDENT, FVManager.I().CurrentStoryStep.Step);
        // Fixtures are flattened to "home-visitor" strings in order, so every week and every match
        // must come back in the same order.
        Assert.Equal(fixtures.SelectMany(w => w).Select(m => m[0] + "-" + m[1]), FVManager.I().AllFixtures.SelectMany(w => w).Select(m => m[0] + "-" + m[1]));
        Assert.Equal("Dialogues", GameHost.ActiveScene());
        // Continue first shows the story state, with focus on CloseStoryState.
        Assert.True(GameHost.RunUntil(() => GameHost.Sees("Week 1"), 3));
        Assert.Equal(InputContext.STORY_STATE, InputCollectRemapRaise.I.GetCurrentContext());
        Focus("CloseStoryState");
    }

    [Fact]
    public void Continue_ShowsTheStoryStateWithWeekResultsAndStandingsThenTheStepsScene()
    {
        string folder = GameSavedAtTheme();
        GameHost.Boot(folder);
        Press(InputAction.DOWN);
        Focus("Continue");
        GameHost.Press(InputAction.FIRE, 3);
        Assert.Equal(InputContext.STORY_STATE, InputCollectRemapRaise.I.GetCurrentContext());
        Focus("CloseStoryState");
        Assert.True(GameHost.Sees("Week 1") && GameHost.Sees("18") && GameHost.Sees("Close"));
        Assert.True(GameHost.Sees(FVManager.I().Rocco.DescribeCurrentTrait()));

        // Two UP presses from Close reach the Week1 button, and FIRE opens the results in the
        // RESULTS context.
        Press(InputAction.UP, InputAction.UP);
        Focus("Week1");
        Press(InputAction.FIRE);
        Assert.Equal(InputContext.RESULTS, InputCollectRemapRaise.I.GetCurrentContext());
        // AllFixtures is indexed by week, then match, and entry 0 is the home club; the first
        // match of week one must show its home club's name.
        string home = ClubInstance.ClubInstances[FVManager.I().AllFixtures[0][0][0]].DisplayName;
        Assert.True(GameHost.Sees(home));
        // RIGHT moves the results to week 2, and FIRE then opens the standings from "1. " to "10.
        // ".
        Press(InputAction.RIGHT);
        Assert.True(GameHost.Sees("Week 2"));
        Press(InputAction.FIRE);
        Assert.Equal(InputContext.STANDINGS, InputCollectRemapRaise.I.GetCurrentContext());
        Assert.True(GameHost.Sees("1. ") && GameHost.Sees("10. "));
        // One more FIRE and a CANCEL lead back to the story state with the standings closed.
        Press(InputAction.FIRE);
        GameHost.Press(InputAction.CANCEL, 1);
        Assert.Equal(InputContext.STORY_STATE, InputCollectRemapRaise.I.GetCurrentContext());
        Assert.False(GameHost.Sees("Standings"));

        // Four DOWN presses return to Close; closing loads the Theme scene of the saved step.
        Press(InputAction.DOWN, InputAction.DOWN, InputAction.DOWN, InputAction.DOWN);
        Focus("CloseStoryState");
        GameHost.Press(InputAction.FIRE, 2);
        Assert.Equal("Theme", GameHost.ActiveScene());
        Assert.True(GameHost.Sees("FOOTBALL DRAMA"));
    }

    [Fact]
    public void SingleMatch_GivesRoccoTwoCardsAndOpensTheMatch()
    {
        GameHost.Boot();
        // Cards are counted as the sum over Rocco's inventory, so two more of any kind pass.
        int cards = FVManager.I().Rocco.CardInventory.Values.Sum();
        Press(InputAction.DOWN);
        Focus("SingleMatch");
        // A single match skips the story: no current step, and the MatchReport scene loads.
        GameHost.Press(InputAction.FIRE, 2);
        Assert.Equal("MatchReport", GameHost.ActiveScene());
        Assert.True(FVManager.I().SingleMatch);
        Assert.Equal(cards + 2, FVManager.I().Rocco.CardInventory.Values.Sum());
        Assert.Null(FVManager.I().CurrentStoryStep);
    }

    [Fact]
    public void Settings_VolumeResolutionSpeedUpCommandsAboutLinksAndClose()
    {
        GameHost.Boot();
        // OPTIONS opens settings, pauses play and focuses Info.
        GameHost.Press(InputAction.OPTIONS, 1);
        Assert.Equal(InputContext.SETTINGS, InputCollectRemapRaise.I.GetCurrentContext());
        Focus("Info");
        Assert.True(GameHost.Sees("Volume") && GameHost.Sees("Full screen"));
        Assert.True(FVManager.I().FrameworkAndPlayState.IsPaused());

        // Three UP presses from Info reach VideoResolution; RIGHT selects the first entry of
        // Screen.resolutions.
        Press(InputAction.UP, InputAction.UP, InputAction.UP);
        Focus("VideoResolution");
        Press(InputAction.RIGHT);
        Resolution first = Screen.resolutions[0];
        Assert.True(GameHost.Sees(first.width + " x " + first.height));
        // Two DOWN presses and FIRE apply it, leaving the screen at that width and not full
        // screen.
        Press(InputAction.DOWN, InputAction.DOWN, InputAction.FIRE);
        Assert.Equal(first.width, Screen.width);
        Assert.False(Screen.fullScreen);

        Press(InputAction.UP, InputAction.UP, InputAction.UP, InputAction.UP);
        Focus("Volume");
        // Two LEFT presses leave the volume at 0.8 in both the audio manager and the stored
        // reference, checked to three decimals.
        Press(InputAction.LEFT, InputAction.LEFT);
        Assert.Equal(0.8f, DG.DeAudio.DeAudioManager.globalVolume, 3);
        Assert.Equal(0.8f, FVManager.I().ReferenceMasterAudioVolume, 3);

        // Six DOWN presses from Volume reach SpeedUp, and FIRE turns it on with its label changed.
        for (int i = 0; i < 6; i++)
            Press(InputAction.DOWN);
        Focus("SpeedUp");
        Press(InputAction.FIRE);
        Assert.True(FVManager.I().AutoSpeedUp);
        Assert.True(GameHost.Sees("Auto speed up: on"));

        // DOWN and FIRE open the commands list; CANCEL returns to settings with focus kept on
        // Commands.
        Press(InputAction.DOWN, InputAction.FIRE);
        Assert.Equal(InputContext.COMMANDS, InputCollectRemapRaise.I.GetCurrentContext());
        Assert.True(GameHost.Sees("Control") && GameHost.Sees("Risk"));
        Press(InputAction.CANCEL);
        Assert.Equal(InputContext.SETTINGS, InputCollectRemapRaise.I.GetCurrentContext());
        Focus("Commands");

        // Two UP presses from Commands reach Info; FIRE opens the info panel and FIRE again closes
        // it.
        Press(InputAction.UP, InputAction.UP, InputAction.FIRE);
        Assert.Equal(InputContext.INFO, InputCollectRemapRaise.I.GetCurrentContext());
        Assert.True(GameHost.Sees("Football Drama v. 1.0"));
        Press(InputAction.FIRE);
        Focus("Info");

        // Four DOWN presses reach MoreGames; opening a link only prints an OpenURL line here,
        // which Console captures.
        Press(InputAction.DOWN, InputAction.DOWN, InputAction.DOWN, InputAction.DOWN);
        Focus("MoreGames");
        Assert.Contains("OpenURL https://www.studio.example/games/", Console(() => Press(InputAction.FIRE)));
        // The Review button is hidden, so DoReview is called directly to check the link it prints.
        Assert.False(SettingsManager.I.transform.Find("SettingsPanel/Review").gameObject.activeSelf);
        Assert.Contains("store.steampowered.com/app/876190", Console(SettingsManager.I.DoReview));

        // OPTIONS again closes settings, returns to INTRO with focus on NewGame and resumes play.
        GameHost.Press(InputAction.OPTIONS, 1);
        Assert.Equal(InputContext.INTRO, InputCollectRemapRaise.I.GetCurrentContext());
        Focus("NewGame");
        Assert.False(GameHost.Sees("Volume"));
        Assert.True(FVManager.I().FrameworkAndPlayState.IsRunning());
    }

    [Fact]
    public void Settings_RestartBuildsTheIntroAgainAndQuitEndsTheGame()
    {
        string folder = GameHost.Boot();
        // Kept to check that Restart builds a new instance.
        FVManager first = FVManager.I();
        GameHost.Press(InputAction.OPTIONS, 1);
        // Three DOWN presses from Info reach Restart.
        Press(InputAction.DOWN, InputAction.DOWN, InputAction.DOWN);
        Focus("Restart");
        GameHost.Press(InputAction.FIRE, 1);
        Assert.True(GameHost.RunUntil(GameHost.StartPanelReady, 15));
        // Restart makes a new instance while leaving exactly one input object in the scenes.
        Assert.NotSame(first, FVManager.I());
        Assert.Single(UnityEngine.Object.FindObjectsOfType<InputCollectRemapRaise>());

        GameHost.Press(InputAction.OPTIONS, 1);
        // Five DOWN presses from Info reach Quit.
        Press(InputAction.DOWN, InputAction.DOWN, InputAction.DOWN, InputAction.DOWN, InputAction.DOWN);
        Focus("Quit");
        GameHost.Press(InputAction.FIRE);
        Assert.True(Engine.QuitRequested);

        // quitting before any game leaves no game to continue
        GameHost.Boot(folder);
        Assert.False(IntroManager.I.ContinueButton.interactable);
    }

    [Fact]
    public void Achievements_UnlockThroughSteamWithTheirPopUpOnce()
    {
        string folder = GameHost.Boot();
        // The pop-up and its console message come only after time runs.
        AchievementManager.I.UnlockAchievement("IChing");
        Assert.Contains("Achievement 'IChing' unlocked!", Console(() => GameHost.Run(0.5f)));
        // GetAchievement returns whether the call worked and gives the unlocked flag.
        Assert.True(SteamUserStats.GetAchievement("IChing", out bool achieved) && achieved);
        Assert.True(GameHost.Sees("I Ching") && GameHost.Sees("Consult the Book of Changes."));
        Assert.True(OuterCanvasesManager.I.ImageFX.isPlaying);
        // The achievement URL names the unlocked achievement as both active and selected.
        Assert.Contains("active=IChing&selected=IChing", OuterCanvasesManager.LatestAchievementURL);
        // The pop-up is gone after 6 seconds.
        GameHost.Run(6);
        Assert.False(GameHost.Sees("I Ching"));

        GameHost.Boot(folder); // the next launch
        // An achievement already unlocked on an earlier launch shows no pop-up again.
        AchievementManager.I.UnlockAchievement("IChing");
        GameHost.Run(0.5f);
        Assert.False(GameHost.Sees("I Ching"));
    }

    [Fact]
    public void FreeVersion_OffersTheFreeButtonsAndStopsTheStoryAtTheFirstMatch()
    {
        // The callback runs before the start panel is built, so the free buttons replace Single
        // match.
        GameHost.Boot(beforeStart: () => FVManager.I().IsFreeVersion = true);
        Assert.False(GameHost.Sees("Single match"));
        Assert.True(GameHost.Sees("Buy") && GameHost.Sees("New game"), string.Join(" | ", GameHost.VisibleTexts()));
        // Two DOWN presses from the first button reach BuyFull, whose FIRE prints an OpenURL line.
        Press(InputAction.DOWN, InputAction.DOWN);
        Focus("BuyFull");
        Assert.Contains("OpenURL https://apps.apple.com/", Console(() => Press(InputAction.FIRE)));

        // One UP from BuyFull reaches NewGameSingle.
        Press(InputAction.UP);
        Focus("NewGameSingle");
        GameHost.Press(InputAction.FIRE, 4);
        Assert.Equal("Dialogues", GameHost.ActiveScene());
        // Jumps straight to the match step and runs it; ending it gives POST_MATCH, yet the free
        // version then goes back to the Intro scene.
        FVManager.I().SetStoryStep(StoryStepConfig.StepName.MATCH);
        FVManager.I().CurrentStoryStep.Run();
        PlotManager.EndCurrentSetNextStoryStepAndChangeScene();
        Assert.Equal(StoryStepConfig.StepName.POST_MATCH, FVManager.I().CurrentStoryStep.Step);
        GameHost.Run(2);
        Assert.Equal("Intro", GameHost.ActiveScene());
    }

    [Fact]
    public void Gamepad_NavigatesPressesAndRumblesThroughTheVirtualDevice()
    {
        GameHost.Boot();
        // The returned id names this pad in every later call.
        uint pad = VirtualGamepad.PlugIn();
        GameHost.Run(0.5f);
        // Holds each input for 0.1 seconds, then releases it and runs 0.3 seconds, so each tap
        // counts as one press.
        void Tap(Func<bool> down, Func<bool> up)
        {
            down();
            GameHost.Run(0.1f);
            up();
            GameHost.Run(0.3f);
        }
        // Hat value 4 moves focus from NewGame down to SingleMatch; axis 1 at +1 moves down, at -1
        // up.
        Tap(() => VirtualGamepad.SetHat(pad, 4), () => VirtualGamepad.SetHat(pad, -1));
        Focus("SingleMatch");
        Tap(() => VirtualGamepad.SetAxis(pad, 1, 1), () => VirtualGamepad.SetAxis(pad, 1, 0));
        Focus("Language");
        Tap(() => VirtualGamepad.SetAxis(pad, 1, -1), () => VirtualGamepad.SetAxis(pad, 1, 0));
        Focus("SingleMatch");
        // Button 7 opens settings and button 1 leaves them, with focus back on SingleMatch.
        Tap(() => VirtualGamepad.SetButton(pad, 7, true), () => VirtualGamepad.SetButton(pad, 7, false));
        Assert.Equal(InputContext.SETTINGS, InputCollectRemapRaise.I.GetCurrentContext());
        Tap(() => VirtualGamepad.SetButton(pad, 1, true), () => VirtualGamepad.SetButton(pad, 1, false));
        Assert.Equal(InputContext.INTRO, InputCollectRemapRaise.I.GetCurrentContext());
        Focus("SingleMatch");

        // A medium impact plays force feedback on the pad and it stops within half a second.
        PlatformHapticManager.I.TriggerImpactMedium();
        GameHost.Run(0.05f);
        Assert.True(VirtualGamepad.ForceFeedback(pad).Playing);
        GameHost.Run(0.5f);
        Assert.False(VirtualGamepad.ForceFeedback(pad).Playing);

        // Button 0 confirms SingleMatch, which opens the MatchReport scene.
        Tap(() => VirtualGamepad.SetButton(pad, 0, true), () => VirtualGamepad.SetButton(pad, 0, false));
        GameHost.Run(2);
        Assert.Equal("MatchReport", GameHost.ActiveScene());
    }

    [Fact]
    public void ElementIdentifier_OpenedByTheStartShowsThePadItsHeldValuesAndTheNextPad()
    {
        GameHost.Boot(toStartPanel: false);
        // Runs each console command through Program.Command, split on spaces, then returns all
        // visible texts joined with no separator.
        string Text(params string[] commands)
        {
            foreach (string command in commands)
                Program.Command(command.Split(' '));
            return string.Join("", GameHost.VisibleTexts());
        }
        // Plugs a pad, opens the ElementIdentifier screen, then presses and holds inputs so their
        // values stay on screen.
        string text = Text("pad plug", "open ElementIdentifier", "pad button 2 1", "pad axis 0 -1 hold", "pad hat 4 hold");
        // Each expected line is followed by " / " in the joined text.
        foreach (string line in new[] { "1 connected devices:", "Product Name = Virtual Gamepad", "Vendor Id = 4617", "Product Id = 1",
            "Axis Count = 4", "Button Count = 12", "Hat Count = 1", "Stick 0 Axis X: = -65535", "Stick 0 Hat 0 = 18000", "Buttons  = 2" })
            Assert.Contains(line + " / ", text);
        // After a second pad is plugged, the "=" command shows the "Current OSX device 1:" line.
        Assert.Contains("Current OSX device 1:", Text("pad plug S2", "="));
        Assert.Contains("1 connected devices:", Text("pad unplug"));
    }

    [Fact]
    public void PostMatch_ShowsTheResultAndTheWeekThenGoesOnToThePress()
    {
        string folder = GameSavedAtTheme();
        // Forces the match step and sets Calchester's week-one match to 3-1; FillUpThisWeekMatches
        // fills the rest of that week.
        FVManager fvm = FVManager.I();
        fvm.SetStoryStep(StoryStepConfig.StepName.MATCH);
        fvm.CurrentStoryStep.Run();
        ClubInstance.ClubName[] calcMatch = fvm.AllFixtures[0].First(m => m.Contains(ClubInstance.ClubName.Calchester_Assembled));
        // Index 0 of a fixture is home and index 1 the visitors, as the match needs.
        fvm.LatestCompletedCalcMatch = new Match { HomeID = calcMatch[0], VisitorsID = calcMatch[1], HomeScore = 3, VisitorsScore = 1 };
        ChampionshipGenerator.FillUpThisWeekMatches();
        PlotManager.EndCurrentSetNextStoryStepAndChangeScene();
        GameHost.Run(7);
        Assert.Equal("PostMatch", GameHost.ActiveScene());
        Assert.True(GameHost.Sees(fvm.LatestCompletedCalcMatch.Result()));
        Assert.True(GameHost.Sees("3 - 1"));
        // Cast flattens the two-dimensional array, so exactly 5 played matches across all weeks
        // means only that week is filled.
        Assert.Equal(5, fvm.PlayedMatches.Cast<Match>().Count(m => m != null));
        GameHost.Run(1);

        // RIGHT shows week 2; LEFT comes back and UP reaches GoToStandings.
        Press(InputAction.RIGHT);
        Assert.True(GameHost.Sees("Week 2"));
        Press(InputAction.LEFT, InputAction.UP);
        Focus("GoToStandings");
        Press(InputAction.FIRE);
        // The standings now show a 3-point entry from the 3-1 result.
        Assert.True(GameHost.Sees("Standings") && GameHost.Sees(" 3 pt"));
        Press(InputAction.DOWN);
        Focus("Continue");
        // Continue saves the next step, PRESS_MEETING, and opens its dialogue.
        GameHost.Press(InputAction.FIRE, 7);
        Assert.Equal("PRESS_MEETING", SavedStep(folder));
        Assert.Equal("Dialogues", GameHost.ActiveScene());
    }

    [Fact]
    public void ErrorPaths_NoSaveDamagedSaveAndMissingKey()
    {
        string folder = GameHost.Boot();
        // With no save, DOWN from NewGame skips Continue and lands on SingleMatch.
        Assert.False(LocalAndCloudSaveLoad.I.ExistsSavedGame());
        Press(InputAction.DOWN);
        Focus("SingleMatch");

        // A damaged save leaves the boot showing nothing, with a JsonReaderException logged.
        File.WriteAllText(SaveFile(folder), "{ not json");
        GameHost.Boot(folder, toStartPanel: false);
        GameHost.Run(12);
        Assert.Empty(GameHost.VisibleTexts());
        Assert.Contains(GameHost.Errors, e => e.Contains("JsonReaderException"));

        // A save without PlayedMatches fails on Continue with a missing-key error, stays in Intro
        // and disables Continue.
        folder = GameSavedAtTheme();
        JsonObject save = Save(folder);
        save.Remove("PlayedMatches");
        File.WriteAllText(SaveFile(folder), save.ToJsonString());
        GameHost.Boot(folder);
        Press(InputAction.DOWN);
        GameHost.Press(InputAction.FIRE, 3);
        Assert.Contains(GameHost.Errors, e => e.Contains("Key \"PlayedMatches\" was not found"));
        Assert.Equal("Intro", GameHost.ActiveScene());
        Assert.False(IntroManager.I.ContinueButton.interactable);
    }

    [Fact]
    public void ConsoleSave_RestoresAWeekHalfPlayedWithEachResultInItsFixture()
    {
        GameHost.Boot();
        FVManager fv = FVManager.I();
        fv.SetStoryStep(StoryStepConfig.StepName.THEME);
        // These two static settings send saves to an in-memory data field; the finally block
        // resets both so other tests use files again.
        LocalAndCloudSaveLoad.EmulateSwitch = true;
        LocalAndCloudSaveLoad.dataField = new DataManager.SavedDataField();
        try
        {
            ClubInstance.ClubName[] fixture = fv.AllFixtures[0][3];
            // PlayedMatches is indexed by week and match, so the result goes into the same slot as
            // fixture 3 of week one.
            fv.PlayedMatches[0, 3] = new Match { HomeID = fixture[0], VisitorsID = fixture[1], HomeScore = 2 };
            LocalAndCloudSaveLoad.I.SaveState();
            // Cleared so that RestoreState must build the array again.
            fv.PlayedMatches = null;
            LocalAndCloudSaveLoad.I.RestoreState();
            // Unplayed slots come back null and the result returns to its own slot.
            Assert.Null(fv.PlayedMatches[0, 0]);
            Assert.Equal(2, fv.PlayedMatches[0, 3].HomeScore);
        }
        finally
        {
            LocalAndCloudSaveLoad.EmulateSwitch = false;
            LocalAndCloudSaveLoad.dataField = null;
        }
    }
}
