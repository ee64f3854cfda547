/*
 * Maps editor-set names and groups to DeAudio clip data. GetAudioByName returns the first entry
 * whose Name matches exactly, and GetAudioByGroup picks with equal chance among all entries that
 * share the Group.
 */
using System;
using System.Collections.Generic;
using DG.DeAudio;
using UnityEngine;

namespace FootballDrama
{
    public class AudioConfiguration : ScriptableObject
    {
        [Serializable]
        public class NamedAudio
        {
            public string Name;
            public string Group;
            public DeAudioClipData Audio;
        }

        public List<NamedAudio> Audios;

        /// <summary>
        /// Scans the list in order, so with duplicate names the earlier entry wins; returns null
        /// when nothing matches.
        /// </summary>
        public DeAudioClipData GetAudioByName(string name)
        {
            foreach (var audio in Audios)
            {
                if (audio.Name == name) return audio.Audio;
            }
            return null;
        }

        /// One of the group's audios, drawn at random; null when the group has none.
        public DeAudioClipData GetAudioByGroup(string group)
        {
            var inGroup = Audios.FindAll(a => a.Group == group);
            return inGroup.Count == 0 ? null : inGroup[UnityEngine.Random.Range(0, inGroup.Count)].Audio;
        }
    }
}
