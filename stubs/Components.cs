// Stand-in for the engine's built-in components, written from how src/ calls them: not the
// engine's own code. There is no picture and no sound: a sprite is a size, a clip is a length.
using System;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    /// <summary>An orthographic camera; the main one is the active camera tagged MainCamera.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        /// <summary>The viewport, as fractions of the screen.</summary>
        public Rect rect = new Rect(0, 0, 1, 1);

        public static Camera main
        {
            get
            {
                foreach (var camera in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    if (camera.GetComponent<Camera>() is Camera found) { return found; }
                }
                return null;
            }
        }

        public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);

        float half_width => orthographicSize * pixelRect.width / pixelRect.height;

        public Vector3 ScreenToWorldPoint(Vector3 point)
        {
            var pixels = pixelRect;
            var center = transform.position;
            return new Vector3(
                center.x + ((point.x - pixels.x) / pixels.width * 2f - 1f) * half_width,
                center.y + ((point.y - pixels.y) / pixels.height * 2f - 1f) * orthographicSize,
                center.z + point.z);
        }

        /// <summary>What the camera sees, in x and y.</summary>
        internal Bounds view => new Bounds(transform.position, new Vector3(half_width * 2f, orthographicSize * 2f, 0f));
    }

    public class SpriteRenderer : Behaviour
    {
        /// <summary>The sprite's size in world units, set by whoever builds the object.</summary>
        public Vector2 size;
        internal bool visible;
        public Bounds bounds => new Bounds(transform.position, new Vector3(size.x, size.y, 0f));
    }

    /// <summary>A box trigger: its object's sprite bounds.</summary>
    public class Collider2D : Behaviour
    {
        internal Bounds bounds => GetComponent<SpriteRenderer>()?.bounds ?? new Bounds(transform.position, Vector3.zero);
    }

    public enum ForceMode2D { Impulse }

    /// <summary>No gravity; the physics step moves its object by its velocity.</summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1f;

        /// <summary>An impulse: adds force / mass to the velocity.</summary>
        public void AddForce(Vector2 force, ForceMode2D mode) =>
            velocity = new Vector2(velocity.x + force.x / mass, velocity.y + force.y / mass);
    }

    /// <summary>Records the triggers it is given; there is no animation.</summary>
    public class Animator : Behaviour
    {
        internal readonly HashSet<string> triggers = new HashSet<string>();
        public void SetTrigger(string name) => triggers.Add(name);
        public void ResetTrigger(string name) => triggers.Remove(name);
        public void Rebind() => triggers.Clear();
    }

    /// <summary>A silent clip: only its length.</summary>
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    /// <summary>Plays a clip on unscaled time: it plays until its length runs out, unless it loops.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public float time;
        internal bool playing;

        public bool isPlaying => playing && clip != null;
        public void Play() => playing = true;

        public void Stop()
        {
            playing = false;
            time = 0f;
        }

        /// <summary>Plays the clip over whatever plays; there is no sound to mix, so nothing changes.</summary>
        public void PlayOneShot(AudioClip clip) { }

        /// <summary>Plays the clip from a place of its own, so it outlives the caller; nothing to mix here either.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }

        internal void Advance(float seconds)
        {
            if (!isPlaying) { return; }
            time += seconds;
            if (time < clip.length) { return; }
            if (loop) { time %= clip.length; }
            else { Stop(); }
        }
    }

    /// <summary>Holds the line it is given.</summary>
    public class LineRenderer : Component
    {
        Vector3[] positions = new Vector3[0];
        public Material material;
        public Color startColor, endColor;
        public float startWidth;

        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, value);
        }

        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; }
    }

    public class RectTransform : Component
    {
        public Vector2 sizeDelta;
    }

    /// <summary>The alpha a UI graphic is drawn with; a cross-fade moves it linearly over its duration.</summary>
    public class CanvasRenderer
    {
        float from = 1f, to = 1f, start, duration;
        bool unscaled;

        public void SetAlpha(float alpha) => from = to = alpha;

        public float GetAlpha()
        {
            float done = duration <= 0f ? 1f : Mathf.Clamp(((unscaled ? Time.unscaledTime : Time.time) - start) / duration, 0f, 1f);
            return from + (to - from) * done;
        }

        internal void CrossFade(float alpha, float seconds, bool ignoreTimeScale)
        {
            from = GetAlpha();
            to = alpha;
            duration = seconds;
            unscaled = ignoreTimeScale;
            start = unscaled ? Time.unscaledTime : Time.time;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Color color;
        public CanvasRenderer canvasRenderer { get; } = new CanvasRenderer();

        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) =>
            canvasRenderer.CrossFade(alpha, duration, ignoreTimeScale);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { buildIndex = 0 };

        /// <summary>At the end of the frame every object of the scene is destroyed and the scene is built again.</summary>
        public static void LoadScene(int sceneBuildIndex) => Host.reload = true;
    }
}

namespace UnityEngine.Analytics
{
    /// <summary>
    /// Stand-in for the analytics service: no network. Each event prints one line with its
    /// properties, in order, to standard output, and is kept for a caller to read.
    /// </summary>
    public static class Analytics
    {
        public static readonly List<(string name, IDictionary<string, object> properties)> sent =
            new List<(string, IDictionary<string, object>)>();

        public static void CustomEvent(string customEventName) =>
            CustomEvent(customEventName, new Dictionary<string, object>());

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            sent.Add((customEventName, eventData));
            var line = "analytics: " + customEventName;
            foreach (var pair in eventData) { line += $" {pair.Key}={pair.Value}"; }
            Console.WriteLine(line);
        }
    }
}

namespace UnityStandardAssets.CrossPlatformInput
{
    /// <summary>Buttons and axes as the host sets them before each frame.</summary>
    public static class CrossPlatformInputManager
    {
        public static bool GetButtonDown(string name) => Host.buttons_down.Contains(name);
        public static bool GetButtonUp(string name) => Host.buttons_up.Contains(name);
        public static float GetAxisRaw(string name) => Host.axes.TryGetValue(name, out var value) ? value : 0f;
    }
}
