// Stands in for Easy Save 3 (Moodkie): keys saved with their types as JSON in a file (or in PlayerPrefs) and loaded back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

public class ES3Settings
{
    public string path = "SaveFile.es3";
    public ES3.Location location = ES3.Location.File;
}

public static class ES3
{
    public enum Location { File, PlayerPrefs }

    static readonly JsonSerializerOptions Indented = new JsonSerializerOptions { WriteIndented = true };

    public static void Save<T>(string key, T value, ES3Settings settings)
    {
        var root = ReadRoot(settings);
        var type = value == null ? typeof(T) : value.GetType();
        root[key] = new JsonObject { ["__type"] = type.AssemblyQualifiedName, ["value"] = ES3Json.Write(value, type, 0) };
        WriteRoot(settings, root);
    }

    public static T Load<T>(string key, ES3Settings settings)
    {
        var entry = Entry(key, settings);
        var stored = Type.GetType((string)entry["__type"], false);
        var type = stored != null && typeof(T).IsAssignableFrom(stored) ? stored : typeof(T);
        return (T)ES3Json.Read(entry["value"], type, null, 0);
    }

    public static void LoadInto<T>(string key, T obj, ES3Settings settings) where T : class
    {
        ES3Json.Read(Entry(key, settings)["value"], obj.GetType(), obj, 0);
    }

    public static bool KeyExists(string key, ES3Settings settings)
    {
        return ReadRoot(settings).ContainsKey(key);
    }

    public static void DeleteKey(string key, ES3Settings settings)
    {
        var root = ReadRoot(settings);
        if (root.Remove(key))
            WriteRoot(settings, root);
    }

    static JsonObject Entry(string key, ES3Settings settings)
    {
        if (ReadRoot(settings)[key] is JsonObject entry)
            return entry;
        throw new KeyNotFoundException("Key \"" + key + "\" was not found in \"" + settings.path + "\".");
    }

    static string FullPath(ES3Settings settings)
    {
        return Path.IsPathRooted(settings.path) ? settings.path : Path.Combine(Application.persistentDataPath, settings.path);
    }

    static JsonObject ReadRoot(ES3Settings settings)
    {
        string text;
        if (settings.location == Location.PlayerPrefs)
            text = PlayerPrefs.GetString(settings.path, "");
        else
            text = File.Exists(FullPath(settings)) ? File.ReadAllText(FullPath(settings)) : "";
        // A missing file or an empty PlayerPrefs string reads as an empty set of keys here, so
        // Load then throws KeyNotFoundException, where Easy Save 3 throws FileNotFoundException
        // for a missing file.
        return text.Trim().Length == 0 ? new JsonObject() : (JsonObject)JsonNode.Parse(text);
    }

    static void WriteRoot(ES3Settings settings, JsonObject root)
    {
        string text = root.ToJsonString(Indented);
        if (settings.location == Location.PlayerPrefs)
        {
            PlayerPrefs.SetString(settings.path, text);
            return;
        }
        string path = FullPath(settings);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
    }
}

static class ES3Json
{
    const int MaxDepth = 64;

    internal static JsonNode Write(object value, Type declared, int depth)
    {
        if (depth > MaxDepth)
            throw new InvalidOperationException("ES3: the object graph is too deep; does it hold a cycle?");
        // Any UnityEngine.Object below the top level is written as null in this stub, whereas Easy
        // Save 3 stores such fields as references that it resolves again when loading.
        if (value == null || (value is UnityEngine.Object && depth > 0))
            return null;
        var type = value.GetType();
        switch (value)
        {
            case string s: return JsonValue.Create(s);
            case bool b: return JsonValue.Create(b);
            case char c: return JsonValue.Create(c.ToString());
            case Enum e: return JsonValue.Create(e.ToString());
            case float f: return float.IsFinite(f) ? JsonValue.Create(f) : JsonValue.Create(f.ToString(CultureInfo.InvariantCulture));
            case double d: return double.IsFinite(d) ? JsonValue.Create(d) : JsonValue.Create(d.ToString(CultureInfo.InvariantCulture));
            case Array array when array.Rank > 1:
                var lengths = new JsonArray();
                for (int i = 0; i < array.Rank; i++)
                    lengths.Add(array.GetLength(i));
                return new JsonObject { ["lengths"] = lengths, ["items"] = Items(array, type.GetElementType(), depth) };
            case IDictionary dictionary:
                var args = GenericArgs(type, typeof(IDictionary<,>));
                var pairs = new JsonArray();
                foreach (DictionaryEntry pair in dictionary)
                    pairs.Add(new JsonArray(Write(pair.Key, args[0], depth + 1), Write(pair.Value, args[1], depth + 1)));
                return pairs;
            case IList list:
                return Items(list, type.IsArray ? type.GetElementType() : GenericArgs(type, typeof(IList<>))[0], depth);
        }
        if (type.IsPrimitive || value is decimal)
            return JsonValue.Create(Convert.ToDecimal(value, CultureInfo.InvariantCulture));
        var obj = new JsonObject();
        if (type != declared)
            obj["__type"] = type.AssemblyQualifiedName;
        foreach (var field in Fields(type))
            obj[field.Name] = Write(field.GetValue(value), field.FieldType, depth + 1);
        return obj;
    }

