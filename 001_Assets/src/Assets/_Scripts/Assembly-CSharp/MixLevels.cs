/*
 * Sets exposed parameters of the master AudioMixer from UI values.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace FootballDrama
{
    public class MixLevels : MonoBehaviour {
        public AudioMixer masterMixer;
        private AudioMixerSnapshot startingSnapshot;
        private AudioMixerSnapshot musicCutoffSnapshot;
        private AudioMixerSnapshot replayCutoffSnapshot;
        public void SetSoundEffectsLevel(float level) {
            masterMixer.SetFloat("Sound Effects Level", level);
        }

        public void SetMusicLevel(float level) {
            masterMixer.SetFloat("Music Level", level);
        }
        
        /// <summary>
        /// Releases only the music parameter so the mixer's snapshot controls it again; the effects
        /// level keeps its last set value.
        /// </summary>
        public void ClearVolume() {
            masterMixer.ClearFloat("Music Level");
        }
    }
}
