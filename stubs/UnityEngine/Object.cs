// Stands in for Unity's UnityEngine.Object, ScriptableObject and TextAsset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

#pragma warning disable SYSLIB0050 // Unity's own serialization markers are read here

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        /// <summary>
        /// IDs here count up from 1 for every object, whereas Unity gives objects created at run
        /// time negative IDs.
        /// </summary>
        [NonSerialized] readonly int m_InstanceID = ++nextId;
        [NonSerialized] string m_Name = "";
        [NonSerialized] internal bool m_Destroyed;
        [NonSerialized] internal string m_ResourcePath;

        internal virtual Object NameOwner => this;
        public string name
        {
            get => NameOwner.m_Name;
            set => NameOwner.m_Name = value ?? "";
        }

        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() => m_InstanceID;
        public override int GetHashCode() => m_InstanceID;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && m_Destroyed;
        public override string ToString() => m_Destroyed ? "null" : name + " (" + GetType().FullName + ")";

        static bool Same(Object a, Object b)
        {
            bool aNull = a is null, bNull = b is null;
            if (aNull && bNull) return true;
            if (bNull) return a.m_Destroyed;
            if (aNull) return b.m_Destroyed;
            return ReferenceEquals(a, b);
        }
        public static bool operator ==(Object a, Object b) => Same(a, b);
        public static bool operator !=(Object a, Object b) => !Same(a, b);
        public static implicit operator bool(Object o) => !Same(o, null);

        public static void Destroy(Object obj, float t = 0f) => Engine.ScheduleDestroy(obj, t);
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // For a child object this marks the root of its hierarchy, whereas Unity only logs a
            // warning and keeps nothing for objects that are not roots.
            if (go != null) go.transform.root.gameObject.m_DontDestroy = true;
        }

        public static T FindObjectOfType<T>(bool includeInactive = false) where T : Object => Engine.FindObjects(typeof(T), includeInactive).OfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object => Engine.FindObjects(typeof(T), includeInactive).OfType<T>().ToArray();

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
            => (T)Cloner.Clone(original, parent, worldPositionStays);
    }

    /// <summary>Copies objects the way Instantiate does: serialized fields, hierarchy, references into the copy remapped.</summary>
    static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = (Object)Serializer.Create(original.GetType());
                CopyFields(original, copy, new Dictionary<Object, Object>(), 0);
                Serializer.FillNulls(copy);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject so) Engine.AddScriptableObject(so);
                return copy;
            }

            var map = new Dictionary<Object, Object>();
            GameObject root = CreateTree(srcGo, map);
            foreach (var pair in map)
                if (pair.Key is Component c)
                {
                    CopyFields(c, pair.Value, map, 0);
                    Serializer.FillNulls(pair.Value);
                }
            root.name = srcGo.name + "(Clone)";
            Transform t = root.transform, s = srcGo.transform;
            if (parent == null || !worldPositionStays)
            {
                t.CopyLocal(s);
                if (parent != null) t.SetParent(parent, false);
                else { t.localPosition = s.position; t.localRotation = s.rotation; }
            }
            else
            {
                t.SetParent(parent, false);
                t.position = s.position; t.rotation = s.rotation; t.localScale = s.localScale;
            }
            Engine.HierarchyActiveChanged(root, false);
            return map.TryGetValue(original, out Object result) ? result : root;
        }

        static GameObject CreateTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            go.m_Active = src.m_Active;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transform.m_Children.ToArray())
                CreateTree(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>Fields Instantiate copies: the serialized ones, and every non-[NonSerialized] field of this stand-in's own types.</summary>
        static FieldInfo[] Fields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out var f)) return f;
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (t.Assembly == typeof(Object).Assembly ? (fi.Attributes & FieldAttributes.NotSerialized) == 0 && !fi.IsInitOnly : Serializer.IsSerialized(fi))
                            list.Add(fi);
                return fieldCache[type] = list.ToArray();
            }
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Fields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map, depth + 1));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object m) ? m : o;
                case string _: case Delegate _: return v;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || depth > 10) return v;
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                return copy;
            }
            if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(List<>) || t.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
            {
                object copy = Activator.CreateInstance(t);
                if (v is IDictionary d)
                    foreach (DictionaryEntry e in d) ((IDictionary)copy)[CopyValue(e.Key, map, depth)] = CopyValue(e.Value, map, depth);
                else
                    foreach (object e in (IList)v) ((IList)copy).Add(CopyValue(e, map, depth));
                return copy;
            }
            if (t.IsValueType || (t.Attributes & TypeAttributes.Serializable) != 0 || t.Assembly == typeof(Object).Assembly)
            {
                object copy = t.IsValueType ? v : Serializer.Create(t);
                CopyFields(v, copy, map, depth);
                return copy;
            }
            return v;
        }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Serializer.FillNulls(so);
            Engine.AddScriptableObject(so);
            return so;
        }
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
    }

    public class TextAsset : Object
    {
        [NonSerialized] byte[] m_Bytes;
        [NonSerialized] string m_Text;
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public string text => m_Text ??= DecodeText(m_Bytes);
        public override string ToString() => text;

        static string DecodeText(byte[] b)
        {
            int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(b, skip, b.Length - skip);
        }
    }
}
