// A plain stand-in of the Unity engine's static services (Time, Input, Screen, Application, Debug,
// PlayerPrefs, Resources, LayerMask) and of the project settings it reads at run time
// (ProjectSettings/ProjectSettings.json: tags, layers and input axes), for running the scripts
// outside the engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1f;
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Reset()
        {
            deltaTime = time = realtimeSinceStartup = 0;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }

        internal static void BeginFrame(float realSeconds)
        {
            frameCount++;
            realtimeSinceStartup += realSeconds;
            deltaTime = realSeconds * timeScale;
            time += deltaTime;
        }
    }

    public static class Input
    {
        public static bool GetKey(KeyCode key) { return Host.keysHeld.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return Host.keysDown.Contains(key); }
        public static bool GetMouseButton(int button) { return Host.mouseHeld.Contains(button); }
        public static bool GetMouseButtonDown(int button) { return Host.mouseDown.Contains(button); }
        public static Vector3 mousePosition { get { return Host.mousePosition; } }
        public static string inputString { get { return Host.typed; } }
        public static bool anyKeyDown { get { return Host.keysDown.Count > 0 || Host.mouseDown.Count > 0; } }

        /// <summary>Key axes answer -1, 0 or 1 at once (no smoothing); mouse axes the motion times sensitivity.</summary>
        public static float GetAxis(string axisName) { return GetAxisRaw(axisName); }

        public static float GetAxisRaw(string axisName)
        {
            if (!ProjectSettings.Axes.TryGetValue(axisName, out var axis))
                throw new ArgumentException("Input Axis " + axisName + " is not setup.");
            if (axis.mouse == "x") return Host.mouseDelta.x * axis.sensitivity;
            if (axis.mouse == "y") return Host.mouseDelta.y * axis.sensitivity;
            float value = 0;
            if (axis.positive != null && GetKey(KeyName(axis.positive))) value += 1;
            if (axis.negative != null && GetKey(KeyName(axis.negative))) value -= 1;
            return value;
        }

        static KeyCode KeyName(string name) { return (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }
    }

    public static class Screen
    {
        /// <summary>
        /// These are writable fields with fixed starting values, changed only by SetResolution or
        /// direct assignment. Unity's Screen.width and Screen.height are read-only and report the
        /// real window size.
        /// </summary>
        public static int width = 1280;
        public static int height = 720;
        public static bool fullScreen;
        /// <summary>
        /// Always 1920 by 1080 here, unlike Unity, which reports the display's actual resolution.
        /// </summary>
        public static Resolution currentResolution { get { return new Resolution { width = 1920, height = 1080 }; } }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class Application
    {
        public static bool isPlaying { get; internal set; } = true;
        internal static bool quitting;
        static bool quitCancelled;

        /// <summary>
        /// Points at the src folder under Root here, while in the Unity editor dataPath is the
        /// project's Assets folder.
        /// </summary>
        public static string dataPath { get { return Path.Combine(ProjectSettings.Root, "src"); } }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
        public static string loadedLevelName { get { return Host.loadedLevels.Count == 0 ? "" : Host.loadedLevels[Host.loadedLevel]; } }

        /// <summary>The level loads at the start of the next frame, through the host's builder for that name.</summary>
        public static void LoadLevel(string name) { Host.pendingLevel = name; }

        public static void Quit()
        {
            quitCancelled = false;
            Host.Broadcast("OnApplicationQuit");
            if (!quitCancelled) quitting = true;
        }

        public static void CancelQuit() { quitCancelled = true; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        /// <summary>
        /// Draws nothing here, while Unity draws the ray in the editor's Scene view for the given
        /// duration.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }

    public static class PlayerPrefs
    {
        public static string path = Path.Combine(Path.GetTempPath(), "playerprefs.json");

        // Nothing sets a key, so the saved store is empty.
        public static void Save() { File.WriteAllText(path, "{}"); }
    }

    public static class Resources
    {
        /// <summary>An asset file of that name under src/Resources: a .mat gives a Material, other files a TextAsset.</summary>
        public static Object Load(string path)
        {
            string folder = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(folder)) return null;
            string file = Directory.GetFiles(folder, Path.GetFileName(path) + ".*").OrderBy(f => f).FirstOrDefault();
            if (file == null) return null;
            // The Material gets a null shader and none of the settings stored in the .mat file,
            // unlike Unity's Resources.Load, which returns the saved material.
            if (file.EndsWith(".mat")) return new Material((Shader)null) { name = Path.GetFileName(path) };
            return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
        }
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int bits) { return new LayerMask { value = bits }; }

        public static int NameToLayer(string layerName)
        {
            return ProjectSettings.Layers.TryGetValue(layerName, out int layer) ? layer : -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }

    /// <summary>The project's settings file, found in the nearest folder upward that holds ProjectSettings/.</summary>
    static class ProjectSettings
    {
        internal class Axis
        {
            public string name { get; set; }
            public string positive { get; set; }
            public string negative { get; set; }
            public string mouse { get; set; }
            public float sensitivity { get; set; } = 1f;
        }

        class File
        {
            public string[] tags { get; set; }
            public Dictionary<string, int> layers { get; set; }
            public Axis[] axes { get; set; }
        }

        static string root;
        static File file;

        internal static string Root
        {
            get
            {
                if (root == null)
                    foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                        for (var dir = new DirectoryInfo(start); dir != null && root == null; dir = dir.Parent)
                            if (Directory.Exists(Path.Combine(dir.FullName, "ProjectSettings"))) root = dir.FullName;
                return root ?? Directory.GetCurrentDirectory();
            }
        }

        static File Settings
        {
            get
            {
                return file ?? (file = JsonSerializer.Deserialize<File>(System.IO.File.ReadAllText(
                    Path.Combine(Root, "ProjectSettings", "ProjectSettings.json"))));
            }
        }

        internal static Dictionary<string, int> Layers { get { return Settings.layers; } }

        internal static Dictionary<string, Axis> Axes { get { return Settings.axes.ToDictionary(a => a.name); } }
    }
}
