// Stand-in for the Unity engine, not the engine itself: vectors, colours, maths, chance, the
// screen, input, scene loading, resources and sound, holding only the members that the project
// calls. It draws nothing and plays nothing: a sound is one printed line.
using System;
using System.IO;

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

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public static class Mathf
    {
        public static int Max(params int[] values) { return System.Linq.Enumerable.Max(values); }
        public static int Min(int a, int b) { return Math.Min(a, b); }
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
    }

    public static class Random
    {
        private static System.Random random = new System.Random();

        // The upper bound is left out.
        public static int Range(int min, int max) { return random.Next(min, max); }
        public static float value { get { return (float)random.NextDouble(); } }
    }

    public static class Time
    {
        // Counted up by the player, once a frame.
        public static int frameCount;
    }

    // The screen is 240 x 400 pixels, 0.01 world unit a pixel, centred on 0,0.
    public class Camera
    {
        public static Camera main = new Camera();

        public Vector3 ScreenToWorldPoint(Vector3 p) { return new Vector3((p.x - 120) * 0.01f, (p.y - 200) * 0.01f, p.z); }
    }

    // The player sets the tap and the button for the one frame they happen in.
    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool mouseDown;
        public static string buttonDown;

        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
        public static bool GetButtonDown(string buttonName) { return buttonName == buttonDown; }
    }

    // The scene asked for is made by the player at the end of the frame.
    public static class Application
    {
        public static string levelToLoad;

        public static void LoadLevel(string name) { levelToLoad = name; }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    // Reads a file under Resources/ beside the running program, whatever its ending.
    public static class Resources
    {
        public static Object Load(string path)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            return new TextAsset { name = path, text = File.ReadAllText(Directory.GetFiles(dir, Path.GetFileName(path) + ".*")[0]) };
        }
    }

    public class AudioClip : Object
    {
    }

    // Plays nothing: Play, Stop and PlayOneShot print the source's name and the clip's.
    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume;
        public bool loop;

        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; Print(clip.name); }
        public void Stop() { isPlaying = false; Print("stop"); }
        public void PlayOneShot(AudioClip clip, float volumeScale) { Print(clip.name); }

        private void Print(string what) { Console.WriteLine(Time.frameCount + " " + gameObject.name + " " + what); }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }
}
