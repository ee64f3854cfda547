// Stands in for DeAudio (Demigiant): audio groups, volumes and the clips that play, kept as data; fades run through DOTween.
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Audio;

namespace DG.DeAudio
{
    public enum DeAudioGroupId { Music, FX, Ambient, UI, Custom0, Custom3 = 7, Custom4 }

    public enum FadeBehaviour { Stop }

    [Serializable]
    public class DeAudioClipData
    {
        public DeAudioGroupId groupId;
        public AudioClip clip;
        public float volume = 1;
        public bool loop;

        public DeAudioSource Play()
        {
            return DeAudioManager.Play(this);
        }
    }

    public class DeAudioSource
    {
        public readonly AudioClip clip;
        public readonly bool loop;
        public readonly float pitch;
        public float volume;
        readonly float startTime;
        internal bool stopped;

        internal DeAudioSource(AudioClip clip, float volume, float pitch, bool loop)
        {
            this.clip = clip;
            this.volume = volume;
            this.pitch = pitch;
            this.loop = loop;
            startTime = Time.unscaledTime;
        }

        /// <summary>
        /// The end is judged from clip.length in unscaled seconds with pitch ignored, unlike a real
        /// AudioSource, which at pitch 2 finishes the clip in half that time.
        /// </summary>
        public bool isPlaying => !stopped && (loop || Time.unscaledTime - startTime < clip.length);
    }

    public class DeAudioGroup
    {
        public readonly DeAudioGroupId id;
        public float volume = 1;
        public readonly List<DeAudioSource> sources = new List<DeAudioSource>();
        internal AudioMixerGroup mixerGroup;

        internal DeAudioGroup(DeAudioGroupId id)
        {
            this.id = id;
        }

        public void FadeTo(float to, float duration = 1.5f, bool ignoreTimeScale = true, TweenCallback onComplete = null)
        {
            DOTween.Kill(this);
            DOTween.To(() => volume, v => volume = v, to, duration).SetTarget(this).SetUpdate(ignoreTimeScale).OnComplete(onComplete);
        }

        internal DeAudioSource Play(AudioClip clip, float volume, float pitch, bool loop)
        {
            sources.RemoveAll(s => !s.isPlaying);
            var source = new DeAudioSource(clip, volume, pitch, loop);
            sources.Add(source);
            return source;
        }

        internal void Stop(Predicate<DeAudioSource> match)
        {
            foreach (var s in sources.FindAll(match))
            {
                DOTween.Kill(s);
                s.stopped = true;
            }
            sources.RemoveAll(match);
        }
    }

    public class DeAudioManager : MonoBehaviour
    {
        static readonly Dictionary<DeAudioGroupId, DeAudioGroup> groups = new Dictionary<DeAudioGroupId, DeAudioGroup>();
        static AudioMixer mixer;
        static DeAudioManager I;

        public static float globalVolume = 1;

        static DeAudioManager()
        {
            Engine.OnReset += () =>
            {
                Clear();
                globalVolume = 1;
            };
        }

        void Awake()
        {
            if (I == null)
                I = this;
        }

        void OnDestroy()
        {
            if (I != this)
                return;
            I = null;
            Clear();
        }

        static void Clear()
        {
            foreach (var g in groups.Values)
            {
                DOTween.Kill(g);
                g.Stop(s => true);
            }
            groups.Clear();
        }

        public static DeAudioGroup GetAudioGroup(DeAudioGroupId groupId)
        {
            if (!groups.TryGetValue(groupId, out var g))
                groups[groupId] = g = new DeAudioGroup(groupId);
            return g;
        }

        public static AudioMixerGroup GetMixerGroup(DeAudioGroupId groupId)
        {
            var g = GetAudioGroup(groupId);
            if (g.mixerGroup == null)
            {
                if (mixer == null)
                    mixer = new AudioMixer { name = "DeAudioMixer" };
                g.mixerGroup = mixer.FindMatchingGroups(groupId.ToString())[0];
            }
            return g.mixerGroup;
        }

        public static DeAudioSource Play(DeAudioClipData clipData, float? volume = null, float? pitch = null, bool? loop = null)
        {
            if (clipData == null || clipData.clip == null)
                return null;
            return GetAudioGroup(clipData.groupId).Play(clipData.clip, volume ?? clipData.volume, pitch ?? 1, loop ?? clipData.loop);
        }

        public static void Stop(DeAudioGroupId groupId)
        {
            GetAudioGroup(groupId).Stop(s => true);
        }

        public static void Stop(AudioClip clip)
        {
            foreach (var g in groups.Values)
                g.Stop(s => s.clip == clip);
        }

