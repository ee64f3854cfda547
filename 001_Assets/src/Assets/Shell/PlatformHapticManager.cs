/*
 * Persistent singleton giving a light or medium rumble. Only in the HD version, motor 0 of Rewired
 * player 0 vibrates at the chosen level for Duration seconds. The first instance survives scene
 * loads and later copies destroy themselves.
 */
using Rewired;
using UnityEngine;

namespace FootballDrama
{
    /// <summary>
    /// Haptic feedback: on the desktop build, a short rumble of the gamepad held by Rewired's player 0.
    /// </summary>
    public class PlatformHapticManager : MonoBehaviour
    {
        public float LightLevel = 0.3f;
        public float MediumLevel = 0.6f;
        public float Duration = 0.15f;

        public static PlatformHapticManager I;

        void Awake()
        {
            if (I == null)
            {
                I = this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }

        public void TriggerImpactLight()
        {
            Impact(LightLevel);
        }

        public void TriggerImpactMedium()
        {
            Impact(MediumLevel);
        }

        void Impact(float level)
        {
            // Other versions get no haptic feedback at all from these calls.
            if (!FVManager.I().IsHDVersion)
                return;
            Player player = ReInput.players.GetPlayer(0);
            if (player != null)
                player.SetVibration(0, level, Duration);
        }
    }
}
