// Plain stand-in for the engine's runtime services that the game's scripts call: Time, Input,
// PlayerPrefs, Application, Debug, the inspector marks, Animator, Camera and LineRenderer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>Scaled seconds since the start.</summary>
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    public enum KeyCode { None = 0, Space = 32 }

    /// <summary>Keyboard and mouse as the host sets them.</summary>
    public static class Input
    {
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static readonly Dictionary<int, bool> buttons = new Dictionary<int, bool>();

        public static Vector3 mousePosition { get; internal set; }

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static bool GetMouseButton(int button) => buttons.TryGetValue(button, out bool held) && held;

        internal static void EndFrame() => keysDown.Clear();

        internal static void Clear()
        {
            axes.Clear();
            keysDown.Clear();
            buttons.Clear();
            mousePosition = Vector3.zero;
        }
    }

    /// <summary>Values kept in memory and written to a file on Save; the host may move the file.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> s_values;
        private static string s_path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "top-down-game", "prefs.txt");

        public static string FilePath
        {
            get => s_path;
            set { s_path = value; s_values = null; }
        }

        private static Dictionary<string, string> Values => s_values ??= File.Exists(s_path)
            ? File.ReadAllLines(s_path).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();

        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) =>
            Values.TryGetValue(key, out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value.ToString(CultureInfo.InvariantCulture);
        public static void SetFloat(string key, float value) => Values[key] = value.ToString("R", CultureInfo.InvariantCulture);
        public static void DeleteKey(string key) => Values.Remove(key);
        public static void DeleteAll() => Values.Clear();

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(s_path)));
            File.WriteAllLines(s_path, Values.Select(p => p.Key + "=" + p.Value));
        }
    }

    public static class Application
    {
        public static void Quit() => EngineHost.QuitRequested = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }

    public sealed class SerializeField : Attribute { }
    public sealed class HideInInspector : Attribute { }
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public sealed class MinAttribute : Attribute { public MinAttribute(float min) { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }

    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    /// <summary>Keeps the parameter values it is given; a trigger reads as true once set.</summary>
    public class Animator : Behaviour
    {
        /// <summary>
        /// Any name is stored and a trigger stays set until ResetTrigger in this stub, unlike
        /// Unity, which warns on a parameter its controller lacks and clears a trigger once a
        /// transition uses it.
        /// </summary>
        private Dictionary<string, float> _parameters = new Dictionary<string, float>();

        public void SetTrigger(string name) => _parameters[name ?? ""] = 1;
        public void ResetTrigger(string name) => _parameters.Remove(name ?? "");
        public void SetBool(string name, bool value) => _parameters[name ?? ""] = value ? 1 : 0;
        public void SetFloat(string name, float value) => _parameters[name ?? ""] = value;
        public bool GetBool(string name) => GetFloat(name) != 0;
        public float GetFloat(string name) => _parameters.TryGetValue(name ?? "", out float value) ? value : 0;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 in this stub, unlike Unity, which reports the real window size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    /// <summary>An orthographic camera on a fixed screen.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        private float PixelsPerUnit => Screen.height / (2 * orthographicSize);

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 offset = position - transform.position;
            return new Vector3(Screen.width / 2f + offset.x * PixelsPerUnit, Screen.height / 2f + offset.y * PixelsPerUnit, offset.z);
        }
    }

    public class LineRenderer : Behaviour
    {
        private Vector3[] _positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position) => _positions[index] = position;
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// A coroutine yielding this resumes after one frame in this stub, since Coroutine.Ready
        /// treats it as any other value, unlike Unity, which waits until the operation is done.
        /// </summary>
        public bool isDone { get; internal set; }
    }
}