        public static void SetVolume(DeAudioGroupId groupId, float volume)
        {
            var g = GetAudioGroup(groupId);
            DOTween.Kill(g);
            g.volume = volume;
        }

        public static void FadeIn(DeAudioGroupId groupId, float duration = 1.5f, bool ignoreTimeScale = true, TweenCallback onComplete = null)
        {
            GetAudioGroup(groupId).FadeTo(1, duration, ignoreTimeScale, onComplete);
        }

        public static void FadeIn(DeAudioClipData clipData, float duration = 1.5f, bool ignoreTimeScale = true, TweenCallback onComplete = null)
        {
            var s = Play(clipData, 0);
            if (s != null)
                FadeSource(s, clipData.volume, duration, ignoreTimeScale, onComplete);
        }

        public static void FadeTo(DeAudioGroupId groupId, float to, float duration = 1.5f, bool ignoreTimeScale = true, TweenCallback onComplete = null)
        {
            GetAudioGroup(groupId).FadeTo(to, duration, ignoreTimeScale, onComplete);
        }

        /// <summary>
        /// onCompleteBehaviour is ignored in this stub: the group's sources are always stopped when
        /// the fade ends, whereas DeAudio acts on that value to decide what happens to them.
        /// </summary>
        public static void FadeOut(DeAudioGroupId groupId, float duration = 1.5f, bool ignoreTimeScale = true, FadeBehaviour onCompleteBehaviour = FadeBehaviour.Stop, TweenCallback onComplete = null)
        {
            var g = GetAudioGroup(groupId);
            g.FadeTo(0, duration, ignoreTimeScale, () =>
            {
                g.Stop(s => true);
                onComplete?.Invoke();
            });
        }

        /// <summary>
        /// Here too, and in both Crossfade overloads, onCompleteBehaviour is ignored, and each
        /// faded source is simply marked stopped when its fade ends.
        /// </summary>
        public static void FadeOut(AudioClip clip, float duration = 1.5f, bool ignoreTimeScale = true, FadeBehaviour onCompleteBehaviour = FadeBehaviour.Stop, TweenCallback onComplete = null)
        {
            var playing = new List<DeAudioSource>();
            foreach (var g in groups.Values)
                playing.AddRange(g.sources.FindAll(s => s.clip == clip && s.isPlaying));
            FadeOutSources(playing, duration, ignoreTimeScale, onComplete);
        }

        public static DeAudioSource Crossfade(DeAudioGroupId groupId, AudioClip clip, float volume = 1, float pitch = 1, bool loop = false, float fadeDuration = 1.5f, bool ignoreTimeScale = true, FadeBehaviour onCompleteBehaviour = FadeBehaviour.Stop, TweenCallback onComplete = null)
        {
            var g = GetAudioGroup(groupId);
            FadeOutSources(g.sources.FindAll(s => s.isPlaying), fadeDuration, ignoreTimeScale, null);
            if (clip == null)
                return null;
            var source = g.Play(clip, 0, pitch, loop);
            FadeSource(source, volume, fadeDuration, ignoreTimeScale, onComplete);
            return source;
        }

        public static DeAudioSource Crossfade(DeAudioClipData clipData, float fadeDuration = 1.5f, bool ignoreTimeScale = true, FadeBehaviour onCompleteBehaviour = FadeBehaviour.Stop, TweenCallback onComplete = null)
        {
            return Crossfade(clipData.groupId, clipData.clip, clipData.volume, 1, clipData.loop, fadeDuration, ignoreTimeScale, onCompleteBehaviour, onComplete);
        }

        static void FadeOutSources(List<DeAudioSource> playing, float duration, bool ignoreTimeScale, TweenCallback onComplete)
        {
            if (playing.Count == 0)
            {
                if (onComplete != null)
                    DOVirtual.DelayedCall(duration, onComplete, ignoreTimeScale);
                return;
            }
            for (int i = 0; i < playing.Count; i++)
            {
                var s = playing[i];
                FadeSource(s, 0, duration, ignoreTimeScale, () =>
                {
                    s.stopped = true;
                    if (s == playing[playing.Count - 1])
                        onComplete?.Invoke();
                });
            }
        }

        static void FadeSource(DeAudioSource s, float to, float duration, bool ignoreTimeScale, TweenCallback onComplete)
        {
            DOTween.Kill(s);
            DOTween.To(() => s.volume, v => s.volume = v, to, duration).SetTarget(s).SetUpdate(ignoreTimeScale).OnComplete(onComplete);
        }
    }
}

namespace DG.DeAudio.Utils
{
    internal static class DeAudioUtilsNamespace { }
}

namespace DeAudio.SaveData
{
    internal static class DeAudioSaveDataNamespace { }
}
