// Stand-in for the Unity engine (UnityEngine): value types, maths, time, input, logging and the
// application paths, as plain .NET code.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public override string ToString() { return "(" + x.ToString("0.00") + ", " + y.ToString("0.00") + ")"; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(Vector3 a, float d) { return d * a; }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
        /// <summary>
        /// Exact comparison here; Unity's == also treats nearly equal vectors as equal.
        /// </summary>
        public static bool operator ==(Vector3 a, Vector3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
        public override bool Equals(object o) { return o is Vector3 v && this == v; }
        public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() << 2 ^ z.GetHashCode() >> 2; }
        public static float Distance(Vector3 a, Vector3 b) { Vector3 d = a - b; return (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z); }
        public override string ToString() { return "(" + x.ToString("0.00") + ", " + y.ToString("0.00") + ", " + z.ToString("0.00") + ")"; }
    }

    /// <summary>
    /// Empty here, while Unity's Quaternion has x, y, z and w components.
    /// </summary>
    public struct Quaternion
    {
    }

    public struct Color
    {
        public float r, g, b, a;
        // As in Unity, components are read in the 0 to 1 range.
        public Color(float r, float g, float b, float a = 1f)
        {
            // Clamps each component, which Unity's Color constructor does not do.
            this.r = Mathf.Clamp01(r); this.g = Mathf.Clamp01(g); this.b = Mathf.Clamp01(b); this.a = Mathf.Clamp01(a);
        }
        public override string ToString() { return "RGBA(" + r.ToString("0.000") + ", " + g.ToString("0.000") + ", " + b.ToString("0.000") + ", " + a.ToString("0.000") + ")"; }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class Mathf
    {
        public const float Rad2Deg = (float)(180.0 / Math.PI);
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        internal static float Clamp01(float v) { return v < 0 ? 0 : v > 1 ? 1 : v; }
        internal static int ClampIndex(int i, int size) { return i < 0 ? 0 : i >= size ? size - 1 : i; }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) { return random.Next(min, max); }
        public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
    }

    public enum KeyCode { None, Escape, F5 }

    public static class Input
    {
        public static Vector3 mousePosition { get; internal set; }
        public static bool GetKeyDown(KeyCode key) { return PlayerLoop.keysDown.Contains(key); }
    }

    public static class Time
    {
        public static float time { get; internal set; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720 here, while Unity reports the real window size.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public static class Application
    {
        static string persistentPath;
        public static int targetFrameRate { get; set; }
        public static string streamingAssetsPath { get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StreamingAssets"); } }

        /// <summary>Settable by the host and the tests; the folder is made when it is read.</summary>
        public static string persistentDataPath
        {
            get { string p = persistentPath ?? Path.Combine(Environment.CurrentDirectory, "PersistentData"); Directory.CreateDirectory(p); return p; }
            set { persistentPath = value; }
        }

        public static readonly List<string> openedURLs = new List<string>();

        public static void OpenURL(string url)
        {
            // Records and prints the URL instead of opening it as Unity does.
            openedURLs.Add(url);
            Console.WriteLine("OpenURL: " + url);
        }
    }
}
