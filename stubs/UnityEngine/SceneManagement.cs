// Stands in for Unity's SceneManager: scenes are compositions registered by the game, loaded at the end of the frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        readonly string m_Name;
        internal Scene(string name) { m_Name = name; }
        public string name => m_Name ?? "";
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> compositions = new Dictionary<string, Action>();
        static Scene active;
        static string pending;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Host side: the composition that builds scene <paramref name="name"/> when it loads.</summary>
        public static void RegisterScene(string name, Action compose) => compositions[name] = compose;

        public static Scene GetActiveScene() => active;

        /// <summary>Loads at the end of the current (or next) frame.</summary>
        public static void LoadScene(string sceneName)
        {
            if (sceneName == null || !compositions.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            pending = sceneName;
        }

        /// <summary>Carries out a pending LoadScene; false if there was none.</summary>
        internal static bool RunPendingLoad()
        {
            if (pending == null) return false;
            string name = pending;
            pending = null;
            foreach (GameObject go in Engine.GameObjects.Where(g => g.transform.parent == null && !g.m_DontDestroy).ToArray())
                Engine.DestroyNow(go);
            IDisposable hold = Engine.DeferActivation();
            try { compositions[name](); }
            catch (Exception e) { Debug.LogException(e); }
            finally
            {
                active = new Scene(name);
                hold.Dispose();
            }
            foreach (UnityAction<Scene, LoadSceneMode> handler in sceneLoaded?.GetInvocationList() ?? Array.Empty<Delegate>())
            {
                try { handler(active, LoadSceneMode.Single); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return true;
        }

        internal static void Reset()
        {
            active = default;
            pending = null;
        }
    }
}
