using System;
using System.Collections.Generic;
using OL;

namespace FootballDrama
{
    public enum MatchEventTypeId
    {
        BOUNCED_OUT_TO_ATTACK,
        BOUNCED_OUT_TO_DEFENCE,
        GOALKEEPER_KICK,
        GOALKEEPER_KICK_AFTER,
        GOALKEEPER_KICK_LOST_BALL,
        KEEP_CONTROL,
        ADVANCE,
        BALL_LOST,
        TACKLE_WON,
        FOUL,
        YELLOW_CARD,
        RED_CARD,
        FREE_KICK,
        PENALTY,
        SHOT,
        GOAL,
        OFFSIDE,
        HALF_TIME,
        SECOND_HALF,
        END_MATCH,
        CARD_SUCCESS,
        CARD_FAILURE
    }

    /// A kind of match event with its lines from the commentary sheet (main commentator)
    /// and the meta-commentary sheet (colour commentator). Each row is one line; columns by header:
    /// ID, one column per language code (EN, IT, ...), and in the commentary sheet Whistle, WhistleTimes, PowerFlashes.
    [Serializable]
    public class MatchEventType
    {
        public static List<MatchEventType> MatchEvents = new List<MatchEventType>();

        public string Id;
        public string Whistle = "";
        public int WhistleTimes;
        public bool PowerFlashes;
        public List<Dictionary<string, string>> Lines = new List<Dictionary<string, string>>();
        public List<Dictionary<string, string>> MetaLines = new List<Dictionary<string, string>>();

        public static void SetupCommentary(string csv, bool isMeta)
        {
            var rows = TT.ParseCSV(csv);
            var header = rows[0];
            for (int r = 1; r < rows.Count; r++)
            {
                var row = rows[r];
                string id = row[0].Trim();
                if (TT.IsNullOrWhitespace(id)) continue;
                var type = MatchEvents.Find(e => e.Id == id);
                if (type == null)
                {
                    type = new MatchEventType { Id = id };
                    MatchEvents.Add(type);
                }
                var texts = new Dictionary<string, string>();
                for (int c = 1; c < header.Count && c < row.Count; c++)
                {
                    string column = header[c].Trim();
                    if (column == "Whistle") type.Whistle = row[c].Trim();
                    else if (column == "WhistleTimes") int.TryParse(row[c], out type.WhistleTimes);
                    else if (column == "PowerFlashes") type.PowerFlashes = row[c].Trim() == "1";
                    else if (!TT.IsNullOrWhitespace(row[c])) texts[column] = row[c];
                }
                if (texts.Count > 0) (isMeta ? type.MetaLines : type.Lines).Add(texts);
            }
        }

        public static MatchEventType Get(string id)
        {
            var type = MatchEvents.Find(e => e.Id == id);
            if (type == null) throw new Exception("No commentary for match event " + id);
            return type;
        }

        public static MatchEventType Get(MatchEventTypeId id)
        {
            return Get(id.ToString());
        }

        /// One of the main commentator's lines, in the current language; "" when there is none.
        public string Text()
        {
            return Pick(Lines);
        }

        /// One of the colour commentator's lines, in the current language; "" when there is none.
        public string ColourText()
        {
            return Pick(MetaLines);
        }

        static string Pick(List<Dictionary<string, string>> lines)
        {
            if (lines.Count == 0) return "";
            var texts = lines[UnityEngine.Random.Range(0, lines.Count)];
            return texts.TryGetValue(I18n.CurrentLanguage ?? "EN", out var text) || texts.TryGetValue("EN", out text) ? text : "";
        }
    }
}
