/*
 * Optionally fades the Music group out over delay seconds, and loads the scene through a DOTween
 * delayed call once that same delay has passed.
 */
using DG.DeAudio;
using DG.Tweening;
using UnityEngine.SceneManagement;

namespace OL
{
    public static class SceneChanger
    {
        public static void ChangeScene(string scene, bool fadeOutMusic, float delay)
        {
            if (fadeOutMusic) DeAudioManager.FadeOut(DeAudioGroupId.Music, delay);
            DOVirtual.DelayedCall(delay, () => SceneManager.LoadScene(scene));
        }
    }
}
