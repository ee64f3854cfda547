/*
 * Static helpers used across the game. It provides bounded 0–3 number types with random and
 * clamping helpers, and a quote-aware CSV parser that I18n, CardType and MatchEventType read their
 * sheets through. It also has depth-first searches of the scene hierarchy, a click guard for
 * buttons, and fades, letter-by-letter text reveal and counting numbers. The timed helpers run on
 * DOTween tweens and delayed calls, except the sheet download, which is an IEnumerator to be run
 * with StartCoroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DG.DeAudio;
using DG.Debugging;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace OL
{
    public static class TT
    {
        #region Numbers

        /// <summary>
        /// Values 0 to 3; AddToFinNum and IncreaseFinNum keep arithmetic on it in that range.
        /// </summary>
        public enum FinNum
        {
            Zero, One, Two, Three
        }

        /// <summary>
        /// MinusThree is pinned to -3, so the members after it count up and Zero is 0, which lets
        /// int deltas cast straight to the enum.
        /// </summary>
        public enum RelativeFinNum
        {
            MinusThree = -3, MinusTwo, MinusOne, Zero, One, Two, Three
        }

        public static FinNum RandomFinNum()
        {
            // Random.Range with ints excludes the maximum, so this yields Zero to Three with equal
            // chance.
            return (FinNum)UnityEngine.Random.Range(0, 4);
        }

        public static FinNum RandomPosFinNum()
        {
            return (FinNum)UnityEngine.Random.Range(1, 4);
        }

        public static FinNum IncreaseFinNum(FinNum value)
        {
            return value == FinNum.Three ? FinNum.Three : value + 1;
        }

        public static FinNum AddToFinNum(FinNum value, RelativeFinNum delta)
        {
            // Clamps the sum to 0–3: Two plus Three gives Three, and One plus MinusTwo gives Zero.
            return (FinNum)Mathf.Clamp((int)value + (int)delta, (int)FinNum.Zero, (int)FinNum.Three);
        }

        public static bool IsEven(int value)
        {
            return value % 2 == 0;
        }

        /// <summary>
        /// Half-open: from is included and to is not, so Between(5, 0, 5) is false.
        /// </summary>
        public static bool Between(int value, int from, int to)
        {
            return value >= from && value < to;
        }

        public static bool Betweenf(float value, float from, float to, bool inclusive)
        {
            return inclusive ? value >= from && value <= to : value > from && value < to;
        }

        public static bool BoolRND()
        {
            // Range(0, 2) returns 0 or 1, so this is an even coin toss.
            return UnityEngine.Random.Range(0, 2) == 0;
        }

        #endregion

        #region Strings and collections

        public static bool IsNullOrWhitespace(string s)
        {
            return string.IsNullOrWhiteSpace(s);
        }

        public static void Shuffle<T>(IList<T> list)
        {
            // Reorders the given list itself; CardType.GetCardByCategory relies on that.
            DG.DeExtensions.ListExtensions.Shuffle(list);
        }

        /// <summary>
        /// Reads two hex digits per channel after an optional '#': "#FF8000" gives (1, 0.502, 0,
        /// 1). A fourth digit pair sets alpha, and fewer than six digits make Substring throw.
        /// </summary>
        public static Color HexToColor(string hex)
        {
            hex = hex.TrimStart('#');
            float Part(int at) => Convert.ToInt32(hex.Substring(at, 2), 16) / 255f;
            return new Color(Part(0), Part(2), Part(4), hex.Length >= 8 ? Part(6) : 1f);
        }

        /// Rows of fields; quoted fields may hold commas, newlines and doubled quotes. Empty lines are skipped.
        public static List<List<string>> ParseCSV(string csv)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var field = new StringBuilder();
            // quoted is true from an opening quote to its closing one. lineHasContent marks lines
            // that had a quote or a comma, so a line of only empty fields still makes a row.
            bool quoted = false, lineHasContent = false;
            for (int i = 0; i < csv.Length; i++)
            {
                char c = csv[i];
                if (quoted)
                {
                    // Inside quotes, commas, newlines and carriage returns go into the field. A
                    // doubled quote adds one quote and skips the second; any other quote closes
                    // quoted mode.
                    if (c != '"') field.Append(c);
                    else if (i + 1 < csv.Length && csv[i + 1] == '"') field.Append(csv[++i]);
                    else quoted = false;
                    continue;
                }
                switch (c)
                {
                    // A quote outside quoted mode opens it, so a,"b,""c""" parses to the fields a
                    // and b,"c".
                    case '"':
                        quoted = true;
                        lineHasContent = true;
                        break;
                    case ',':
                        row.Add(field.ToString());
                        field.Clear();
                        lineHasContent = true;
                        break;
                    // Carriage returns outside quotes are dropped, so CRLF and LF files parse
                    // alike.
                    case '\r':
                        break;
                    case '\n':
                        // A line with no characters adds no row; otherwise the last field is
                        // closed and the row is stored.
                        if (lineHasContent || field.Length > 0)
                        {
                            row.Add(field.ToString());
                            rows.Add(row);
                        }
                        row = new List<string>();
                        field.Clear();
                        lineHasContent = false;
                        break;
                    default:
                        field.Append(c);
                        break;
                }
            }
            // Flushes a final line that has no trailing newline.
            if (lineHasContent || field.Length > 0)
            {
                row.Add(field.ToString());
                rows.Add(row);
            }
            return rows;
        }

        /// <summary>
        /// Keeps at most Limit items and drops the oldest first; with Limit left at 0, every
        /// enqueued item is dropped at once.
        /// </summary>
        public class FixedSizedQueue<T>
        {
            readonly LinkedList<T> items = new LinkedList<T>();
            public int Limit;

            public void Enqueue(T item)
            {
                items.AddLast(item);
                while (items.Count > Limit) items.RemoveFirst();
            }

            /// <summary>
            /// Removes and returns the oldest item, or default(T) when the queue is empty.
            /// </summary>
            public T GetFromBottom()
            {
                if (items.Count == 0) return default;
                var oldest = items.First.Value;
                items.RemoveFirst();
                return oldest;
            }

            public void Clear()
            {
                items.Clear();
            }
        }

        #endregion

        #region Scene objects

        public const string FirstText = "Generic/FirstText";
        public const string SecondText = "Generic/SecondText";
        public const string FirstImage = "Generic/FirstImage";
        public const string SecondImage = "Generic/SecondImage";
        public const string ThirdImage = "Generic/ThirdImage";
        public const string FourthImage = "Generic/FourthImage";
        public const string FifthImage = "Generic/FifthImage";

        /// <summary>
        /// Depth-first, parent before children, returning the first exact name match. Unless
        /// alsoInactive is set, an inactive child is skipped with its whole subtree, because
        /// activeSelf is checked before recursing.
        /// </summary>
        public static Transform Search(Transform parent, string name, bool alsoInactive = false)
        {
            foreach (Transform child in parent)
            {
                if (!alsoInactive && !child.gameObject.activeSelf) continue;
                if (child.name == name) return child;
                var found = Search(child, name, alsoInactive);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>
        /// Searches descendants only, depth-first, leaving out the parent and including inactive
        /// objects; returns the first one with the tag, or null.
        /// </summary>
        public static GameObject FindGameObjectChildWithTag(GameObject parent, string tag)
        {
            foreach (Transform child in parent.transform)
            {
                if (child.gameObject.CompareTag(tag)) return child.gameObject;
                var found = FindGameObjectChildWithTag(child.gameObject, tag);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>
        /// Collects every tagged descendant in depth-first order; the parent itself is never
        /// included.
        /// </summary>
        public static List<GameObject> FindGameObjectsChildrenWithTag(GameObject parent, string tag)
        {
            var found = new List<GameObject>();
            foreach (Transform child in parent.transform)
            {
                if (child.gameObject.CompareTag(tag)) found.Add(child.gameObject);
                found.AddRange(FindGameObjectsChildrenWithTag(child.gameObject, tag));
            }
            return found;
        }

        public static void MakeButtonSafeForOneSec()
        {
            MakeButtonSafe(1000f);
        }

        /// Makes the selected (just clicked) button not interactable for the given milliseconds, against double clicks.
        public static void MakeButtonSafe(float milliseconds)
        {
            // Acts on whatever the EventSystem has selected. With no event system, no selection,
            // no Selectable, or a button already disabled, nothing happens, so repeated clicks
            // don't stack timers.
            var eventSystem = EventSystem.current;
            var selected = eventSystem != null ? eventSystem.currentSelectedGameObject : null;
            var button = selected != null ? selected.GetComponent<Selectable>() : null;
            if (button == null || !button.interactable) return;
            button.interactable = false;
            DOVirtual.DelayedCall(milliseconds / 1000f, () =>
            {
                // The button may be destroyed during the wait, so it is checked again before being
                // re-enabled.
                if (button != null) button.interactable = true;
            });
        }

        #endregion

        #region Fades

        /// <summary>
        /// Activates the object first so the fade shows, then tweens alpha to the value of to.
        /// Without alsoFadeOut, the callback runs when the fade-in ends. With it, the group waits
        /// stay seconds and fades out over fadeOutDuration, and the callback runs after that
        /// instead. id tags only the fade-in tween.
        /// </summary>
        public static void FadeIn(CanvasGroup canvas, float duration, bool alsoFadeOut = false, float stay = 2f,
            float fadeOutDuration = 0.5f, float to = 1f, Action callback = null, string id = null)
        {
            canvas.gameObject.SetActive(true);
            var tween = canvas.DOFade(to, duration).OnComplete(() =>
            {
                if (!alsoFadeOut) callback?.Invoke();
                else DOVirtual.DelayedCall(stay, () => FadeOut(canvas, fadeOutDuration, callback), false);
            });
            if (id != null) tween.SetId(id);
        }

        public static void FadeInCallback(CanvasGroup canvas, float duration, Action callback = null)
        {
            // alsoFadeOut is false here, so the zero stay and fade-out times have no effect.
            FadeIn(canvas, duration, false, 0, 0, 1, callback);
        }

        public static void FadeOut(CanvasGroup canvas, float duration = 0.5f, Action callback = null)
        {
            // Leaves the object active at alpha 0; the callback runs when the tween ends.
            canvas.DOFade(0, duration).OnComplete(() => callback?.Invoke());
        }

        public class FadeConfiguration
        {
            public enum FadeType
            {
                IN
            }

            public CanvasGroup Canvas;
            public float FadeInDuration = 0.5f;
            public Ease MovingInEase = Ease.OutQuad;
            public Action Callback;

            public FadeConfiguration(FadeType type)
            {
            }
        }

        public static void FadeInOut(FadeConfiguration config)
        {
            config.Canvas.gameObject.SetActive(true);
            config.Canvas.DOFade(1, config.FadeInDuration)
                .SetEase(config.MovingInEase)
                .OnComplete(() => config.Callback?.Invoke());
        }

        #endregion

        #region Texts

        public class RevealCharactersConfig
        {
            public TMP_Text Text;
            public string Content;
            public float Speed;
            public float Pause;
            public float AdditionalDelayOnCompletionCallback;
            public Action CallbackOnTypeEnded;
            public Action CallbackOnCompletionAfterPause;
            public Func<bool> VerifyEndTypeNow;

            public RevealCharactersConfig(TMP_Text text, string content, float speed, float pause = 0)
            {
                Text = text;
                Content = content ?? "";
                Speed = speed;
                Pause = pause;
            }
        }

        /// Types the content into the text, at Speed seconds a character (markup tags appear whole).
        public static void RevealCharacters(RevealCharactersConfig config, float delay = 0)
        {
            // Clears the text at once, so it stays empty during the delay; the start time is taken
            // only when the delay ends.
            config.Text.text = "";
            DOVirtual.DelayedCall(delay, () => RevealStep(config, Time.time), false);
        }

        static void RevealStep(RevealCharactersConfig config, float startedAt)
        {
            // Stops quietly once the text object is destroyed, and neither callback runs.
            if (config.Text == null) return;
            var content = config.Content;
            int shown = content.Length;
            // If VerifyEndTypeNow returns true, or Speed is 0 or less, the full content is shown
            // on this step.
            bool skip = config.VerifyEndTypeNow != null && config.VerifyEndTypeNow();
            if (!skip && config.Speed > 0)
            {
                // The count is recomputed from elapsed time on every step, so a late call catches
                // up instead of drifting. At Speed 0.1 with 0.25 s elapsed, due is 3 visible
                // characters.
                int due = (int)((Time.time - startedAt) / config.Speed) + 1;
                shown = 0;
                for (int visible = 0; shown < content.Length && visible < due; shown++)
                {
                    // A '<' with a later '>' jumps over the whole tag without counting it as
                    // visible, so "a<b>c" with due 2 shows all five characters.
                    if (content[shown] == '<' && content.IndexOf('>', shown) > 0) shown = content.IndexOf('>', shown);
                    else visible++;
                }
            }
            config.Text.text = content.Substring(0, shown);
            if (shown < content.Length)
            {
                DOVirtual.DelayedCall(config.Speed, () => RevealStep(config, startedAt), false);
                return;
            }
            // CallbackOnTypeEnded fires as soon as everything is shown.
            // CallbackOnCompletionAfterPause follows after Pause plus
            // AdditionalDelayOnCompletionCallback seconds.
            config.CallbackOnTypeEnded?.Invoke();
            DOVirtual.DelayedCall(config.Pause + config.AdditionalDelayOnCompletionCallback,
                () => config.CallbackOnCompletionAfterPause?.Invoke(), false);
        }

        public class RollToScoreConfig
        {
            public TMP_Text textComponent;
            public int start;
            public int end;
            public int step = 1;
            public float stepDuration = 0.05f;
            public string numberpostfix = "";
            public AudioClip feedback;
            public Action callback;
        }

        /// Counts the text from start to end, a step every stepDuration seconds.
        public static void RollToScore(RollToScoreConfig config)
        {
            // Each step writes the value, plays feedback on the UI group if it is set, and moves
            // by step toward end. The move is clamped so it lands exactly on end: start 0, end 7,
            // step 3 shows 0, 3, 6, 7 and then runs callback. Counting down works the same way
            // with direction -1.
            int direction = config.end >= config.start ? 1 : -1;
            int value = config.start;
            void Next()
            {
                // Stops without running the callback if the text object is destroyed mid-roll.
                if (config.textComponent == null) return;
                config.textComponent.text = value + config.numberpostfix;
                if (config.feedback != null) DeAudioManager.Play(new DeAudioClipData { groupId = DeAudioGroupId.UI, clip = config.feedback });
                if (value == config.end)
                {
                    config.callback?.Invoke();
                    return;
                }
                value = direction > 0 ? Math.Min(value + config.step, config.end) : Math.Max(value - config.step, config.end);
                DOVirtual.DelayedCall(Mathf.Abs(config.stepDuration), Next, false);
            }
            Next();
        }

        #endregion

        #region Data download

        /// <summary>
        /// Prefix of the spreadsheet export address; the document id and the export query are
        /// appended to it.
        /// </summary>
        public static string SheetsBaseAddress = "https://docs.google.com/spreadsheets/d/";

        /// Downloads a sheet as CSV; on failure falls back to the TextAsset saved under assetName.
        public static IEnumerator DownloadCSVCoroutine(string docId, Action<string> callback, bool saveAsset = false,
            string assetName = null, string sheetId = null)
        {
            string url = SheetsBaseAddress + docId + "/export?format=csv" + (sheetId != null ? "&gid=" + sheetId : "");
            var request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();
            string csv = null;
            if (request.result == UnityWebRequest.Result.Success)
            {
                csv = request.downloadHandler.text;
                // In the editor only, a successful download is saved under Assets/Resources as
                // assetName.csv, the same name the failure path loads as a TextAsset.
                if (saveAsset && Application.isEditor && assetName != null)
                {
                    File.WriteAllText(Path.Combine("Assets/Resources", assetName + ".csv"), csv);
                }
            }
            else
            {
                Delogger.Log("TT", "Download failed " + url + ": " + request.error);
                // Resources.Load takes the name without its extension, so the saved .csv is found
                // as a TextAsset.
                if (assetName != null) csv = Resources.Load<TextAsset>(assetName).text;
            }
            request.Dispose();
            // callback runs only when some text was obtained; a failed download without assetName
            // ends silently.
            if (csv != null) callback(csv);
        }

        #endregion
    }
}
