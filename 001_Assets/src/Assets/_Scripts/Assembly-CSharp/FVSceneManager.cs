/*
 * Caps the frame rate at 40 and, on mobile in portrait, hides the listed objects when the scene
 * starts.
 */
using OL;
using UnityEngine;

namespace FootballDrama
{
    public class FVSceneManager : TheScene
    {
        public GameObject[] DeactivateOnStartupMobile;

        void Awake()
        {
            // V-sync must be off for targetFrameRate to take effect.
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = 40;
            if (Application.isMobilePlatform) {
                if (Screen.orientation == ScreenOrientation.Portrait) {
                    foreach (var aGo in DeactivateOnStartupMobile) {
                        if (aGo != null) {
                            aGo.SetActive(false);
                            // A CanvasGroup, if present, is also left at alpha 0, so the object is
                            // transparent as well as inactive.
                            if (aGo.GetComponent<CanvasGroup>() != null) {
                                aGo.GetComponent<CanvasGroup>().alpha = 0f;
                            }
                        }
                    }
                }
            }
        }
    }
}
