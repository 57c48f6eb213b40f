// Stand-in only, not a Unity API: what the host (the example and the tests, playing Unity's part)
// uses to run the stand-in engine: stepping frames (messages Awake, Start, FixedUpdate, Update,
// LateUpdate, OnTriggerEnter, OnDestroy; an exception in one is logged and the frame goes on),
// feeding keys and axes, keeping prefabs out of the scene, exposing mixer floats and reading what
// an AudioSource played or which scene was asked for.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Audio;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static readonly List<(Object obj, float time)> toDestroy = new List<(Object, float)>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static float fixedAccumulator;

        /// <summary>The scene SceneManager.LoadScene last asked for.</summary>
        public static string LoadedScene { get; internal set; }

        /// <summary>Empties the scene and resets time, input and physics.</summary>
        public static void Reset()
        {
            objects.Clear();
            toDestroy.Clear();
            keysDown.Clear();
            axes.Clear();
            Physics.Reset();
            Time.timeScale = 1;
            Time.time = Time.deltaTime = fixedAccumulator = 0;
            LoadedScene = null;
        }

        /// <summary>Takes the object and its children out of the scene, as a prefab asset.</summary>
        public static GameObject MakePrefab(GameObject prefab)
        {
            prefab.inScene = false;
            objects.Remove(prefab);
            foreach (var child in prefab.transform.children) MakePrefab(child.gameObject);
            return prefab;
        }

        public static void Expose(AudioMixer mixer, string parameter, float value) { mixer.exposed[parameter] = value; }

        public static IReadOnlyList<AudioClip> Played(AudioSource source) => source.played;

        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }

        /// <summary>The key reads as pressed down during the next frame.</summary>
        public static void PressKey(KeyCode key) { keysDown.Add(key); }

        /// <summary>One frame: Start where due, fixed steps with physics, Update, LateUpdate, then destruction.</summary>
        public static void Frame(float seconds)
        {
            float frameDelta = seconds * Time.timeScale;
            RunStarts();
            fixedAccumulator += frameDelta;
            // Unlike Unity, which limits a frame's catch-up fixed steps and its deltaTime by
            // Time.maximumDeltaTime, this loop runs every whole fixed step the scaled seconds
            // hold, and a long Frame call advances time by all of it.
            while (frameDelta > 0 && fixedAccumulator >= Time.fixedDeltaTime)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                RunStarts();
                Send("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
            }
            Time.deltaTime = frameDelta;
            Time.time += frameDelta;
            RunStarts();
            Send("Update");
            Send("LateUpdate");
            DestroyDue();
            keysDown.Clear();
        }

        private static List<MonoBehaviour> Live() =>
            objects.Where(go => go.activeInHierarchy && !go.destroyed)
                .SelectMany(go => go.components.OfType<MonoBehaviour>()).Where(mb => mb.enabled && !mb.destroyed).ToList();

        private static void RunStarts()
        {
            List<MonoBehaviour> due;
            while ((due = Live().Where(mb => mb.awoken && !mb.started).ToList()).Count > 0)
            {
                foreach (var mb in due)
                {
                    mb.started = true;
                    Invoke(mb, "Start");
                }
            }
        }

        private static void Send(string message)
        {
            foreach (var mb in Live())
            {
                if (mb.started && mb.enabled && mb.gameObject.activeInHierarchy) Invoke(mb, message);
            }
        }

        internal static void SendTrigger(GameObject go, Collider other)
        {
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToList()) Invoke(mb, "OnTriggerEnter", other);
        }

        /// <summary>Awake for every component of an active scene object that has not had it.</summary>
        internal static void AwakeAll(GameObject root)
        {
            if (!root.inScene || !root.activeInHierarchy) return;
            foreach (var mb in root.components.OfType<MonoBehaviour>().Where(mb => !mb.awoken).ToList())
            {
                mb.awoken = true;
                Invoke(mb, "Awake");
            }
            foreach (var child in root.transform.children.ToList()) AwakeAll(child.gameObject);
        }

        internal static void ScheduleDestroy(Object obj, float delay) { toDestroy.Add((obj, Time.time + delay)); }

        private static void DestroyDue()
        {
            List<(Object obj, float time)> due;
            while ((due = toDestroy.Where(d => d.time <= Time.time).ToList()).Count > 0)
            {
                toDestroy.RemoveAll(d => d.time <= Time.time);
                foreach (var obj in due.Select(d => d.obj).Where(o => o))
                {
                    if (obj is GameObject go)
                    {
                        var all = Hierarchy(go).ToList();
                        foreach (var mb in all.SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(mb => mb.awoken)) Invoke(mb, "OnDestroy");
                        go.transform.parent?.children.Remove(go.transform);
                        foreach (var g in all)
                        {
                            g.destroyed = true;
                            g.components.ForEach(c => c.destroyed = true);
                            objects.Remove(g);
                        }
                    }
                    else if (obj is Component component)
                    {
                        if (component is MonoBehaviour mb && mb.awoken) Invoke(mb, "OnDestroy");
                        component.destroyed = true;
                        component.gameObject.components.Remove(component);
                    }
                    else obj.destroyed = true;
                }
            }
        }

        private static IEnumerable<GameObject> Hierarchy(GameObject go) =>
            go.transform.children.SelectMany(c => Hierarchy(c.gameObject)).Prepend(go);

        private static void Invoke(MonoBehaviour mb, string name, params object[] args)
        {
            var key = (mb.GetType(), name);
            if (!messages.TryGetValue(key, out var method))
            {
                for (var type = mb.GetType(); method == null && type != null; type = type.BaseType)
                {
                    method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length);
                }
                messages[key] = method;
            }
            try
            {
                method?.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }
}
