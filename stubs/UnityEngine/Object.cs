// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform). Not Unity: only the members this project calls, with Unity's
// semantics; the frame loop that calls the messages is in EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;

        public virtual string name { get; set; }

        /// <summary>False for null and for an object that has been destroyed.</summary>
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aLive = a, bLive = b;
            return aLive && bLive ? ReferenceEquals(a, b) : aLive == bLive;
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();
        /// <summary>
        /// Gives only the name, unlike Unity, which appends the type in parentheses.
        /// </summary>
        public override string ToString() => name;

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false, default, default);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Instantiate(original, null, true, position, rotation);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            Instantiate(original, parent, true, position, rotation);

        private static T Instantiate<T>(T original, Transform parent, bool placed, Vector3 position, Quaternion rotation) where T : Object
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            // An original that is neither a GameObject nor a Component, such as a Material, fails
            // this cast here, while Unity clones such objects too.
            var sourceRoot = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var root = CloneHierarchy(sourceRoot, map);
            root.name = sourceRoot.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component source && !(source is Transform))
                {
                    CopyFields(source, (Component)pair.Value, map);
                }
            }
            if (placed)
            {
                root.transform.SetParent(parent, true);
                root.transform.position = position;
                root.transform.rotation = rotation;
            }
            else
            {
                root.transform.SetParent(parent, false);
            }
            EngineHost.AwakeAll(root);
            return (T)map[original];
        }

        private static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name) { tag = source.tag };
            clone.activeSelf = source.activeSelf;
            map[source] = clone;
            map[source.transform] = clone.transform;
            clone.transform.localPosition = source.transform.localPosition;
            clone.transform.localRotation = source.transform.localRotation;
            clone.transform.localScale = source.transform.localScale;
            foreach (var component in source.components.Where(c => !(c is Transform)))
            {
                var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.gameObject = clone;
                clone.components.Add(copy);
                map[component] = copy;
            }
            foreach (var child in source.transform.children)
            {
                CloneHierarchy(child.gameObject, map).transform.SetParent(clone.transform, false);
            }
            return clone;
        }

        /// <summary>
        /// Copies what Unity serializes: public and [SerializeField] fields (every field of an
        /// engine component). References into the copied hierarchy point at the copies.
        /// </summary>
        private static void CopyFields(Component source, Component target, Dictionary<Object, Object> map)
        {
            for (var type = source.GetType(); type != typeof(Component); type = type.BaseType)
            {
                bool engine = type.Assembly == typeof(Object).Assembly;
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsNotSerialized || !(engine || field.IsPublic || field.IsDefined(typeof(SerializeField)))) continue;
                    field.SetValue(target, Remap(field.GetValue(source), map));
                }
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out var copy)) return copy;
            // Only generic lists are rebuilt with remapped references. Arrays keep pointing at the
            // original objects, and plain class instances stay shared with the source. Unity
            // remaps references in arrays and copies serializable class instances.
            if (value is IList list && value.GetType().IsGenericType)
            {
                var newList = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) newList.Add(Remap(item, map));
                return newList;
            }
            return value;
        }

        public static void Destroy(Object obj, float t = 0)
        {
            if (obj) EngineHost.ScheduleDestroy(obj, t);
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object =>
            EngineHost.objects.Where(go => go.activeInHierarchy && !go.destroyed)
                .SelectMany(go => go.components).OfType<T>().Where(c => c).ToArray();
    }

    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool inScene = true;

        public string tag = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            EngineHost.objects.Add(this);
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
            if (value) EngineHost.AwakeAll(this);
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            if (component is MeshCollider meshCollider) meshCollider.sharedMesh = GetComponent<MeshFilter>()?.mesh;
            EngineHost.AwakeAll(this);
            return component;
        }

        public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();

        /// <summary>
        /// Matches the whole name only; Unity also reads a name containing a slash as a path
        /// through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) =>
            EngineHost.objects.FirstOrDefault(go => go.name == name && go.activeInHierarchy && !go.destroyed);

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            EngineHost.objects.Where(go => go.tag == tag && go.activeInHierarchy && !go.destroyed).ToArray();

        /// <summary>Cube: BoxCollider, Cylinder: CapsuleCollider, Quad: MeshCollider, each with a MeshRenderer.</summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshRenderer>();
            // Sphere, Capsule and Plane get no collider here, and only Quad gets a MeshFilter with
            // a mesh. Unity gives every primitive a mesh and a collider, such as a SphereCollider
            // for Sphere and a MeshCollider for Plane.
            switch (type)
            {
                case PrimitiveType.Cube: go.AddComponent<BoxCollider>(); break;
                case PrimitiveType.Cylinder: go.AddComponent<CapsuleCollider>(); break;
                case PrimitiveType.Quad:
                    go.AddComponent<MeshFilter>().mesh = new Mesh
                    {
                        vertices = new[] { new Vector3(-0.5f, -0.5f, 0), new Vector3(0.5f, -0.5f, 0), new Vector3(-0.5f, 0.5f, 0), new Vector3(0.5f, 0.5f, 0) },
                        triangles = new[] { 0, 2, 1, 2, 3, 1 }
                    };
                    go.AddComponent<MeshCollider>();
                    break;
            }
            return go;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;

        public static void print(object message) => Debug.Log(message);
    }

    public class Transform : Component
    {
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;
        public Transform parent { get; private set; }
        public int childCount => children.Count;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;

        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            var (pos, rot) = (position, rotation);
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            if (newParent != null && !newParent.gameObject.inScene) EngineHost.MakePrefab(gameObject);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
        }

        /// <summary>Euler angles in degrees, applied in local space.</summary>
        public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var s = lossyScale;
            var local = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(local.x / s.x, local.y / s.y, local.z / s.z);
        }

        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
    }
}