    internal static object Read(JsonNode node, Type type, object existing, int depth)
    {
        if (depth > MaxDepth)
            throw new InvalidOperationException("ES3: the saved data is too deep.");
        type = Nullable.GetUnderlyingType(type) ?? type;
        // Such values are never read from the data: the object the field already holds is returned
        // unchanged, and a field or array slot that held nothing stays null.
        if (typeof(UnityEngine.Object).IsAssignableFrom(type) && depth > 0)
            return existing;
        if (node == null)
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        if (type == typeof(string))
            return node.GetValue<string>();
        if (type == typeof(bool))
            return node.GetValue<bool>();
        if (type == typeof(char))
            return node.GetValue<string>()[0];
        if (type.IsEnum)
            return node.GetValueKind() == JsonValueKind.String ? Enum.Parse(type, node.GetValue<string>()) : Enum.ToObject(type, long.Parse(node.ToJsonString(), CultureInfo.InvariantCulture));
        if (type == typeof(float) || type == typeof(double))
        {
            double d = double.Parse(node.GetValueKind() == JsonValueKind.String ? node.GetValue<string>() : node.ToJsonString(), CultureInfo.InvariantCulture);
            return type == typeof(float) ? (object)(float)d : d;
        }
        if (type.IsPrimitive || type == typeof(decimal))
            return Convert.ChangeType(decimal.Parse(node.ToJsonString(), NumberStyles.Float, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
        if (type.IsArray)
        {
            var element = type.GetElementType();
            if (type.GetArrayRank() > 1)
            {
                var lengths = node["lengths"].AsArray();
                var dims = new int[lengths.Count];
                for (int i = 0; i < dims.Length; i++)
                    dims[i] = lengths[i].GetValue<int>();
                var multi = Array.CreateInstance(element, dims);
                var items = node["items"].AsArray();
                var index = new int[dims.Length];
                for (int n = 0; n < items.Count; n++)
                {
                    for (int i = dims.Length - 1, rest = n; i >= 0; i--)
                    {
                        index[i] = rest % dims[i];
                        rest /= dims[i];
                    }
                    multi.SetValue(Read(items[n], element, null, depth + 1), index);
                }
                return multi;
            }
            var values = node.AsArray();
            var array = Array.CreateInstance(element, values.Count);
            for (int i = 0; i < values.Count; i++)
                array.SetValue(Read(values[i], element, null, depth + 1), i);
            return array;
        }
        if (typeof(IDictionary).IsAssignableFrom(type))
        {
            var args = GenericArgs(type, typeof(IDictionary<,>));
            var dictionary = (IDictionary)(existing ?? Create(type));
            dictionary.Clear();
            foreach (var pair in node.AsArray())
                dictionary[Read(pair[0], args[0], null, depth + 1)] = Read(pair[1], args[1], null, depth + 1);
            return dictionary;
        }
        if (typeof(IList).IsAssignableFrom(type))
        {
            var element = GenericArgs(type, typeof(IList<>))[0];
            var list = (IList)(existing ?? Create(type));
            list.Clear();
            foreach (var item in node.AsArray())
                list.Add(Read(item, element, null, depth + 1));
            return list;
        }
        var obj = node.AsObject();
        if (obj["__type"] is JsonNode typeName && Type.GetType(typeName.GetValue<string>(), false) is Type stored && type.IsAssignableFrom(stored))
            type = stored;
        var instance = existing ?? Create(type);
        foreach (var field in Fields(type))
            if (obj.TryGetPropertyValue(field.Name, out var value))
                field.SetValue(instance, Read(value, field.FieldType, typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType) ? field.GetValue(instance) : null, depth + 1));
        return instance;
    }

    static JsonArray Items(IEnumerable items, Type element, int depth)
    {
        var array = new JsonArray();
        foreach (var item in items)
            array.Add(Write(item, element, depth + 1));
        return array;
    }

    static Type[] GenericArgs(Type type, Type generic)
    {
        foreach (var i in type.GetInterfaces())
            if (i.IsGenericType && i.GetGenericTypeDefinition() == generic)
                return i.GetGenericArguments();
        return generic == typeof(IList<>) ? new[] { typeof(object) } : new[] { typeof(object), typeof(object) };
    }

    static object Create(Type type)
    {
        if (typeof(ScriptableObject).IsAssignableFrom(type))
            return ScriptableObject.CreateInstance(type);
        if (type.IsValueType)
            return Activator.CreateInstance(type);
        var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
        return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
    }

    static IEnumerable<FieldInfo> Fields(Type type)
    {
        for (var t = type; t != null && t != typeof(object) && !(typeof(UnityEngine.Object).IsAssignableFrom(t) && t.Assembly == typeof(UnityEngine.Object).Assembly); t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
                    yield return f;
    }
}
