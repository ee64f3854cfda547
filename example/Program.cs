/*
 * Drives the game as a text console: it finds the project root, sets the save folder, loads the
 * Intro scene, then reads commands from standard input until input ends or the game asks to quit.
 * Every command advances the simulated clock through Frame, which pumps the virtual gamepad before
 * each engine frame. After each command PrintChanges compares the active scene, the visible texts
 * and the focused control with the static fields that hold the last printed state, so only
 * differences appear. Keys are held for two frames and gamepad taps for three, and every command
 * but wait then runs half a second more so the game can react.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using FootballDrama;
using InputManager;
using MacFrameworks;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: the engine's part of the host. Runs the game from its project root on the simulated clock, reads one
/// command a line (a key, a virtual-gamepad control, wait) and prints what the player sees change.
/// </summary>
static class Program
{
    /// <summary>
    /// Each Frame hands this step to Engine.Frame; Run counts how many such frames fit into the
    /// seconds asked for.
    /// </summary>
    const float FrameTime = 1f / 30f;
    /// <summary>
    /// Time run after each command other than wait, so the game's response shows in the next
    /// PrintChanges.
    /// </summary>
    const float AfterCommand = 0.5f;

    /// <summary>
    /// Last printed scene, focus and texts; PrintChanges compares against these and then overwrites
    /// them.
    /// </summary>
    static string scene;
    static string focus;
    static List<string> texts = new List<string>();
    /// <summary>
    /// Handle of the plugged virtual gamepad, 0 when none; pad actions other than plug and unplug
    /// plug one in first when it is 0.
    /// </summary>
    static uint pad;

    /// <summary>The joystick element identifier (a developer tool) opens as a scene: open ElementIdentifier</summary>
    static Program()
    {
        // The static constructor runs before Main, so this scene is registered before
        // Scenes.RegisterAll adds the rest.
        SceneManager.RegisterScene("ElementIdentifier", () => new GameObject("ElementIdentifier").AddComponent<Rewired.Components.ElementIdentifier>());
    }

    static int Main(string[] args)
    {
        string root = ProjectRoot();
        Directory.SetCurrentDirectory(root);
        Engine.ProjectRoot = root;
        // --save DIR sets the save folder, resolved against the working directory after it has
        // become the project root; otherwise saves go under the user's local application data.
        Application.persistentDataPath = args.Length > 1 && args[0] == "--save"
            ? Path.GetFullPath(args[1])
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FootballDrama");
        Directory.CreateDirectory(Application.persistentDataPath);
        MacFrameworksLibrary.MapFrameworkPaths(Assembly.Load("Rewired_OSX"));
        // Unity logging stays off unless FOOTBALL_DRAMA_LOG is exactly "1", so standard output
        // carries only the command transcript.
        Debug.unityLogger.logEnabled = Environment.GetEnvironmentVariable("FOOTBALL_DRAMA_LOG") == "1";

        Scenes.RegisterAll();
        SceneManager.LoadScene("Intro");
        // One second of frames lets the intro settle before the first report.
        Run(1f);
        PrintChanges();

        string line;
        // A quit raised during a command is seen here, after that command's changes have printed.
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are skipped without echo, so a script can
            // carry notes.
            if (line.Length == 0 || line.StartsWith("#"))
                continue;
            Console.WriteLine("> " + line);
            try
            {
                // Empty entries are dropped, so runs of spaces between words do not create empty
                // words.
                Command(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                Console.WriteLine("? " + e.Message);
            }
            PrintChanges();
        }
        if (Engine.QuitRequested)
            Console.WriteLine("The game quit.");
        return 0;
    }

    internal static void Command(string[] words)
    {
        // Any first word that is not one of the four verbs starts a key name; the words are
        // rejoined with single spaces, so a multi-word line reaches Input.SetKey as one name.
        switch (words[0])
        {
            case "wait":
                // Only the given seconds run, with no extra half second; wait 0.5 at the 1/30 step
                // runs about 15 frames.
                Run(Number(words[1]));
                return;
            case "pad":
                Pad(words);
                Run(AfterCommand);
                return;
            case "open":
                SceneManager.LoadScene(words[1]);
                Run(AfterCommand);
                return;
            case "click":
                Click(words[1]);
                Run(AfterCommand);
                return;
            default:
                string key = string.Join(" ", words);
                Input.SetKey(key, true);
                Frame();
                Frame();
                Input.SetKey(key, false);
                Run(AfterCommand);
                return;
        }
    }

    /// <summary>pad plug [SERIAL] | unplug | button N [0|1] | axis N VALUE [hold] | hat DIRECTION [hold] (0 up .. 7, -1 centred); without a value or hold, a tap</summary>
    static void Pad(string[] words)
    {
        switch (words[1])
        {
            case "plug":
                // Plugging replaces the stored handle without unplugging a pad already in; with no
                // serial an empty string is passed.
                pad = VirtualGamepad.PlugIn(serial: words.Length > 2 ? words[2] : "");
                return;
            case "unplug":
                VirtualGamepad.Unplug(pad);
                pad = 0;
                return;
        }
        // Any other action with no pad plugs one in and runs half a second first, so the game sees
        // the device arrive before the input.
        if (pad == 0)
        {
            pad = VirtualGamepad.PlugIn();
            Run(AfterCommand);
        }
        // Parsed before the action is matched, so a line with no third word fails as an index
        // error rather than with the usage message; for hat this is the direction.
        int index = (int)Number(words[2]);
        switch (words[1])
        {
            case "button":
                // With an explicit value the button is set and stays; any non-zero number counts
                // as pressed.
                if (words.Length > 3)
                    VirtualGamepad.SetButton(pad, index, Number(words[3]) != 0);
                else
                    Tap(() => VirtualGamepad.SetButton(pad, index, true), () => VirtualGamepad.SetButton(pad, index, false));
                return;
            case "axis":
                float value = Number(words[3]);
                // Through ||, any word after the value skips the reset to 0 and leaves the axis
                // held; e.g. "pad axis 1 -1 hold" keeps axis 1 at -1.
                Tap(() => VirtualGamepad.SetAxis(pad, index, value), () => words.Length > 4 || VirtualGamepad.SetAxis(pad, index, 0));
                return;
            case "hat":
                // The hat is centred (-1) after the tap unless another word follows the direction.
                Tap(() => VirtualGamepad.SetHat(pad, index), () => words.Length > 3 || VirtualGamepad.SetHat(pad, -1));
                return;
        }
        throw new ArgumentException("pad plug|unplug|button N [0|1]|axis N VALUE|hat DIRECTION");
    }

    /// <summary>Clicks the button of that name on screen, as the mouse does</summary>
    static void Click(string name)
    {
        // GameObject.Find returns active objects only, so a button on an inactive object gives the
        // "No button" error; a found but non-interactable button is ignored without a message.
        GameObject target = GameObject.Find(name);
        Button button = target != null ? target.GetComponent<Button>() : null;
        if (button == null)
            throw new ArgumentException("No button " + name + " on screen");
        if (button.interactable)
            button.onClick.Invoke();
    }

    /// <summary>
    /// Holds the input for three frames; the callbacks return bool so callers can skip the release
    /// with ||.
    /// </summary>
    static void Tap(Func<bool> down, Func<bool> up)
    {
        down();
        Frame();
        Frame();
        Frame();
        up();
    }

    /// <summary>One frame; first the run loop is pumped, as a macOS player's main thread does (the gamepad's callbacks)</summary>
    internal static void Frame()
    {
        VirtualGamepad.Pump();
        Engine.Frame(FrameTime);
    }

    internal static void Run(float seconds)
    {
        // The 1e-4 s slack keeps float rounding from adding a frame: 30 steps of 1/30 can sum to
        // just under 1, and without the slack a 31st frame would run.
        float until = Time.unscaledTime + seconds - 1e-4f;
        while (!Engine.QuitRequested && Time.unscaledTime < until)
            Frame();
    }

    static float Number(string word)
    {
        // Invariant culture so "0.5" parses the same under locales that use a decimal comma.
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    static void PrintChanges()
    {
        string nowScene = SceneManager.GetActiveScene().name;
        if (nowScene != scene)
        {
            scene = nowScene;
            Console.WriteLine("== " + scene);
        }
        List<string> now = VisibleTexts();
        // Removed texts print before added ones; matching is by exact string, so when one of two
        // identical texts disappears nothing prints.
        foreach (string text in texts)
        {
            if (!now.Contains(text))
                Console.WriteLine("  - " + text);
        }
        foreach (string text in now)
        {
            if (!texts.Contains(text))
                Console.WriteLine("  + " + text);
        }
        texts = now;
        // The focused control comes from the single InputCollectRemapRaise instance when one
        // exists; losing focus updates the field but prints nothing.
        Transform focused = InputCollectRemapRaise.I != null ? InputCollectRemapRaise.I.GetFocused() : null;
        string nowFocus = focused != null ? focused.name : null;
        if (nowFocus != focus)
        {
            focus = nowFocus;
            if (focus != null)
                Console.WriteLine("  [" + focus + "]");
        }
    }

    /// <summary>The texts a player sees: active, not empty, not under a transparent canvas group; rich-text tags are not shown</summary>
    internal static List<string> VisibleTexts()
    {
        List<string> visible = new List<string>();
        // Only TextMeshPro and legacy Text carry content; other graphics such as images get null
        // here and are skipped.
        foreach (MaskableGraphic text in UnityEngine.Object.FindObjectsOfType<MaskableGraphic>())
        {
            string content = text is TMP_Text tmp ? tmp.text : text is Text legacy ? legacy.text : null;
            if (content == null || !text.isActiveAndEnabled || Hidden(text.transform))
                continue;
            // Anything between < and > is removed and line breaks print as " / ", so
            // "<b>Play</b>\nNow" becomes "Play / Now".
            string shown = Regex.Replace(content, "<[^>]+>", "").Replace("\n", " / ");
            // Texts of only whitespace are dropped, but the text kept is not trimmed.
            if (shown.Trim().Length > 0)
                visible.Add(shown);
        }
        return visible;
    }

    /// <summary>Under a transparent canvas group</summary>
    internal static bool Hidden(Transform t)
    {
        // Checks the graphic's own transform and then every ancestor; any canvas group at alpha
        // 0.001 or below hides it.
        for (; t != null; t = t.parent)
        {
            CanvasGroup group = t.GetComponent<CanvasGroup>();
            if (group != null && group.alpha <= 0.001f)
                return true;
        }
        return false;
    }

    internal static string ProjectRoot()
    {
        // Tries the working directory first, then the executable's folder, climbing each to the
        // filesystem root; the first 001_Assets/src that holds Assets/Resources wins.
        foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
        {
            for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                string candidate = Path.Combine(dir.FullName, "001_Assets", "src");
                if (Directory.Exists(Path.Combine(candidate, "Assets", "Resources")))
                    return candidate;
            }
        }
        throw new DirectoryNotFoundException("001_Assets/src (the game's project root) not found above " + Directory.GetCurrentDirectory());
    }
}
