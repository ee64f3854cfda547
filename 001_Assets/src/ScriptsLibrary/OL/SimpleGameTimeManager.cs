/*
 * Advances the static GameElapsedTime by scaled frame time once StartCounting sets its starting
 * value. It calls the subclass's OnUpdate every frame, whether counting or not.
 */
using UnityEngine;

namespace OL
{
    public abstract class SimpleGameTimeManager : MonoBehaviour
    {
        public static SimpleGameTimeManager InjectedReferrableInstance;
        public static float GameElapsedTime;
        bool counting;

        public void StartCounting(float from)
        {
            GameElapsedTime = from;
            counting = true;
        }

        void Update()
        {
            if (counting) GameElapsedTime += Time.deltaTime;
            OnUpdate();
        }

        public abstract void OnUpdate();
    }
}
