using System.Collections.Generic;
using DG.Debugging;
using UnityEngine;

namespace OL
{
    public class I18n
    {
        public static string CurrentLanguage = "EN";
        public static readonly string[] TextsFiles = { "Data/I18n", "Data/I18nStory" };

        static I18n instance;
        public static I18n I
        {
            get
            {
                if (instance == null) instance = new I18n();
                return instance;
            }
        }

        public Setuppable Setup = Setuppable.NewInstance();
        readonly Dictionary<string, Dictionary<string, string>> texts = new Dictionary<string, Dictionary<string, string>>();

        I18n()
        {
            Setup.Setupping();
            foreach (var file in TextsFiles)
            {
                // A key repeated in a later row or file replaces the earlier entry's texts for all
                // languages.
                var rows = TT.ParseCSV(Resources.Load<TextAsset>(file).text);
                var header = rows[0];
                for (int r = 1; r < rows.Count; r++)
                {
                    var row = rows[r];
                    if (TT.IsNullOrWhitespace(row[0])) continue;
                    var byLanguage = new Dictionary<string, string>();
                    for (int c = 1; c < header.Count && c < row.Count; c++)
                    {
                        // Blank cells are left out, so T falls back to EN for that language;
                        // header codes are used untrimmed.
                        if (!TT.IsNullOrWhitespace(row[c])) byLanguage[header[c]] = row[c];
                    }
                    texts[row[0]] = byLanguage;
                }
            }
            Setup.SetupCompleted();
        }

        public static string T(string key, params string[] args)
        {
            string text;
            if (!I.texts.TryGetValue(key, out var byLanguage))
            {
                Delogger.Log("I18n", "missing " + key);
                text = key;
            }
            else if (!byLanguage.TryGetValue(CurrentLanguage ?? "EN", out text) && !byLanguage.TryGetValue("EN", out text))
            {
                text = key;
            }
            // Each arg fills the next %% in turn: "%% scored %%" with "A" and "2" gives "A scored
            // 2". Extra args are ignored, and unfilled %% remain.
            foreach (var arg in args)
            {
                int at = text.IndexOf("%%");
                if (at < 0) break;
                text = text.Substring(0, at) + arg + text.Substring(at + 2);
            }
            return text;
        }
    }
}
