// Stands in for Unity's audio (AudioClip, AudioSource, AudioMixer): what plays and the mixer state are recorded, nothing sounds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        internal AudioClip() { }
        int samples, frequency = 44100;
        /// <summary>Seconds; a blank clip is 0 long.</summary>
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
    }

    public class AudioSource : Behaviour
    {
        double startedAt;
        bool playing;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }

        public bool isPlaying
        {
            get
            {
                if (!playing || clip == null) return false;
                if (loop || Time.unscaledTimeD - startedAt < clip.length) return true;
                playing = false;
                return false;
            }
        }

        public void Play()
        {
            if (clip == null) return;
            playing = true;
            startedAt = Time.unscaledTimeD;
        }
        public void Stop() => playing = false;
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
        public bool GetFloat(string name, out float value) => floats.TryGetValue(name, out value);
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
