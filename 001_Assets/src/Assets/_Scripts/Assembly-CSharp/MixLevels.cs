using UnityEngine;
using UnityEngine.Audio;

namespace FootballDrama
{
    public class MixLevels : MonoBehaviour {
        public AudioMixer masterMixer;
        private AudioMixerSnapshot startingSnapshot;
        private AudioMixerSnapshot musicCutoffSnapshot;
        private AudioMixerSnapshot replayCutoffSnapshot;
        public void SetSoundEffectsLevel(float setSoundEffectsLevel) {
            masterMixer.SetFloat("Sound Effects Level", setSoundEffectsLevel);
        }

        public void SetMusicLevel(float SetMusicLevel) {
            masterMixer.SetFloat("Music Level", SetMusicLevel);
        }
        
        public void ClearVolume() {
            masterMixer.ClearFloat("Music Level");
        }
    }
}
