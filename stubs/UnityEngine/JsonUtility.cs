// Stands in for Unity's JsonUtility (and the field serialization that Resources uses for .asset files).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;

#pragma warning disable SYSLIB0050 // Unity's own serialization markers are read here

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null || obj is string || obj is IEnumerable || obj.GetType().IsPrimitive || obj.GetType().IsEnum) return "{}";
            var stream = new MemoryStream();
            using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                Serializer.WriteObject(w, obj, 0);
            return System.Text.Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            object target = Serializer.Create(type);
            using (JsonDocument doc = Serializer.Parse(json)) Serializer.ReadObject(doc.RootElement, target);
            return target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
            using (JsonDocument doc = Serializer.Parse(json)) Serializer.ReadObject(doc.RootElement, objectToOverwrite);
        }
    }

    /// <summary>Unity's serialization rules: public or [SerializeField] instance fields of supported types.</summary>
    static class Serializer
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static JsonDocument Parse(string json)
        {
            try
            {
                JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                return doc;
            }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        internal static object Create(Type t)
        {
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        static FieldInfo[] Fields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out var cached)) return cached;
                var chain = new List<Type>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                    if (!(typeof(Object).IsAssignableFrom(t) && t.Assembly == typeof(Object).Assembly)) chain.Insert(0, t);
                var list = new List<FieldInfo>();
                foreach (Type t in chain)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (IsSerialized(f)) list.Add(f);
                return fieldCache[type] = list.ToArray();
            }
        }

        internal static bool IsSerialized(FieldInfo f) => !f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0
            && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Supported(f.FieldType);

        static Type ElementType(Type t) =>
            t.IsArray && t.GetArrayRank() == 1 ? t.GetElementType()
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        static bool Supported(Type t)
        {
            Type e = ElementType(t);
            if (e != null) return ElementType(e) == null && Supported(e);
            return Simple(t) || typeof(Object).IsAssignableFrom(t) || Composite(t);
        }

        static bool Simple(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string);

        static bool Composite(Type t) => !t.IsPrimitive && !t.IsAbstract && !t.IsArray && (t.Attributes & TypeAttributes.Serializable) != 0
            && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t);

        /// <summary>As Unity's serializer leaves them: no serialized string, list, array or [Serializable] object is null.</summary>
        internal static void FillNulls(object obj, int depth = 0)
        {
            if (depth > 10) return;
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                Type t = f.FieldType;
                if (typeof(Object).IsAssignableFrom(t) || t.IsValueType && Simple(t)) continue;
                object v = f.GetValue(obj);
                if (v == null)
                {
                    Type e = ElementType(t);
                    v = t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(e, 0) : Create(t);
                    f.SetValue(obj, v);
                }
                if (Composite(t))
                {
                    FillNulls(v, depth + 1);
                    if (t.IsValueType) f.SetValue(obj, v);
                }
            }
        }

        #region writing
        internal static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            w.WriteStartObject();
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(obj), f.FieldType, depth + 1);
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, object v, Type t, int depth)
        {
            Type e = ElementType(t);
            if (e != null)
            {
                w.WriteStartArray();
                if (v != null) foreach (object item in (IEnumerable)v) WriteValue(w, item, e, depth);
                w.WriteEndArray();
            }
            else if (typeof(Object).IsAssignableFrom(t))
            {
                var o = v as Object;
                // An object loaded through Resources is written as its path string in this stub,
                // whereas Unity's JsonUtility writes every reference as an instanceID object.
                if (o != null && o.m_ResourcePath != null) w.WriteStringValue(o.m_ResourcePath);
                else
                {
                    w.WriteStartObject();
                    w.WriteNumber("instanceID", o != null ? o.GetInstanceID() : 0);
                    w.WriteEndObject();
                }
            }
            else if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
            else if (t == typeof(float) || t == typeof(double))
            {
                double d = Convert.ToDouble(v);
                if (!double.IsFinite(d)) w.WriteStringValue(d.ToString(System.Globalization.CultureInfo.InvariantCulture));
                else if (t == typeof(float)) w.WriteNumberValue((float)v);
                else w.WriteNumberValue(d);
            }
            else if (t == typeof(ulong)) w.WriteNumberValue((ulong)v);
            else if (t.IsPrimitive) w.WriteNumberValue(Convert.ToInt64(v));
            else if (depth > 10) { w.WriteStartObject(); w.WriteEndObject(); }
            else WriteObject(w, v ?? Create(t), depth);
        }
        #endregion

        #region reading
        internal static void ReadObject(JsonElement json, object target)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                if (!json.TryGetProperty(f.Name, out JsonElement value)) continue;
                f.SetValue(target, ReadValue(value, f.FieldType, f.GetValue(target)));
            }
        }

        static object ReadValue(JsonElement json, Type t, object existing)
        {
            Type e = ElementType(t);
            if (e != null)
            {
                if (json.ValueKind != JsonValueKind.Array) return existing;
                var items = json.EnumerateArray().Select(j => ReadValue(j, e, null)).ToList();
                if (t.IsArray)
                {
                    Array a = Array.CreateInstance(e, items.Count);
                    for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                    return a;
                }
                var list = (IList)Activator.CreateInstance(t);
                foreach (object item in items) list.Add(item);
                return list;
            }
            if (typeof(Object).IsAssignableFrom(t)) return ReadReference(json, t);
            if (json.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return json.ValueKind == JsonValueKind.String ? json.GetString() : json.GetRawText();
            if (t == typeof(bool)) return json.ValueKind == JsonValueKind.Number ? json.GetDouble() != 0 : json.GetBoolean();
            if (t.IsEnum)
                return json.ValueKind == JsonValueKind.String ? Enum.Parse(t, json.GetString(), true) : Enum.ToObject(t, json.GetInt64());
            if (t == typeof(char)) return json.ValueKind == JsonValueKind.String ? json.GetString().FirstOrDefault() : (char)json.GetInt32();
            if (t.IsPrimitive)
            {
                string raw = json.ValueKind == JsonValueKind.String ? json.GetString() : json.GetRawText();
                if (t == typeof(float) || t == typeof(double))
                    return Convert.ChangeType(double.Parse(raw, System.Globalization.CultureInfo.InvariantCulture), t);
                if (t == typeof(ulong)) return ulong.Parse(raw, System.Globalization.CultureInfo.InvariantCulture);
                return Convert.ChangeType(decimal.Parse(raw, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture), t);
            }
            if (json.ValueKind != JsonValueKind.Object) return existing;
            object target = existing ?? Create(t);
            ReadObject(json, target);
            return target;
        }

        /// <summary>A string is a Resources path (missing art becomes a named blank); {"instanceID":n} is a live object, 0 is null.</summary>
        static Object ReadReference(JsonElement json, Type t)
        {
            // A string is taken as a reference only in this stub; Unity reads a reference from its
            // instanceID object alone.
            if (json.ValueKind == JsonValueKind.String) return Resources.LoadReference(json.GetString(), t);
            if (json.ValueKind == JsonValueKind.Object && json.TryGetProperty("instanceID", out JsonElement id) && id.GetInt32() != 0)
                return Engine.FindObjects(t, true).FirstOrDefault(o => o.GetInstanceID() == id.GetInt32());
            return null;
        }
        #endregion
    }
}
