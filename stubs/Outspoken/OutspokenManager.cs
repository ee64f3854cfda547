// Stand-in for Demigiant's Outspoken (DG.Outspoken): the project (actors, global variables, languages), its variables and their save data.
// The project is a JSON TextAsset: {"languages": ["English", ...], "actors": [{"name", "color", "secondaryColor", "portraitSprite",
// "portraits": [{"mood", "sprite"}]}], "globalVars": [{"id", "value"}]}; values are kept as text and read typed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace DG.Outspoken
{
    [Serializable]
    public class OutspokenVar
    {
        public string id;
        public string value;
    }

    [Serializable]
    public class OutspokenVarsSet
    {
        public List<OutspokenVar> globalVars = new List<OutspokenVar>();
    }

    [Serializable]
    internal class OutspokenProject
    {
        public List<string> languages = new List<string>();
        public List<Actor> actors = new List<Actor>();
        public List<OutspokenVar> globalVars = new List<OutspokenVar>();
    }

    public static class OutspokenManager
    {
        public static OutspokenVarsSet currVars;
        internal static OutspokenProject project;
        private static int languageIndex;

        static OutspokenManager()
        {
            Engine.OnReset += () => { project = null; currVars = null; languageIndex = 0; };
        }

        // loads the project (a JSON TextAsset in Resources) at once; its variables start from their defaults
        public static IEnumerator LoadProject(string path, SystemLanguage language)
        {
            var asset = Resources.Load<TextAsset>(path);
            if (asset == null) throw new Exception("Outspoken project not found in Resources: " + path);
            project = JsonUtility.FromJson<OutspokenProject>(asset.text);
            foreach (var a in project.actors)
                if (string.IsNullOrEmpty(a.guid)) a.guid = a.name;
            currVars = new OutspokenVarsSet();
            foreach (var v in project.globalVars) currVars.globalVars.Add(new OutspokenVar { id = v.id, value = v.value ?? "" });
            SwitchLanguage(language);
            return Loaded();
        }

        private static IEnumerator Loaded()
        {
            yield break;
        }

        public static void SwitchLanguage(SystemLanguage language)
        {
            languageIndex = project == null ? 0 : Math.Max(0, project.languages.IndexOf(language.ToString()));
        }

        internal static string Localized(List<string> texts)
        {
            if (texts == null || texts.Count == 0) return "";
            return languageIndex < texts.Count && !string.IsNullOrEmpty(texts[languageIndex]) ? texts[languageIndex] : texts[0];
        }
    }

    public static class OutspokenVars
    {
        public static string GetString(string id)
        {
            var v = Find(id);
            return v != null ? v.value : null;
        }

        public static int GetInt(string id)
        {
            return (int) Num(GetString(id));
        }

        public static float GetFloat(string id)
        {
            return (float) Num(GetString(id));
        }

        public static bool GetBool(string id)
        {
            var s = GetString(id);
            return s == "1" || string.Equals(s, "true", StringComparison.OrdinalIgnoreCase);
        }

        public static void Set(string id, object value)
        {
            string s = value == null ? "" : value is bool b ? (b ? "true" : "false") : Convert.ToString(value, CultureInfo.InvariantCulture);
            var v = Find(id);
            if (v != null) v.value = s;
            else
            {
                if (OutspokenManager.currVars == null) OutspokenManager.currVars = new OutspokenVarsSet();
                OutspokenManager.currVars.globalVars.Add(new OutspokenVar { id = id, value = s });
            }
        }

        private static OutspokenVar Find(string id)
        {
            return OutspokenManager.currVars?.globalVars.Find(v => v.id == id);
        }

        private static double Num(string s)
        {
            if (string.Equals(s, "true", StringComparison.OrdinalIgnoreCase)) return 1;
            IsNum(s, out double d);
            return d;
        }

        private static bool IsNum(string s, out double d)
        {
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
        }

        // a dialogue's local variable first, then the global one
        private static string Get(Dialogue d, string id)
        {
            int i = d != null ? d.localVars.ids.IndexOf(id) : -1;
            if (i >= 0) return d.localVars.current[i];
            return GetString(id);
        }

        private static void Put(Dialogue d, string id, string value)
        {
            int i = d != null ? d.localVars.ids.IndexOf(id) : -1;
            if (i >= 0) d.localVars.current[i] = value;
            else Set(id, value);
        }

        private static string Literal(string s)
        {
            s = s.Trim();
            return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;
        }

        // actions: "A = 1; B += 2; C -= 1; D = text"
        internal static void Run(Dialogue d, string actions)
        {
            if (string.IsNullOrWhiteSpace(actions)) return;
            foreach (var part in actions.Split(';'))
            {
                if (string.IsNullOrWhiteSpace(part)) continue;
                int eq = part.IndexOf('=');
                if (eq < 1) throw new Exception("Outspoken: bad action '" + part + "'");
                char op = part[eq - 1];
                bool add = op == '+', sub = op == '-';
                string id = part.Substring(0, add || sub ? eq - 1 : eq).Trim();
                string value = Literal(part.Substring(eq + 1));
                if (add || sub)
                {
                    double r = Num(Get(d, id)) + (add ? 1 : -1) * Num(value);
                    value = r.ToString(CultureInfo.InvariantCulture);
                }
                Put(d, id, value);
            }
        }

        private static readonly string[] Ops = { "==", "!=", ">=", "<=", ">", "<" };

        // conditions: "A == 1 && B != text && C >= 2"; empty is true
        internal static bool Test(Dialogue d, string cond)
        {
            if (string.IsNullOrWhiteSpace(cond)) return true;
            foreach (var clause in cond.Split(new[] { "&&" }, StringSplitOptions.None))
            {
                string op = null;
                int at = -1;
                foreach (var o in Ops)
                {
                    at = clause.IndexOf(o, StringComparison.Ordinal);
                    if (at > 0) { op = o; break; }
                }
                if (op == null) throw new Exception("Outspoken: bad condition '" + clause + "'");
                string left = Get(d, clause.Substring(0, at).Trim()) ?? "";
                string right = Literal(clause.Substring(at + op.Length));
                bool nums = IsNum(left == "" ? "0" : left, out double a) & IsNum(right, out double b);
                int c = nums ? a.CompareTo(b) : string.Compare(left, right, StringComparison.OrdinalIgnoreCase);
                bool ok = op == "==" ? c == 0 : op == "!=" ? c != 0 : op == ">=" ? c >= 0 : op == "<=" ? c <= 0 : op == ">" ? c > 0 : c < 0;
                if (!ok) return false;
            }
            return true;
        }

        // "{Var}" in a text becomes the variable's value
        internal static string Parse(Dialogue d, string text)
        {
            int start = 0;
            while ((start = text.IndexOf('{', start)) >= 0)
            {
                int end = text.IndexOf('}', start);
                if (end < 0) break;
                string value = Get(d, text.Substring(start + 1, end - start - 1));
                if (value == null) { start = end; continue; }
                text = text.Substring(0, start) + value + text.Substring(end + 1);
                start += value.Length;
            }
            return text;
        }
    }

    public static class OutspokenSaveManager
    {
        private const string Extension = ".outspoken";

        public static string SaveToString()
        {
            return JsonUtility.ToJson(OutspokenManager.currVars ?? new OutspokenVarsSet());
        }

        public static void LoadFromString(string data)
        {
            if (string.IsNullOrEmpty(data)) return;
            foreach (var v in JsonUtility.FromJson<OutspokenVarsSet>(data).globalVars) OutspokenVars.Set(v.id, v.value);
        }

        public static void Save(string key)
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(PathOf(key), SaveToString());
        }

        public static void Load(string key)
        {
            if (File.Exists(PathOf(key))) LoadFromString(File.ReadAllText(PathOf(key)));
        }

        public static void DeleteAllSaveData()
        {
            if (!Directory.Exists(Application.persistentDataPath)) return;
            foreach (var f in Directory.GetFiles(Application.persistentDataPath, "*" + Extension)) File.Delete(f);
        }

        private static string PathOf(string key)
        {
            return Path.Combine(Application.persistentDataPath, key + Extension);
        }
    }
}
