using UnityEngine;

namespace FootballDrama
{
    public static class TheMatchFlowTester
    {
        /// <summary>Eases 0..1 into 0..1 along half a sine wave.</summary>
        public static float SineMe(float t01)
        {
            return (Mathf.Sin((t01 - 0.5f) * Mathf.PI) + 1f) / 2f;
        }
    }
}
