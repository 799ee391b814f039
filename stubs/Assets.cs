// Stand-in for the rest of the Unity engine that the game's scripts call (not Unity): input, assets,
// UI, scenes and the player. Nothing is drawn; what would be drawn is kept for the example to print.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode { A, D, S, W }

    public static class Input
    {
        static HashSet<string> held = new HashSet<string>(), before = new HashSet<string>();
        static Dictionary<string, float> axes = new Dictionary<string, float>();
        static string[] joysticks = new string[0];

        public static float GetAxisRaw(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0f;
        /// <summary>True only on the frame the button goes down.</summary>
        public static bool GetButtonDown(string buttonName) => held.Contains(buttonName) && !before.Contains(buttonName);
        public static bool GetKey(KeyCode key) => held.Contains(key.ToString());
        public static string[] GetJoystickNames() => joysticks;

        /// <summary>The stand-in's own: the controllers connected, with nothing held.</summary>
        public static void Connect(string[] joystickNames)
        {
            joysticks = joystickNames;
            held.Clear();
            axes.Clear();
        }

        /// <summary>The stand-in's own: what is held for the coming frame; all else is released.</summary>
        public static void SetFrame(IEnumerable<string> buttons, Dictionary<string, float> axisValues)
        {
            before = held;
            held = new HashSet<string>(buttons);
            axes = axisValues;
        }
    }

    public class Material : Object { }

    public class Sprite : Object { }

    public class MeshRenderer : Component
    {
        public Material material;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }

    public class Camera : Behaviour
    {
        public static Camera main => Object.FindObjectOfType<Camera>();
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public static class Resources
    {
        /// <summary>One Material per file in that folder of Resources beside the program, sorted by name.</summary>
        public static Object[] LoadAll(string path)
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (!Directory.Exists(folder)) return new Object[0];
            return Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => (Object)new Material { name = Path.GetFileNameWithoutExtension(f) }).ToArray();
        }
    }

    public struct Color
    {
        public float r, g, b, a;
        public static Color green => new Color { g = 1, a = 1 };
    }

    /// <summary>Editor drawing: nothing is drawn.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    /// <summary>Kept for the run.</summary>
    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        public static void SetString(string key, string value) => values[key] = value;
        public static string GetString(string key) => values.TryGetValue(key, out string value) ? value : "";
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        /// <summary>Ends the run: the example stops at the end of the frame.</summary>
        public static void Quit() => Engine.quit = true;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class Slider : Behaviour
    {
        public float value;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };

        /// <summary>Takes effect at the end of the frame; a name with no scene is reported and nothing changes.</summary>
        public static void LoadScene(string sceneName)
        {
            if (Engine.scenes.ContainsKey(sceneName)) Engine.sceneToLoad = sceneName;
            else Console.Error.WriteLine($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings");
        }
    }
}
