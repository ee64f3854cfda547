// Stands in for Unity's audio (AudioClip, AudioMixer): the mixer state is recorded, nothing sounds.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        internal AudioClip() { }
        /// <summary>Seconds; a blank clip is 0 long.</summary>
        public float length => 0f;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, AudioMixerSnapshot> snapshots = new Dictionary<string, AudioMixerSnapshot>();
        readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();

        /// <summary>The snapshot last transitioned to (stand-in record).</summary>
        public AudioMixerSnapshot currentSnapshot { get; internal set; }

        public bool SetFloat(string name, float value) { floats[name] = value; return true; }
        public bool ClearFloat(string name) => floats.Remove(name);

        /// <summary>The groups whose name contains <paramref name="subPath"/>, the one of that very name (made on first request) first.</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            subPath ??= "";
            if (subPath != "" && !groups.Exists(g => g.name == subPath)) groups.Add(new AudioMixerGroup { name = subPath, audioMixer = this });
            return groups.FindAll(g => g.name.Contains(subPath)).OrderBy(g => g.name != subPath).ToArray();
        }

        /// <summary>A snapshot of that name, made on first request.</summary>
        public AudioMixerSnapshot FindSnapshot(string name)
        {
            if (!snapshots.TryGetValue(name, out AudioMixerSnapshot s))
                snapshots[name] = s = new AudioMixerSnapshot(this) { name = name };
            return s;
        }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; internal set; }
    }

    public class AudioMixerSnapshot : Object
    {
        internal AudioMixerSnapshot(AudioMixer mixer) { audioMixer = mixer; }
        public AudioMixer audioMixer { get; }
        public void TransitionTo(float timeToReach) => audioMixer.currentSnapshot = this;
    }
}
