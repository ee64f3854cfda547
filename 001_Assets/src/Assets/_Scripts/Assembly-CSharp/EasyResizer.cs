/*
 * Adapts the layout to the screen's aspect ratio once at startup. Start divides width by height
 * and sorts the screen as wide or as thinner than portrait 9:16. The first Update after the game
 * is ready then scales the assigned roots and sprites and zooms and moves the camera to match. The
 * results stay in static fields so other code can read them. Wide screens use the settings'
 * DesktopReduceBy; thin screens use how far the ratio falls below 9:16.
 */
using DG.DeInspektor.Attributes;
using DG.Tweening;
using OL;
using UnityEngine;

namespace FootballDrama
{
    public class EasyResizer : MonoBehaviour
    {
        public static float           ScreenRatio;
        public static bool            BackgroundCanvasesEnabled;
        public static bool            ThinnerThanHd;
        /// <summary>
        /// Start compares this with width divided by height, so a 1080x1920 portrait screen sits
        /// exactly on it.
        /// </summary>
        public static readonly float  HD = 9f/16f;             // that is (height/width) on regular ones
        float                         lastPrintedLog;
        /// <summary>
        /// Single instance; a duplicate logs and destroys its GameObject in Awake.
        /// </summary>
        public static  EasyResizer    I;
        public enum    FillUpType     { NO_GAME, FROM_CURRENT_MATCH, FROM_LATEST_MATCH, FROM_CHAMPIONSHIP}

        [SerializeField] [DeEmptyAlert]
        GlobalUISettings Uis = null;

        [DeHeader("Roots to be resized")]
        [SerializeField]
        Transform[]     ToBeResized = null;
        [SerializeField]
        Transform[]     SpritesToBeResized = null;
        [SerializeField]
        Transform[]     SpritesToBeResizedAndMovedY = null;
        [SerializeField]
        Camera          CameraResize = null;

        [DeHeader("Side canvases root")]
        Setuppable               Setup;


        void Awake() {
            if (I == null) {
                I = this;
                Setup = Setuppable.NewInstance();
                lastPrintedLog = SimpleGameTimeManager.GameElapsedTime;
                return;
            }
            Debug.Log("EasyResizer DUPLICATED!");
            Destroy(gameObject);
        }

        void Start()
        {
            // Start runs before the first Update, so these values are set before Update reads
            // them. For example, 1920x1080 gives 1.78 and takes the wide path, 1080x2340 gives
            // 0.46 (below 0.5625) and takes the thin path, and 1080x1920 takes neither; 4:3 and
            // 5:4 also count as wide.
            ScreenRatio = (float)Screen.width / Screen.height;
            BackgroundCanvasesEnabled = ScreenRatio > 1.249;
            ThinnerThanHd = ScreenRatio < HD;
        }

        void Update()
        {
            if (SimpleGameManager.NotReadyYet()) return;

            // Runs once, after the game is ready.
            if (Setup.IsToBeSetupped()) {
                Setup.SetupCompleted(false);
                // This base camera offset applies to every screen; the wide branch then overrides
                // its x, and the thin branch sets both x and rect again.
                if (CameraResize != null) {
                    CameraResize.transform.position = new Vector3(1.62f, CameraResize.transform.position.y, CameraResize.transform.position.z);
                    CameraResize.rect = new Rect(new Vector2(CameraResize.rect.position.x, -0.3f), CameraResize.rect.size);
                }
                if (BackgroundCanvasesEnabled) {
                    foreach (var aTransform in ToBeResized) {
                        if (aTransform != null) {
                            // A duration of 0 applies the scale at once; roots get an absolute
                            // scale, not a multiple of their current one.
                            aTransform.DOScale(Uis.DesktopReduceBy, 0.0f);
                        }
                    }
                    ReduceSprites(Uis.DesktopReduceBy);
                    if (CameraResize != null) {
                        // Zooms the camera out by as much as the content shrinks: a
                        // DesktopReduceBy of 0.8 gives 1.2 times the orthographic size.
                        float shift = (1.0f + (1.0f - Uis.DesktopReduceBy));
                        CameraResize.orthographicSize *= shift;
                        CameraResize.transform.position = new Vector3(1.8f, CameraResize.transform.position.y, CameraResize.transform.position.z);
                    }
                } else if (ThinnerThanHd) {
                    // For example, a ratio of 0.4615 gives 0.82, so sprites shrink to 82% and the
                    // camera size grows by 1.18.
                    float reduceBy = ScreenRatio / HD;
                    ReduceSprites(reduceBy);
                    if (CameraResize != null) {
                        CameraResize.orthographicSize = CameraResize.orthographicSize * (1.0f + (1.0f - reduceBy));
                        CameraResize.transform.position = new Vector3(2.1f, CameraResize.transform.position.y, CameraResize.transform.position.z);
                        CameraResize.rect = new Rect(new Vector2(CameraResize.rect.position.x, -0.3f), CameraResize.rect.size);
                    }
                }
            }
        }

        /// <summary>
        /// Multiplies each sprite's current x scale and applies the result to all axes, so a
        /// non-uniform scale becomes uniform.
        /// </summary>
        void ReduceSprites(float reduceBy)
        {
            foreach (var aTransform in SpritesToBeResized) {
                if (aTransform != null) {
                    aTransform.DOScale(aTransform.localScale.x * reduceBy, 0.0f);
                }
            }
            foreach (var aTransform in SpritesToBeResizedAndMovedY) {
                if (aTransform != null) {
                    // Y moves only after the scale completes, pulled toward world y 0 by the same
                    // factor; y 5 with 0.8 becomes 4.
                    aTransform.DOScale(aTransform.localScale.x * reduceBy, 0.0f).OnComplete(() => {
                        aTransform.DOMoveY(aTransform.transform.position.y * reduceBy, 0.0f);
                    });
                }
            }
        }
    }
}
