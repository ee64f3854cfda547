/*
 * Shows a titled message panel over the pitch and runs a stored callback once when it is closed.
 * WriteMatchMessage stores the callback, fills both texts and fades the panel in;
 * CloseMatchMessage takes the callback, clears it, starts the fade-out and then invokes it.
 */
using System;
using OL;
using TMPro;
using UnityEngine;

namespace FootballDrama
{
    /// <summary>The message over the pitch at half time and at the end; closing it goes on.</summary>
    public class MatchMessageWriter : MonoBehaviour
    {
        public static MatchMessageWriter I;

        public CanvasGroup MatchMessagePanel;
        public TextMeshProUGUI Title;
        public TextMeshProUGUI Message;

        /// <summary>
        /// Holds the callback only between a write and its close, so a second close before the next
        /// write does nothing.
        /// </summary>
        Action onClose;

        void Awake()
        {
            I = this;
            MatchMessagePanel.alpha = 0f;
            MatchMessagePanel.gameObject.SetActive(false);
        }

        public void WriteMatchMessage(string title, string message, Action onClosed)
        {
            onClose = onClosed;
            Title.text = title;
            Message.text = message;
            MatchMessagePanel.gameObject.SetActive(true);
            TT.FadeInCallback(MatchMessagePanel, FVManager.I().UISettings.FadeFast);
        }

        public void CloseMatchMessage()
        {
            if (onClose == null) return;
            var then = onClose;
            // Cleared before the call, so a callback that writes a new message keeps the new
            // onClose it sets.
            onClose = null;
            TT.FadeOut(MatchMessagePanel, FVManager.I().UISettings.FadeFast, () => MatchMessagePanel.gameObject.SetActive(false));
            then();
        }
    }
}
