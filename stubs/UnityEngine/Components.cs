// Stand-ins for Unity's device and subsystem components: Camera (Render() sends OnPreRender and
// OnPostRender to its object's scripts, as a frame's render would), Animator (keeps its parameters),
// textures and sprites, audio, quality settings (the level kept), trails and lines, LOD groups, animator
// state behaviours, screen capture (a blank PNG placeholder) and Input (values the host sets for the device).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60;
        public Ray ViewportPointToRay(Vector3 p)
        {
            float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), w = h * Screen.width / Screen.height;
            Vector3 local = new Vector3((p.x * 2 - 1) * w, (p.y * 2 - 1) * h, 1);
            return new Ray(transform.position, transform.rotation * local);
        }
        /// <summary>Stand-in for the camera's render of a frame: nothing is drawn.</summary>
        public void Render()
        {
            gameObject.SendMessage("OnPreRender");
            gameObject.SendMessage("OnPostRender");
        }
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime, length;
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        public float speed { get; set; } = 1f;
        public bool fireEvents { get; set; } = true;
        public bool applyRootMotion { get; set; }
        public void SetFloat(string name, float value) => _parameters[name] = value;
        public void SetInteger(string name, int value) => _parameters[name] = value;
        public float GetFloat(string name) => _parameters.TryGetValue(name, out var v) ? Convert.ToSingle(v) : 0f;
        public int GetInteger(string name) => _parameters.TryGetValue(name, out var v) ? Convert.ToInt32(v) : 0;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, name = texture?.name };
    }

    public class AudioClip : Object { public float length { get; set; } }
    public class AudioListener : Behaviour { public static float volume { get; set; } = 1; }

    public static class QualitySettings
    {
        static int _level;
        public static int GetQualityLevel() => _level;
        public static void SetQualityLevel(int index) => _level = index;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// No sound plays here, and isPlaying stays true until Stop or Pause, unlike Unity, where
        /// it turns false when a non-looping clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] _positions = new Vector3[0];
        public int positionCount { get => _positions.Length; set => Array.Resize(ref _positions, value); }
        /// <summary>
        /// Replaces the array and so changes positionCount, unlike Unity, which keeps positionCount
        /// and sets that many points from the array.
        /// </summary>
        public void SetPositions(Vector3[] positions) => _positions = (Vector3[])positions.Clone();
    }

    public struct LOD
    {
        public float screenRelativeTransitionHeight;
        public float fadeTransitionWidth;
        public Renderer[] renderers;
        public LOD(float height, Renderer[] renderers) { screenRelativeTransitionHeight = height; fadeTransitionWidth = 0; this.renderers = renderers; }
    }

    public class LODGroup : Component
    {
        LOD[] _lods = new LOD[0];
        public bool enabled { get; set; } = true;
        public void SetLODs(LOD[] lods) => _lods = (LOD[])lods.Clone();
        public LOD[] GetLODs() => (LOD[])_lods.Clone();
        public void RecalculateBounds() { }
    }

    public static class ScreenCapture
    {
        /// <summary>A 1x1 transparent PNG: the placeholder the stand-in writes for every capture.</summary>
        internal static readonly byte[] BlankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");
        public static void CaptureScreenshot(string filename) => CaptureScreenshot(filename, 1);
        public static void CaptureScreenshot(string filename, int superSize)
        {
            var dir = Path.GetDirectoryName(filename);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllBytes(filename, BlankPng);
        }
    }

    /// <summary>The device's input: the host sets axes (SetAxis).</summary>
    public static class Input
    {
        static readonly HashSet<string> _keys = new HashSet<string>();
        static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
        public static void SetAxis(string name, float value) => _axes[name] = value;
        /// <summary>
        /// No key is ever added to the set, so GetKey is always false here, while Unity reads the
        /// keyboard.
        /// </summary>
        public static bool GetKey(string name) => _keys.Contains(name);
        /// <summary>
        /// An axis the host never set gives 0 here, unlike Unity, which throws for an axis not set
        /// up in the Input Manager.
        /// </summary>
        public static float GetAxis(string name) => _axes.TryGetValue(name, out var v) ? v : 0f;
    }
}
