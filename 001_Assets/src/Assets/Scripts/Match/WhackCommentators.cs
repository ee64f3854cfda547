using DG.Tweening;
using UnityEngine;

namespace FootballDrama
{
    /// <summary>A tap on a commentator (PUNCH_LEFT / PUNCH_RIGHT): he takes it, with a sound.</summary>
    public class WhackCommentators : MonoBehaviour
    {
        public Transform Commentator;
        public string Sound = "SHAKE_3";

        public void PlayEfx()
        {
            FVAudioManager.Play(Sound);
            PlatformHapticManager.I.TriggerImpactLight();
            Commentator.DOPunchScale(new Vector3(0.2f, -0.2f, 0f), 0.4f, 6, 0.5f);
        }
    }
}
