// Stand-in for the Unity engine's runtime services: Time, Input, Screen, Debug and PlayerPrefs.
// Time, Input and Screen are set by whoever plays the engine's part; Debug writes to the console;
// PlayerPrefs keeps its values in a file in the working directory.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum KeyCode
    {
        None,
        LeftArrow,
        RightArrow,
        UpArrow,
        DownArrow,
        X,
        Z
    }

    /// <summary>
    /// Both are settable here and change only when set, unlike Unity, where both are read-only and
    /// advance each frame.
    /// </summary>
    public static class Time
    {
        public static float deltaTime { get; set; }
        public static float unscaledTime { get; set; }
    }

    public static class Input
    {
        /// <summary>
        /// The keys held down; the engine's driver fills it.
        /// </summary>
        public static readonly HashSet<KeyCode> heldKeys = new HashSet<KeyCode>();
        public static readonly HashSet<int> heldMouseButtons = new HashSet<int>();

        public static Vector3 mousePosition { get; set; }

        public static bool GetKey(KeyCode key) => heldKeys.Contains(key);

        public static bool GetMouseButton(int button) => heldMouseButtons.Contains(button);
    }

    /// <summary>
    /// Both are settable and default to 1024 by 768, unlike Unity, where both are read-only and
    /// report the window size.
    /// </summary>
    public static class Screen
    {
        public static int width { get; set; } = 1024;
        public static int height { get; set; } = 768;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine($"Warning: {message}");
        public static void LogError(object message) => Console.WriteLine($"Error: {message}");
    }

    public static class PlayerPrefs
    {
        private const string FILE_NAME = "PlayerPrefs.txt";
        private static Dictionary<string, int> values;

        private static Dictionary<string, int> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, int>();
                    if (File.Exists(FILE_NAME))
                    {
                        foreach (string line in File.ReadAllLines(FILE_NAME))
                        {
                            int separator = line.LastIndexOf('=');
                            values[line.Substring(0, separator)] = int.Parse(line.Substring(separator + 1));
                        }
                    }
                }
                return values;
            }
        }

        public static void SetInt(string key, int value) => Values[key] = value;

        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out int value) ? value : defaultValue;

        public static void Save()
        {
            var lines = new List<string>();
            foreach (KeyValuePair<string, int> entry in Values)
                lines.Add($"{entry.Key}={entry.Value}");
            File.WriteAllLines(FILE_NAME, lines);
        }
    }
}
