// Stand-in for the Unity engine (not Unity itself): its object model, Object, GameObject, Component,
// Transform and MonoBehaviour, with only the members the scripts, the UniRx stand-in and the example call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        // Like Unity, a destroyed object equals null and is false.
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => (a ? (object)a : null) == (b ? (object)b : null);
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var source = original as GameObject ?? ((Component)(object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = Clone(source, null, map);
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
                for (var t = pair.Key.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // References inside the copied hierarchy point at the copies.
                        var value = f.GetValue(pair.Key);
                        f.SetValue(pair.Value, value is Object o && map.TryGetValue(o, out var mapped) ? mapped : value);
                    }
            copy.transform.position = position;
            Engine.Activate(copy);
            return (T)map[original];
        }

        static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag };
            go.activeSelf = source.activeSelf;
            go.transform.SetParent(parent);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localScale = source.transform.localScale;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var c in source.components.Where(c => !(c is Transform)))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType());
                copy.gameObject = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform.children) Clone(child.gameObject, go.transform, map);
            return go;
        }

        public static void Destroy(Object obj) => Engine.destroying.Add((GameObject)obj);

        public static void DontDestroyOnLoad(Object target) => Engine.kept.Add(((GameObject)target).transform);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type) => Engine.Live<Component>().FirstOrDefault(type.IsInstanceOfType);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool prefab;
        public string name;
        public string tag = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.roots.Add(transform);
        }

        // Prefabs and their children stay out of the scene.
        public bool activeInHierarchy =>
            activeSelf && !destroyed && (transform.parent == null ? !prefab : transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            if (!Engine.loading) Engine.Activate(this);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            if (!value) Engine.Deactivate(this);
            activeSelf = value;
            if (!Engine.loading) Engine.Log(name + (value ? " active" : " inactive"));
            if (value && !Engine.loading) Engine.Activate(this);
        }
    }

    public class Component : Object
    {
        internal bool awoken, enabledSent, started;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool CompareTag(string t) => gameObject.CompareTag(t);
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopAllCoroutines() => Engine.routines.RemoveAll(r => r.owner == this);
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentT;
        public Transform parent { get => parentT; set => SetParent(value); }
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);

        internal Vector3 LossyScale => parent == null ? localScale : Vector3.Scale(parent.LossyScale, localScale);

        // Children follow their parent's world position and scale.
        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + Vector3.Scale(parent.LossyScale, localPosition);
            set
            {
                var s = parent == null ? new Vector3(1, 1, 1) : parent.LossyScale;
                var d = parent == null ? value : value - parent.position;
                localPosition = new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
            }
        }

        public int childCount => children.Count;

        public bool IsChildOf(Transform t) => this == t || parent && parent.IsChildOf(t);

        public Transform Find(string n) => children.FirstOrDefault(c => c.gameObject.name == n);

        internal void SetParent(Transform value)
        {
            var world = position;
            (parentT?.children ?? Engine.roots).Remove(this);
            parentT = value;
            (parentT?.children ?? Engine.roots).Add(this);
            position = world;
        }

        public void SetAsLastSibling()
        {
            var siblings = parent?.children ?? Engine.roots;
            siblings.Remove(this);
            siblings.Add(this);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethod : Attribute { }
}
