/*
 * Static front for DeAudioManager that resolves sound names through the AudioConfiguration held by
 * FVManager.I().Audios, then plays, stops, fades or crossfades the matching entry or a whole
 * DeAudio group. Name-based calls need FVManager registered and its Audios set, while group calls
 * go straight to DeAudioManager. Fades default to 1.5 seconds. FadeOutAndRestore combines
 * GetVolume, FadeOut and SetVolume so a faded group gets its old volume back.
 */
using DG.DeAudio.Utils;
using System;
using DG.DeAudio;
using DG.Tweening;

namespace FootballDrama
{
    public enum SoundType { REPLAY }

    public static class FVAudioManager
    {
        public const DeAudioGroupId GROUP_AMBIENCE = DeAudioGroupId.Ambient;

        /// <summary>
        /// The enum value's name, e.g. "REPLAY", becomes the key looked up by the string overload.
        /// </summary>
        public static void Play(SoundType sound)
        {
            Play(sound.ToString());
        }

        public static void Stop(SoundType sound)
        {
            Stop(sound.ToString());
        }

        /// <summary>
        /// Tries the name as a group key first and falls back to a lookup by audio name. When both
        /// fail it logs, throws outside Production, and just returns in Production.
        /// </summary>
        public static void Play(string name, bool loop = false)
        {
            var audio = FVManager.I().Audios.GetAudioByGroup(name);
            if (audio == null)
            {
                audio = FVManager.I().Audios.GetAudioByName(name);
            }
            if (audio == null)
            {
                DG.Debugging.Delogger.Log("No audio for", name);
                if (!FVManager.I().Production) throw new Exception("No audio for " + name);
                return;
            }
            var g = DeAudioManager.GetAudioGroup(audio.groupId);
            DeAudioManager.Play(audio, loop: loop);
        }

        public static void FadeIn(string name)
        {
            DeAudioManager.FadeIn(FVManager.I().Audios.GetAudioByName(name), 1.5f);
        }

        public static void FadeIn(DeAudioGroupId group)
        {
            DeAudioManager.FadeIn(group, 1.5f);
        }

        public static void SetVolume(DeAudioGroupId group, float volume)
        {
            DeAudioManager.SetVolume(group, volume);
        }

        public static float GetVolume(DeAudioGroupId group)
        {
            return DeAudioManager.GetAudioGroup(group).volume;
        }

        public static void FadeOutGroup(DeAudioGroupId group)
        {
            FVAudioManager.FadeOut(group, 1.5f);
        }

        /// <summary>
        /// With a callback, the group fades with FadeBehaviour.Stop and the callback runs when the
        /// fade ends. Without one, DeAudioManager's default fade-out settings apply.
        /// </summary>
        public static void FadeOut(DeAudioGroupId group, float duration, Action callback = null)
        {
            if (callback != null)
            {
                DeAudioManager.FadeOut(group, duration, true, FadeBehaviour.Stop, () =>
                {
                    callback();
                });
             
            }
            else
            {
                DeAudioManager.FadeOut(group, duration);
            }
            
        }

        /// <summary>
        /// Looks up by name only, with no group fallback or null check, so the name must match a
        /// configured audio entry.
        /// </summary>
        public static void FadeOut(string name, Action callback = null)
        {
            if (callback != null)
            {
                DeAudioManager.FadeOut(FVManager.I().Audios.GetAudioByName(name).clip, 1.5f, true, FadeBehaviour.Stop, () =>
                {
                    callback();
                });

            }
            else
            {
                DeAudioManager.FadeOut(FVManager.I().Audios.GetAudioByName(name).clip, 1.5f);
            }
        }

        /// <summary>
        /// Reads the group volume before fading so the completion callback can put it back. For
        /// example, a group at 0.8 fades to silence, stops, and is reset to 0.8 for its next play.
        /// </summary>
        public static void FadeOutAndRestore(DeAudioGroupId group, float f)
        {
            var ambVol = FVAudioManager.GetVolume(group);
            FVAudioManager.FadeOut(group, f, () =>
            {
                FVAudioManager.SetVolume(group, ambVol);
            });
        }

        /// <summary>
        /// Crossfades within the audio's own group at its configured volume. Like Stop, it needs a
        /// name that GetAudioByName resolves.
        /// </summary>
        public static void Crossfade(string name, bool loop = false, float duration = 1.5f)
        {
            var audioClip = FVManager.I().Audios.GetAudioByName(name);
            DeAudioManager.Crossfade(audioClip.groupId, audioClip.clip, audioClip.volume, 1, loop, duration);
        }

        public static void Stop(string name)
        {
            var audio = FVManager.I().Audios.GetAudioByName(name);
            DeAudioManager.Stop(audio.clip);
        }
    }
}
