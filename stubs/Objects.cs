// Stand-in for the engine's objects, components and transforms, written from how src/ calls them:
// not the engine's own code. The frame loop that drives them is StandIn.Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public class Object
    {
        string object_name;
        /// <summary>A component's name is its object's.</summary>
        public string name
        {
            get => this is Component c ? c.gameObject.name : object_name;
            set { if (this is Component c) { c.gameObject.name = value; } else { object_name = value; } }
        }
        internal bool destroyed;
        internal virtual bool is_destroyed => destroyed;

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (obj is not null) { Host.destroy_queue.Add(obj); }
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) =>
            Host.Clone(original, position, rotation, null);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent) =>
            Host.Clone(original, position, rotation, parent);

        /// <summary>A destroyed object compares equal to null.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool a_null = a is null || a.is_destroyed;
            bool b_null = b is null || b.is_destroyed;
            return a_null || b_null ? a_null && b_null : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        internal bool active_self = true;
        /// <summary>An asset (a prefab) is not part of the scene: it is only copied.</summary>
        internal bool asset;
        internal readonly List<Component> components = new List<Component>();

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
            Host.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active_self;
        public bool activeInHierarchy => active_self && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        internal bool in_scene => !destroyed && !asset_root;
        bool asset_root => transform.parent is null ? asset : transform.parent.gameObject.asset_root;

        public void SetActive(bool value)
        {
            if (active_self == value) { return; }
            active_self = value;
            if (value) { Host.Wake(this); }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = Attach(new T());
            if (component is MonoBehaviour) { Host.Wake(this); }
            return component;
        }

        internal T Attach<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();

        /// <summary>Finds an active object of the scene by name.</summary>
        public static GameObject Find(string name) =>
            Host.objects.FirstOrDefault(o => o.name == name && o.in_scene && o.activeInHierarchy);

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Host.objects.Where(o => o.tag == tag && o.in_scene && o.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        internal override bool is_destroyed => destroyed || gameObject.destroyed;
        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    /// <summary>
    /// A script. The host calls its own Awake, Start, FixedUpdate, Update, LateUpdate,
    /// OnTriggerEnter2D, OnBecameInvisible and OnApplicationQuit, where it has them.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        /// <summary>Calls the named method after time seconds, then every repeatRate seconds of scaled time.</summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Host.invokes.Add(new Host.Invoke { target = this, method = methodName, due = Time.time + time, rate = repeatRate });

        public void CancelInvoke(string methodName) =>
            Host.invokes.RemoveAll(i => i.target == this && i.method == methodName);
    }

    /// <summary>Position, scale and a 2D rotation, through the parent chain.</summary>
    public class Transform : Component, IEnumerable
    {
        Vector3 local_position;
        float local_angle;
        Transform parent_transform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localScale = Vector3.one;

        public Vector3 localPosition { get => local_position; set => local_position = value; }

        public Vector3 position
        {
            // World position is the parent's position plus the local position. Unlike Unity, the
            // parent's rotation and localScale are not applied.
            get => parent_transform is null ? local_position : parent_transform.position + local_position;
            set => local_position = parent_transform is null ? value : value - parent_transform.position;
        }

        float angle => (parent_transform is null ? 0f : parent_transform.angle) + local_angle;

        public Quaternion rotation
        {
            get => new Quaternion { angle = angle };
            set => local_angle += value.angle - angle;
        }

        /// <summary>
        /// Only the z angle changes, unlike Unity, which also rotates about x and y.
        /// </summary>
        public void Rotate(Vector3 eulers) => local_angle += eulers.z;

        public Vector3 right => new Vector3((float)Math.Cos(angle * Math.PI / 180), (float)Math.Sin(angle * Math.PI / 180), 0);
        public Vector3 up => new Vector3(-(float)Math.Sin(angle * Math.PI / 180), (float)Math.Cos(angle * Math.PI / 180), 0);

        /// <summary>Setting the parent keeps the world position.</summary>
        public Transform parent
        {
            get => parent_transform;
            set
            {
                var world = position;
                parent_transform?.children.Remove(this);
                parent_transform = value;
                value?.children.Add(this);
                position = world;
            }
        }

        public int childCount => children.Count;
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }
}
