// Stand-ins for Unity's rendering data and components: Shader globals (kept so they can be read back,
// as Shader.GetGlobal* does), RenderSettings, Gradient, AnimationCurve, Light, ParticleSystem (its
// modules are handles onto the system), Renderer. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();
        static readonly Dictionary<int, object> _globals = new Dictionary<int, object>();
        static readonly HashSet<string> _keywords = new HashSet<string>();
        public static int globalMaximumLOD { get; set; } = int.MaxValue;
        public static int PropertyToID(string name)
        {
            if (!_ids.TryGetValue(name, out int id)) _ids[name] = id = _ids.Count + 1;
            return id;
        }
        public static void SetGlobalFloat(int id, float value) => _globals[id] = value;
        public static void SetGlobalFloat(string name, float value) => SetGlobalFloat(PropertyToID(name), value);
        public static void SetGlobalColor(int id, Color value) => _globals[id] = value;
        public static void SetGlobalColor(string name, Color value) => SetGlobalColor(PropertyToID(name), value);
        public static void SetGlobalVector(int id, Vector4 value) => _globals[id] = value;
        public static void SetGlobalVector(string name, Vector4 value) => SetGlobalVector(PropertyToID(name), value);
        public static float GetGlobalFloat(int id) => _globals.TryGetValue(id, out var v) && v is float f ? f : 0f;
        public static float GetGlobalFloat(string name) => GetGlobalFloat(PropertyToID(name));
        public static Color GetGlobalColor(int id) => _globals.TryGetValue(id, out var v) && v is Color c ? c : default;
        public static Color GetGlobalColor(string name) => GetGlobalColor(PropertyToID(name));
        public static Vector4 GetGlobalVector(int id) => _globals.TryGetValue(id, out var v) && v is Vector4 c ? c : default;
        public static Vector4 GetGlobalVector(string name) => GetGlobalVector(PropertyToID(name));
        public static void EnableKeyword(string keyword) => _keywords.Add(keyword);
        public static void DisableKeyword(string keyword) => _keywords.Remove(keyword);
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
    }

    public enum GradientMode { Blend, Fixed }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color; public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }
    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha; public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        /// <summary>
        /// SetKeys and these properties keep the caller's arrays in this stub, so editing such an
        /// array later changes the gradient. Unity copies keys in and out.
        /// </summary>
        public GradientColorKey[] colorKeys { get; set; } = { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) };
        public GradientAlphaKey[] alphaKeys { get; set; } = { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) };
        public GradientMode mode { get; set; }
        public void SetKeys(GradientColorKey[] colors, GradientAlphaKey[] alphas) { colorKeys = colors; alphaKeys = alphas; }
        public Color Evaluate(float time)
        {
            var c = Sample(colorKeys.Select(k => (k.time, new Vector4(k.color.r, k.color.g, k.color.b, 0))).ToArray(), time);
            var a = Sample(alphaKeys.Select(k => (k.time, new Vector4(k.alpha, 0, 0, 0))).ToArray(), time);
            return new Color(c.x, c.y, c.z, a.x);
        }
        Vector4 Sample((float time, Vector4 v)[] keys, float t)
        {
            keys = keys.OrderBy(k => k.time).ToArray();
            if (keys.Length == 0) return default;
            if (t <= keys[0].time) return keys[0].v;
            for (int i = 1; i < keys.Length; i++)
                if (t <= keys[i].time)
                {
                    if (mode == GradientMode.Fixed) return keys[i].v;
                    float f = (t - keys[i - 1].time) / Math.Max(1e-6f, keys[i].time - keys[i - 1].time);
                    return keys[i - 1].v + (keys[i].v + keys[i - 1].v * -1f) * f;
                }
            return keys[keys.Length - 1].v;
        }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>Evaluated linearly between its keys (the stand-in does not hold tangents).</summary>
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public int length => keys.Length;
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        public static AnimationCurve Constant(float timeStart, float timeEnd, float value) => Linear(timeStart, value, timeEnd, value);
        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0) return 0;
            var k = keys.OrderBy(x => x.time).ToArray();
            if (time <= k[0].time) return k[0].value;
            for (int i = 1; i < k.Length; i++)
                if (time <= k[i].time)
                    return Mathf.LerpUnclamped(k[i - 1].value, k[i].value, (time - k[i - 1].time) / Math.Max(1e-6f, k[i].time - k[i - 1].time));
            return k[k.Length - 1].value;
        }
    }

    public class Light : Behaviour
    {
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
    }
    public class MeshRenderer : Renderer { }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector4[] tangents { get; set; } = new Vector4[0];
        /// <summary>
        /// This has an empty body in this stub, whereas Unity recomputes the mesh's bounding box
        /// from its vertices.
        /// </summary>
        public void RecalculateBounds() { }
    }

    public struct ParticleSystemMinMaxGradient
    {
        public Color color;
        public ParticleSystemMinMaxGradient(Color color) { this.color = color; }
        public static implicit operator ParticleSystemMinMaxGradient(Color color) => new ParticleSystemMinMaxGradient(color);
    }

    public class ParticleSystem : Component
    {
        internal float _rateOverTime = 10f;
        internal ParticleSystemMinMaxGradient _startColor = new ParticleSystemMinMaxGradient(Color.white);
        public EmissionModule emission => new EmissionModule(this);
        public MainModule main => new MainModule(this);

        public struct EmissionModule
        {
            readonly ParticleSystem _system;
            internal EmissionModule(ParticleSystem system) { _system = system; }
            /// <summary>
            /// This flag is stored in the module value, not in the system, and emission hands out a
            /// new module on each read. So a write never reaches the system, and a later read gives
            /// false. In Unity the flag writes through to the system and starts out true.
            /// </summary>
            public bool enabled { get; set; }
            public float rateOverTimeMultiplier { get => _system._rateOverTime; set => _system._rateOverTime = value; }
        }
        public struct MainModule
        {
            readonly ParticleSystem _system;
            internal MainModule(ParticleSystem system) { _system = system; }
            public ParticleSystemMinMaxGradient startColor { get => _system._startColor; set => _system._startColor = value; }
        }
    }
}
