// The host's side of the engine stand-in: what the engine does by itself. It registers and loads
// a scene builder, runs frames of a given length, feeds input, sets the screen and the joystick
// names, and ends the run. Written from how src/ relies on the engine; not the engine's own code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace StandIn
{
    public static class Host
    {
        const float fixed_step = 0.02f;

        internal class Invoke
        {
            public MonoBehaviour target;
            public string method;
            public float due, rate;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<UnityEngine.Object> destroy_queue = new List<UnityEngine.Object>();
        internal static readonly List<Invoke> invokes = new List<Invoke>();
        internal static readonly HashSet<string> buttons_down = new HashSet<string>(), buttons_up = new HashSet<string>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static readonly List<string> joysticks = new List<string>();
        internal static bool reload;

        static readonly HashSet<string> held = new HashSet<string>(), held_before = new HashSet<string>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();
        static Action builder;
        static bool loading;
        static float fixed_time;

        /// <summary>Ends whatever ran before and starts afresh: no objects, time at 0, no input, the generator seeded.</summary>
        public static void Reset(int seed)
        {
            Clear();
            builder = null;
            Time.time = Time.unscaledTime = Time.deltaTime = Time.unscaledDeltaTime = fixed_time = 0f;
            Time.timeScale = 1f;
            UnityEngine.Random.generator = new System.Random(seed);
            held.Clear();
            held_before.Clear();
            axes.Clear();
            joysticks.Clear();
            UnityEngine.Analytics.Analytics.sent.Clear();
            SetScreen(1280, 720);
        }

        public static void SetScreen(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        public static void AddJoystick(string name) => joysticks.Add(name);

        /// <summary>Holds a button down or lets it go; it counts from the next frame.</summary>
        public static void SetButton(string name, bool down)
        {
            if (down) { held.Add(name); } else { held.Remove(name); }
        }

        public static void SetAxis(string name, float value) => axes[name] = value;

        /// <summary>An object that is not part of the scene, only copied (a prefab).</summary>
        public static GameObject Asset(string name) => new GameObject(name) { asset = true };

        /// <summary>Registers the scene builder and builds the scene with it.</summary>
        public static void Load(Action scene_builder)
        {
            builder = scene_builder;
            Build();
        }

        static void Build()
        {
            loading = true;
            builder();
            loading = false;
            foreach (var root in objects.Where(o => o.transform.parent is null).ToList()) { Wake(root); }
        }

        /// <summary>Runs one frame of the given length in seconds of unscaled time.</summary>
        public static void Frame(float seconds)
        {
            buttons_down.Clear();
            buttons_up.Clear();
            buttons_down.UnionWith(held.Except(held_before));
            buttons_up.UnionWith(held_before.Except(held));
            held_before.Clear();
            held_before.UnionWith(held);

            Time.unscaledDeltaTime = seconds;
            Time.unscaledTime += seconds;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;

            StartNew();
            // Every fixed step that is due runs, however long the frame; Unity caps them through
            // Time.maximumDeltaTime.
            for (fixed_time += Time.deltaTime; fixed_time >= fixed_step - 1e-5f; fixed_time -= fixed_step)
            {
                SendAll("FixedUpdate");
                PhysicsStep();
            }
            SendAll("Update");
            RunInvokes();
            SendAll("LateUpdate");

            foreach (var source in Live<AudioSource>()) { source.Advance(seconds); }
            CheckVisibility();
            FlushDestroyed();

            if (reload)
            {
                reload = false;
                Clear();
                Build();
            }
        }

        /// <summary>Ends the run: every script hears OnApplicationQuit.</summary>
        public static void Quit() => SendAll("OnApplicationQuit", started_only: false);

        static void Clear()
        {
            foreach (var o in objects) { o.destroyed = true; }
            objects.Clear();
            destroy_queue.Clear();
            invokes.Clear();
            contacts.Clear();
            reload = false;
        }

        /// <summary>Components of the scene's active objects, in the order they were made.</summary>
        static List<T> Live<T>() where T : Component =>
            objects.Where(o => o.in_scene && o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();

        static void Send(MonoBehaviour target, string message, params object[] args)
        {
            var key = (target.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
            {
                method = messages[key] = target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            method?.Invoke(target, method.GetParameters().Length == 0 ? null : args);
        }

        static bool Running(MonoBehaviour b) => !b.is_destroyed && b.enabled && b.gameObject.in_scene && b.gameObject.activeInHierarchy;

        static void SendAll(string message, bool started_only = true) => SendTo(Live<MonoBehaviour>(), message, started_only);

        /// <summary>Sends the message to each of the scripts that is running (and started, where asked).</summary>
        static void SendTo(IEnumerable<MonoBehaviour> scripts, string message, bool started_only, params object[] args)
        {
            foreach (var b in scripts.ToList())
            {
                if ((b.started || !started_only) && Running(b)) { Send(b, message, args); }
            }
        }

        /// <summary>Awake, once, for each script that comes to life in an active object of the scene.</summary>
        internal static void Wake(GameObject root)
        {
            if (loading || !root.in_scene || !root.activeInHierarchy) { return; }
            foreach (var b in root.components.OfType<MonoBehaviour>().ToList())
            {
                if (b.awoken) { continue; }
                b.awoken = true;
                // Only Awake is sent here; Unity follows it with OnEnable, which no script
                // receives in this stub.
                Send(b, "Awake");
            }
            foreach (Transform child in root.transform) { Wake(child.gameObject); }
        }

        /// <summary>Start, once, before a script's first update.</summary>
        static void StartNew()
        {
            List<MonoBehaviour> fresh;
            while ((fresh = Live<MonoBehaviour>().Where(b => b.awoken && !b.started && b.enabled).ToList()).Count > 0)
            {
                foreach (var b in fresh)
                {
                    b.started = true;
                    if (Running(b)) { Send(b, "Start"); }
                }
            }
        }

        internal static GameObject Clone(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            var copies = new Dictionary<UnityEngine.Object, UnityEngine.Object>();
            var clone = Copy(original, copies);
            clone.name = original.name + "(Clone)";
            foreach (var pair in copies.Where(p => p.Key is Component && !(p.Key is Transform)))
            {
                CopyFields(pair.Key, pair.Value, copies);
            }
            clone.transform.parent = parent;
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            Wake(clone);
            return clone;
        }

        static GameObject Copy(GameObject original, Dictionary<UnityEngine.Object, UnityEngine.Object> copies)
        {
            var copy = new GameObject(original.name) { tag = original.tag, active_self = original.active_self };
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localScale = original.transform.localScale;
            copy.transform.rotation = original.transform.rotation;
            foreach (var component in original.components.Skip(1))
            {
                copies[component] = copy.Attach((Component)Activator.CreateInstance(component.GetType(), true));
            }
            foreach (Transform child in original.transform)
            {
                var child_copy = Copy(child.gameObject, copies);
                child_copy.transform.parent = copy.transform;
                child_copy.transform.localPosition = child.localPosition;
            }
            return copy;
        }

        /// <summary>Copies the public fields; a reference into the original points at the copy.</summary>
        static void CopyFields(UnityEngine.Object from, UnityEngine.Object to, Dictionary<UnityEngine.Object, UnityEngine.Object> copies)
        {
            // Only public fields that are not readonly are copied; Unity's Instantiate also copies
            // private fields marked SerializeField, which in this stub keep the values their
            // constructor gives.
            foreach (var field in from.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public).Where(f => !f.IsInitOnly))
            {
                var value = field.GetValue(from);
                if (value is UnityEngine.Object o && copies.TryGetValue(o, out var copy)) { value = copy; }
                field.SetValue(to, value);
            }
        }

        static void PhysicsStep()
        {
            foreach (var body in Live<Rigidbody2D>())
            {
                var p = body.transform.position;
                body.transform.position = new Vector3(p.x + body.velocity.x * fixed_step, p.y + body.velocity.y * fixed_step, p.z);
            }

            // Every pair of enabled colliders whose bounds overlap gets OnTriggerEnter2D, with no
            // Rigidbody2D or trigger flag needed, unlike Unity; there is no OnTriggerStay2D or
            // OnTriggerExit2D.
            var colliders = Live<Collider2D>().Where(c => c.enabled).ToList();
            var touching = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    if (colliders[i].bounds.Overlaps(colliders[j].bounds)) { touching.Add((colliders[i], colliders[j])); }
                }
            }
            foreach (var (a, b) in touching.Where(pair => !contacts.Contains(pair)).ToList())
            {
                SendTo(a.gameObject.components.OfType<MonoBehaviour>(), "OnTriggerEnter2D", true, b);
                SendTo(b.gameObject.components.OfType<MonoBehaviour>(), "OnTriggerEnter2D", true, a);
            }
            contacts = touching;
        }

        static void RunInvokes()
        {
            foreach (var invoke in invokes.ToList())
            {
                if (invoke.due > Time.time + 1e-5f || !invokes.Contains(invoke)) { continue; }
                invoke.due += invoke.rate;
                if (Running(invoke.target)) { Send(invoke.target, invoke.method); }
            }
        }

        /// <summary>OnBecameInvisible when an enabled sprite that was in the main camera's view leaves it.</summary>
        static void CheckVisibility()
        {
            // Only the main camera counts and OnBecameVisible is never sent; in Unity both
            // messages are sent, and any camera, the editor's scene view among them, can see a
            // sprite.
            var camera = Camera.main;
            if (camera == null) { return; }
            var view = camera.view;
            foreach (var sprite in Live<SpriteRenderer>())
            {
                bool was_visible = sprite.visible;
                sprite.visible = sprite.enabled && sprite.bounds.Overlaps(view);
                if (!was_visible || sprite.visible || !sprite.enabled) { continue; }
                SendTo(sprite.gameObject.components.OfType<MonoBehaviour>(), "OnBecameInvisible", false);
            }
        }

        static void FlushDestroyed()
        {
            foreach (var target in destroy_queue.ToList())
            {
                if (target is GameObject o && !o.destroyed) { Remove(o); }
            }
            destroy_queue.Clear();
        }

        static void Remove(GameObject o)
        {
            foreach (Transform child in o.transform) { Remove(child.gameObject); }
            o.transform.parent?.children.Remove(o.transform);
            // No OnDisable or OnDestroy message is sent, unlike Unity; the same holds for the
            // objects Clear drops on a reload.
            o.destroyed = true;
            objects.Remove(o);
            invokes.RemoveAll(i => ReferenceEquals(i.target.gameObject, o));
        }
    }
}
