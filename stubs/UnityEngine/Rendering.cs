// Stands in for Unity's visual components and art assets, kept as plain data (nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Art asset; a blank one stands for a picture the project does not ship.</summary>
    public class Sprite : Object
    {
        internal Sprite() { }
        /// <summary>A blank sprite is one unit square.</summary>
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(1, 1, 0));
    }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        internal Texture2D() { }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                // IDs here count up from 1 in order of first request; Unity assigns its own, so
                // code must not rely on the values.
                if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
                return id;
            }
        }
    }

    public class Material : Object
    {
        Dictionary<int, float> floats = new Dictionary<int, float>();
        internal Material() { }
        public void SetFloat(int nameID, float value) => floats[nameID] = value;
    }

    public class Renderer : Component { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        /// <summary>
        /// Centred on the position and scaled by lossyScale, with rotation ignored; Unity's bounds
        /// enclose the rotated sprite and follow its pivot.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, sprite == null ? Vector3.zero : Vector3.Scale(sprite.bounds.size, transform.lossyScale));
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        /// <summary>The first enabled camera tagged "MainCamera" on an active object.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>()) if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        float m_Alpha = 1f;
        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public float speed { get; set; } = 1f;
        public void SetInteger(string name, int value) => ints[name] = value;
        public int GetInteger(string name) => ints.TryGetValue(name, out int v) ? v : 0;
        /// <summary>
        /// The body is empty here, so no state plays; Unity starts the named state.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { }
    }

    public class ParticleSystem : Component
    {
        int maxParticles = 1000;
        MinMaxGradient lifetimeColor = new MinMaxGradient(Color.white);

        public bool isPlaying { get; private set; }
        public void Play(bool withChildren = true) => SetPlaying(true, withChildren);
        public void Stop(bool withChildren = true) => SetPlaying(false, withChildren);
        void SetPlaying(bool on, bool withChildren)
        {
            if (!withChildren) { isPlaying = on; return; }
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) p.isPlaying = on;
        }

        public MainModule main => new MainModule(this);
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(this);

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public int maxParticles { get => ps.maxParticles; set => ps.maxParticles = value; }
        }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem ps;
            internal ColorOverLifetimeModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxGradient color { get => ps.lifetimeColor; set => ps.lifetimeColor = value; }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
        }
    }
}
