// A stand-in for the Unity engine, written for this project: animation, sound, lights, time,
// input, cursor, application, UI, scene loading and the image effects, each as plain state that
// the host's part can set and read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Keeps its parameters; an animation event sends a method to the animator's object a set
    /// time after its trigger is set, and a timed pose moves a part, found by name below the
    /// animator's object, to a local position a set time after it, as a clip's curves would.
    /// </summary>
    public class Animator : Behaviour
    {
        public float speed = 1;
        public Dictionary<string, (string method, float time)> events = new Dictionary<string, (string, float)>();
        public Dictionary<string, List<(string part, Vector3 position, float time)>> poses = new Dictionary<string, List<(string, Vector3, float)>>();
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && v is bool b && b;
        public float GetFloat(string name) => parameters.TryGetValue(name, out object v) && v is float f ? f : 0;

        public void SetTrigger(string name)
        {
            parameters[name] = true;
            if (poses.TryGetValue(name, out var moves))
            {
                foreach (var (part, position, time) in moves)
                {
                    Engine.Schedule(this, name, time, -1, () => Pose(transform, part, position));
                }
            }
            if (events.TryGetValue(name, out var e))
            {
                Engine.Schedule(this, name, e.time, -1, () => gameObject.SendMessage(e.method, SendMessageOptions.DontRequireReceiver));
            }
        }

        static bool Pose(Transform t, string part, Vector3 position)
        {
            if (t.name == part)
            {
                t.localPosition = position;
                return true;
            }
            foreach (Transform child in t)
            {
                if (Pose(child, part, position))
                {
                    return true;
                }
            }
            return false;
        }
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = enabled;
        public void Pause() => isPlaying = false;
        public void Stop() => isPlaying = false;
    }

    public class Light : Behaviour
    {
        public float range = 10;
        public float intensity = 1;
    }

    public class TrailRenderer : Component
    {
        public float startWidth = 1;
        public float time = 5;
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float deltaTime => Engine.frameTime * timeScale;
    }

    public enum KeyCode
    {
        None, Space, Escape, A, D, E, Q, S, W, LeftShift, LeftControl, LeftAlt, Mouse0, Mouse1, Mouse2
    }

    /// <summary>
    /// The host says which keys are held each frame and how far the mouse moves; axes follow
    /// Unity's default input settings.
    /// </summary>
    public static class Input
    {
        public static float mouseMove;
        internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();

        public static void Hold(params KeyCode[] keys)
        {
            before = held;
            held = new HashSet<KeyCode>(keys);
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !before.Contains(key);

        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal": return Pair(KeyCode.D, KeyCode.A);
                case "Vertical": return Pair(KeyCode.W, KeyCode.S);
                case "Jump": return Any(KeyCode.Space);
                case "Fire1": return Any(KeyCode.LeftControl, KeyCode.Mouse0);
                case "Fire2": return Any(KeyCode.LeftAlt, KeyCode.Mouse1);
                case "Fire3": return Any(KeyCode.LeftShift, KeyCode.Mouse2);
                case "Mouse X": return mouseMove;
            }
            throw new ArgumentException($"Input Axis {axisName} is not setup.");
        }

        static float Pair(KeyCode positive, KeyCode negative) => Any(positive) - Any(negative);
        static float Any(params KeyCode[] keys) => keys.Any(held.Contains) ? 1 : 0;
    }

    public enum CursorLockMode
    {
        None,
        Locked
    }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public static class Application
    {
        public static bool quitRequested;

        public static void Quit() => quitRequested = true;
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
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// LoadScene ends the frame by emptying the scene and running what the host registered under
    /// that name.
    /// </summary>
    public static class SceneManager
    {
        public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static string loadedScene;
        internal static string pending;

        public static void LoadScene(string sceneName) => pending = sceneName;
    }
}

namespace UnityStandardAssets.ImageEffects
{
    public class MotionBlur : UnityEngine.Behaviour
    {
        public float blurAmount;
    }

    public class Blur : UnityEngine.Behaviour
    {
    }

    public class ScreenOverlay : UnityEngine.Behaviour
    {
        public float intensity;
    }
}
