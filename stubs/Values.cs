// Stand-in for the engine's value types, written from how src/ uses them: not the engine's own code.
using System;
using StandIn;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public Vector3(float x, float y) : this(x, y, 0f) { }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 down => new Vector3(0, -1, 0);
        public static Vector3 left => new Vector3(-1, 0, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);

        public void Normalize()
        {
            float length = (float)Math.Sqrt(x * x + y * y + z * z);
            this = length > 1e-5f ? new Vector3(x / length, y / length, z / length) : zero;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
    }

    /// <summary>A rotation in 2D: an angle in degrees about z.</summary>
    public struct Quaternion
    {
        internal float angle;
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color red => new Color(1, 0, 0, 1);
        public static Color black => new Color(0, 0, 0, 1);
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public Vector2 size => new Vector2(width, height);
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 extents => size * 0.5f;
        /// <summary>Whether two boxes overlap in x and y; z is draw order only.</summary>
        internal bool Overlaps(Bounds other) =>
            Math.Abs(center.x - other.center.x) < extents.x + other.extents.x &&
            Math.Abs(center.y - other.center.y) < extents.y + other.extents.y;
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public static float Repeat(float t, float length) => Clamp(t - (float)Math.Floor(t / length) * length, 0f, length);
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float Abs(float f) => Math.Abs(f);
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
    }

    /// <summary>One seeded generator for the whole run, so a run repeats exactly.</summary>
    public static class Random
    {
        /// <summary>
        /// The seed is fixed, unlike Unity, whose generator starts from a seed that differs from
        /// run to run.
        /// </summary>
        internal static System.Random generator = new System.Random(1);
        /// <summary>The maximum is excluded.</summary>
        public static int Range(int min, int max) => min >= max ? min : generator.Next(min, max);
        public static float Range(float min, float max) => min + (float)generator.NextDouble() * (max - min);
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        internal static float unscaledTime;
        public static float timeScale { get; set; } = 1f;
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1280;
        public static int height { get; internal set; } = 720;
    }

    public static class Application
    {
        /// <summary>The version of the program that runs the game.</summary>
        public static string version =>
            System.Reflection.Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? "";
    }

    public static class Debug
    {
        /// <summary>
        /// Writes to standard error with an "error: " prefix, unlike Unity, which logs to its
        /// console.
        /// </summary>
        public static void LogError(object message) => Console.Error.WriteLine("error: " + message);
    }

    public static class Input
    {
        public static string[] GetJoystickNames() => Host.joysticks.ToArray();
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }
}
