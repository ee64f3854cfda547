/*
 * Controls the ball's particle effects, which are found by object name. Awake leaves every listed
 * effect object active but stopped. PlayParticles stops the listed effects and then plays one,
 * while AddPlayParticles plays one on top of any already running.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FootballDrama
{
    public class BallAnimationEventHandler : MonoBehaviour
    {
        [SerializeField]
        List<Transform> Fxs;
        private void Awake()
        {
            foreach (var fx in Fxs) 
            {
                fx.gameObject.SetActive(true);
                // Each effect object is switched on here but its particles are stopped, so later
                // Play calls start from an active, idle system.
                fx.GetComponent<ParticleSystem>().Stop();
            }
        }
        
        public void PlayParticles(string fxObjectName1)
        {
            foreach (var fx in Fxs)
            {
                fx.GetComponent<ParticleSystem>().Stop();
            }
            AddPlayParticles(fxObjectName1);
        }

        public void AddPlayParticles(string fxObjectName1)
        {
            // A null, empty or whitespace name plays nothing.
            if (!string.IsNullOrWhiteSpace(fxObjectName1))
            {
             // The name is searched for under this transform, so it need not be one of Fxs.
             OL.TT.Search(transform, fxObjectName1).GetComponent<ParticleSystem>().Play();
            }
        }
    }
}
