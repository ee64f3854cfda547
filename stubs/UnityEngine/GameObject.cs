// Stands in for Unity's GameObject, Component, Behaviour and MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
        [NonSerialized] internal bool m_Active = true;
        [NonSerialized] internal bool m_DontDestroy;

        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            Engine.AddGameObject(this);
            foreach (Type t in components)
                if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
        }

        public Transform transform => (Transform)m_Components[0];
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag in this stub, while Unity rejects a tag that is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored here, while Unity accepts only layers 0 to 31 and logs an error
        /// otherwise.
        /// </summary>
        public int layer { get; set; }
        public bool CompareTag(string tag) => this.tag == tag;

        public bool activeSelf => m_Active;
        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed) return false;
                for (Transform t = transform; t is not null; t = t.m_Parent)
                    if (!t.m_GameObject.m_Active) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_Active == value || m_Destroyed) return;
            bool was = activeInHierarchy;
            m_Active = value;
            Engine.HierarchyActiveChanged(this, was);
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            if (m_Destroyed) return null;
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(transform is RectTransform)) transform.ReplaceWith(new RectTransform());
                return componentType.IsInstanceOfType(transform) ? transform : null;
            }
            foreach (RequireComponent rc in componentType.GetCustomAttributes<RequireComponent>(true))
                if (rc.m_Type0 != null && GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
            var c = (Component)Activator.CreateInstance(componentType, true);
            Serializer.FillNulls(c);
            Attach(c);
            if (c is MonoBehaviour mb && activeInHierarchy) Engine.BecomeLive(mb);
            return c;
        }

        public T GetComponent<T>() => m_Components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => m_Components.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponentInChildren<T>(bool includeInactive = false) => InChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => InChildren<T>(includeInactive).ToArray();

        IEnumerable<T> InChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            foreach (T c in m_Components.OfType<T>()) yield return c;
            foreach (Transform child in transform.m_Children.ToArray())
                foreach (T c in child.gameObject.InChildren<T>(includeInactive)) yield return c;
        }

        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                bool rooted = name.StartsWith("/");
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (GameObject go in Engine.GameObjects)
                    if (go.activeInHierarchy && go.name == parts[0] && (!rooted || go.transform.parent == null))
                    {
                        Transform t = parts.Length > 1 ? go.transform.Find(parts[1]) : go.transform;
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            return Engine.GameObjects.FirstOrDefault(go => go.activeInHierarchy && go.name == name);
        }
        /// <summary>
        /// A tag that is not defined gives null here, and an empty array from
        /// FindGameObjectsWithTag, unlike Unity, where both methods throw for such a tag.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.GameObjects.Where(go => go.activeInHierarchy && go.tag == tag).ToArray();
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;
        internal override Object NameOwner => m_GameObject ?? (Object)this;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.transform;
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb) Engine.EnabledChanged(mb);
            }
        }
        public bool isActiveAndEnabled => m_Enabled && !m_Destroyed && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_Awoken, m_LiveEnabled, m_Started;
        [NonSerialized] internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_Destroyed || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutine.Start(this, routine);
        }
        public void StopAllCoroutines() { foreach (Coroutine c in m_Coroutines.ToArray()) c.Stop(); }
    }
}
