using System.Collections.Generic;
using DG.Tweening;
using OL;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace FootballDrama
{
    /// <summary>
    /// The canvases around the scenes, kept across them: the achievement pop-up, the match log beside the pitch, the outlines.
    /// </summary>
    public class OuterCanvasesManager : MonoBehaviour
    {
        public static readonly float HD_UPPER = EasyResizer.HD;
        public static bool ThinnerThanHd { get { return EasyResizer.ThinnerThanHd; } }
        public static string LatestAchievementURL;
        public static OuterCanvasesManager I;

        [Header("Achievement pop-up")]
        public Transform InDepthContainer;
        public TextMeshProUGUI InDepthLabel;
        public TextMeshProUGUI InDepthTitle;
        public TextMeshProUGUI InDepthDesc;
        public Image InDepthImage;
        public ParticleSystem ImageFX;
        public AchievementConfig AchievementConfig;
        public float InDepthShownFor = 5f;

        [Header("Match log")]
        public TextMeshProUGUI MatchLogsText;

        /// <summary>
        /// -1 means the pop-up is not being timed; the first frame it is active records the start
        /// time.
        /// </summary>
        float inDepthShownAt = -1;
        Queue<MatchLog> shownLogs;

        void Awake()
        {
            if (I == null)
            {
                I = this;
                DontDestroyOnLoad(gameObject);
                InDepthContainer.gameObject.SetActive(false);
                SceneManager.sceneLoaded += ClearMatchLogs;
            }
            else
            {
                Destroy(gameObject);
            }
        }

        void OnDestroy()
        {
            // Only the kept instance subscribed in Awake, so only it unsubscribes.
            if (I == this)
                SceneManager.sceneLoaded -= ClearMatchLogs;
        }

        void ClearMatchLogs(Scene scene, LoadSceneMode mode)
        {
            MatchLogsText.text = "";
        }

        /// <summary>
        /// Unscaled time keeps the timer running even when the time scale is zero: shown at 10 s
        /// with InDepthShownFor 5, the pop-up hides on the first frame after 15 s.
        /// </summary>
        void Update()
        {
            if (!InDepthContainer.gameObject.activeSelf)
            {
                inDepthShownAt = -1;
                return;
            }
            if (inDepthShownAt < 0)
            {
                inDepthShownAt = Time.unscaledTime;
            }
            else if (Time.unscaledTime - inDepthShownAt > InDepthShownFor)
            {
                InDepthContainer.gameObject.SetActive(false);
            }
        }

        public void DoSetupAfterSceneSetups()
        {
            InDepthLabel.text = I18n.T("ACHIEVEMENT_UNLOCKED");
        }

        public static void OutlinePanelBorderActivate(GameObject border)
        {
            // Borders are hidden on mobile platforms; elsewhere the image fades from its current
            // alpha to full.
            bool show = !Application.isMobilePlatform;
            border.SetActive(show);
            Image image = border.GetComponent<Image>();
            if (show && image != null)
            {
                image.DOFade(1f, FVManager.I().UISettings.FadeFast);
            }
        }

        /// <summary>Writes the match's logs not yet shown into the panel beside the pitch</summary>
        public void UpdateMatchLogs()
        {
            Queue<MatchLog> logs = TheMatch.I.RS.Logs;
            // A different queue object is treated as a new source, so earlier text is cleared
            // before printing.
            if (logs != shownLogs)
            {
                shownLogs = logs;
                MatchLogsText.text = "";
            }
            foreach (MatchLog log in logs)
            {
                // The printed flag on each log keeps repeated calls from writing a line twice.
                if (log.printed)
                    continue;
                log.printed = true;
                string shown = MatchLogsText.text;
                // Each line goes above the previous ones: logs "A" at 10' then "B" at 25' read
                // "25' B" first and then "10' A".
                MatchLogsText.text = log.MinuteOfPlay + "' " + log.Content + (shown.Length > 0 ? "\n" + shown : "");
            }
        }
    }
}
