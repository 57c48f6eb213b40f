// Stand-in for the rest of the Unity engine that this project calls: rendering components (they
// draw nothing), camera, UI Text and Canvas, audio (AudioSource records what it plays, AudioMixer
// holds exposed floats), SceneManager (records the scene asked for), Debug, Application's log
// event, Gizmos (do nothing), Input (fed by EngineHost), Time and the inspector attributes.
// Not Unity: only the called members, with Unity's semantics.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    public class Material : Object { }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class MeshRenderer : Renderer { }

    /// <summary>Draws nothing.</summary>
    public class LineRenderer : Renderer
    {
        public void SetColors(Color start, Color end) { }
        public void SetWidth(float start, float end) { }
        public void SetPosition(int index, Vector3 position) { }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public int pixelWidth => 1920;
        public int pixelHeight => 1080;

        /// <summary>The first active camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (var go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    var camera = go.GetComponent<Camera>();
                    if (camera != null && camera.enabled) return camera;
                }
                return null;
            }
        }

        /// <summary>Pixels from the bottom left; z is the depth in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float focal = pixelHeight / 2f / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            return new Vector3(pixelWidth / 2f + local.x / local.z * focal, pixelHeight / 2f + local.y / local.z * focal, local.z);
        }
    }

    public class Canvas : Behaviour { }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        internal readonly List<AudioClip> played = new List<AudioClip>();

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null) throw new ArgumentNullException(nameof(clip));
            played.Add(clip);
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static void Log(string message, string stackTrace, LogType type)
        {
            Console.WriteLine(type == LogType.Log ? message : type + ": " + message);
            logMessageReceived?.Invoke(message, stackTrace, type);
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Application.Log(message?.ToString(), "", LogType.Log);
        public static void LogWarning(object message) => Application.Log(message?.ToString(), "", LogType.Warning);
        public static void LogError(object message) => Application.Log(message?.ToString(), "", LogType.Error);
        public static void LogException(Exception e) => Application.Log(e.GetType().Name + ": " + e.Message, e.StackTrace, LogType.Exception);

        /// <summary>Draws nothing.</summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    /// <summary>Draws nothing.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public enum KeyCode { Escape }

    /// <summary>Keys and axes as the host fed them for this frame.</summary>
    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => EngineHost.keysDown.Contains(key);

        public static float GetAxis(string axisName) => EngineHost.axes.TryGetValue(axisName, out var value) ? value : 0;
    }

    public static class Time
    {
        /// <summary>Scaled; inside FixedUpdate it is the fixed step.</summary>
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.black;
    }
}

namespace UnityEngine.Audio
{
    /// <summary>Only exposed parameters can be read or set; the host exposes them.</summary>
    public class AudioMixer : Object
    {
        internal readonly Dictionary<string, float> exposed = new Dictionary<string, float>();

        public bool GetFloat(string name, out float value) => exposed.TryGetValue(name, out value);

        public bool SetFloat(string name, float value)
        {
            if (!exposed.ContainsKey(name)) return false;
            exposed[name] = value;
            return true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>No scene is written here: the name is recorded for the host.</summary>
        public static void LoadScene(string sceneName) { EngineHost.LoadedScene = sceneName; }
    }
}
