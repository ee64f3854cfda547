using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using FootballDrama;
using InputManager;
using MacFrameworks;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The shared boot of the game for the tests: a fresh engine and save folder, the scenes registered, the Intro loaded
/// and run until the start panel shows.
/// </summary>
public static class GameHost
{
    /// <summary>The errors and exceptions the game logged since the last boot</summary>
    public static readonly List<string> Errors = new List<string>();

    static GameHost()
    {
        Application.logMessageReceived += (condition, stackTrace, type) =>
        {
            if (type == LogType.Error || type == LogType.Exception)
                Errors.Add(condition + " " + stackTrace);
        };
    }

    /// <summary>The repository's 001_Assets/src, found as the start finds it</summary>
    public static string ProjectRoot => Program.ProjectRoot();

    static readonly string SaveFolders = Path.Combine(Path.GetTempPath(), "FootballDramaTests");

    public static string NewSaveFolder()
    {
        string folder = Path.Combine(SaveFolders, Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    /// <summary>
    /// Starts the game as a new process would: engine and game statics reset, the save folder given (or a new one),
    /// Intro loaded; <paramref name="beforeStart"/> runs once Intro is composed and before its first Start.
    /// Returns the save folder.
    /// </summary>
    public static string Boot(string saveFolder = null, Action beforeStart = null, bool toStartPanel = true)
    {
        saveFolder = saveFolder ?? NewSaveFolder();
        Application.persistentDataPath = saveFolder; // the reset reloads PlayerPrefs from it
        Engine.Reset();
        FreshStatics();
        Errors.Clear();
        Engine.ProjectRoot = ProjectRoot;
        Application.persistentDataPath = saveFolder;
        MacFrameworksLibrary.MapFrameworkPaths(Assembly.Load("Rewired_OSX"));
        VirtualGamepad.Reset();
        Scenes.RegisterAll();
        SceneManager.LoadScene("Intro");
        Frame();
        beforeStart?.Invoke();
        if (toStartPanel && !RunUntil(StartPanelReady, 40))
            throw new TimeoutException("the start panel did not show; texts: " + string.Join(" | ", VisibleTexts()) + "; errors: " + string.Join("\n", Errors));
        return saveFolder;
    }

    public static bool StartPanelReady()
    {
        return FVManager.I() != null && FVManager.I().FrameworkAndPlayState.IsRunning() && IntroManager.I != null
            && IntroManager.I.StartPanel.alpha >= 1f && InputCollectRemapRaise.I.GetFocused() != null && InputEnabled();
    }

    /// <summary>Runs frames until the condition holds (true) or the simulated seconds pass (false)</summary>
    public static bool RunUntil(Func<bool> condition, float maxSeconds)
    {
        float until = Time.unscaledTime + maxSeconds;
        while (!condition())
        {
            if (Time.unscaledTime >= until || Engine.QuitRequested)
                return false;
            Frame();
        }
        return true;
    }

    /// <summary>One frame as the start runs it: the run loop pumped first (the gamepad's callbacks)</summary>
    public static void Frame() => Program.Frame();

    public static void Run(float seconds) => Program.Run(seconds);

    /// <summary>Presses and releases a keyboard key (Unity key names: "return", "escape", "up", ...), then runs the given seconds</summary>
    public static void Press(string key, float thenRun = 0.5f)
    {
        Input.SetKey(key, true);
        Frame();
        Input.SetKey(key, false);
        Frame();
        Run(thenRun);
    }

    /// <summary>The game's input map (Resources/Rewired/InputMap.json), read once</summary>
    static readonly JsonNode InputMap = JsonNode.Parse(File.ReadAllText(Path.Combine(ProjectRoot, "Assets", "Resources", "Rewired", "InputMap.json")));

    /// <summary>The first keyboard key the input map binds to the action</summary>
    static string Key(InputAction action)
    {
        return (string)InputMap["keyboard"].AsArray().First(entry => (string)entry["action"] == action.ToString())["keys"][0];
    }

    public static void Press(InputAction action, float thenRun = 0.5f)
    {
        Press(Key(action), thenRun);
    }

    public static bool InputEnabled()
    {
        return (bool)typeof(InputCollectRemapRaise).GetField("inputEnabled", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(InputCollectRemapRaise.I);
    }

    public static string Focused()
    {
        Transform focused = InputCollectRemapRaise.I.GetFocused();
        return focused != null ? focused.name : null;
    }

    public static string ActiveScene()
    {
        return SceneManager.GetActiveScene().name;
    }

    /// <summary>The texts a player sees, as the start prints them</summary>
    public static List<string> VisibleTexts() => Program.VisibleTexts();

    public static bool Sees(string text)
    {
        return VisibleTexts().Any(t => t.Contains(text));
    }

    static List<(FieldInfo field, object value)> firstStatics;

    /// <summary>The game's static fields as a new process has them, read when the test assembly loads</summary>
    [ModuleInitializer]
    internal static void TakeFirstStatics()
    {
        if (Directory.Exists(SaveFolders))
            Directory.Delete(SaveFolders, true);
        firstStatics = new List<(FieldInfo, object)>();
        foreach (Type type in typeof(FVManager).Assembly.GetTypes())
        {
            if (type.ContainsGenericParameters)
                continue;
            RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!field.IsLiteral && !field.IsInitOnly)
                    firstStatics.Add((field, field.GetValue(null)));
            }
        }
    }

    /// <summary>The game's static fields back to their first values (an empty collection becomes a new one)</summary>
    static void FreshStatics()
    {
        foreach ((FieldInfo field, object value) in firstStatics)
        {
            bool emptyCollection = value is ICollection collection && collection.Count == 0 && !(value is Array);
            field.SetValue(null, emptyCollection ? Activator.CreateInstance(value.GetType()) : value);
        }
    }
}
