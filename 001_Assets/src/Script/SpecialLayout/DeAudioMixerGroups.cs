using DG.DeAudio;

namespace FootballDrama
{
    // the audio groups whose mixer the special layouts turn to their snapshots
    public static class DeAudioMixerGroups
    {
        public const DeAudioGroupId Session = DeAudioGroupId.Music;
    }
}
