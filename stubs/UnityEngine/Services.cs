// Stand-in for the Unity engine's services and plain components (not Unity itself): time, input,
// screen, camera, animator, sound, UI and scenes, with only the members the scripts, the UniRx
// stand-in and the example call. What the screen and speakers would show is printed as a line.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time => (float)Engine.time;
        public static float deltaTime => Engine.deltaTime;
        public static float unscaledDeltaTime => Engine.FrameTime;
        public static float timeScale { get; set; } = 1;
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, LeftShift, RightShift, LeftControl, RightControl,
        UpArrow, DownArrow, LeftArrow, RightArrow,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), previous = new HashSet<KeyCode>();
        static bool clicked;

        /// <summary>The host sets the keys held and the click, if any, before each frame.</summary>
        public static void Feed(IEnumerable<KeyCode> keys, Vector3? click)
        {
            previous = held;
            held = new HashSet<KeyCode>(keys);
            clicked = click.HasValue;
            if (clicked) mousePosition = click.Value;
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !previous.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !held.Contains(key) && previous.Contains(key);
        public static bool anyKeyDown => clicked || held.Any(k => !previous.Contains(k));
        /// <summary>
        /// Only button 0 ever reports a press here, and any fed click counts for it. Unity also
        /// reports presses of buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && clicked;
        public static Vector3 mousePosition { get; private set; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 640;
        public static int height { get; private set; } = 480;

        /// <summary>
        /// Width and height change at once here, and fullscreen and the refresh rate are ignored.
        /// Unity applies a new resolution only when the current frame ends.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen, int preferredRefreshRate)
        {
            width = w;
            height = h;
            Engine.Log($"window {w}x{h}");
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Log("log " + message);
        public static void LogError(object message) => Engine.Log("error " + message);
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        /// <summary>
        /// Takes the first live Camera with no tag check. Unity returns the first enabled camera
        /// tagged MainCamera.
        /// </summary>
        public static Camera main => Engine.Live<Camera>().FirstOrDefault();

        /// <summary>For an orthographic camera: screen pixels to the world, keeping the camera's depth plus z.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width * 2 - 1) * orthographicSize * Screen.width / Screen.height,
                c.y + (p.y / Screen.height * 2 - 1) * orthographicSize, c.z + p.z);
        }
    }

    public class Animator : Behaviour
    {
        internal readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public float speed = 1;
        public void SetBool(string name, bool value) => bools[name] = value;
    }

    public class AudioClip : Object
    {
        public string name;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public void Play() => Sound("play " + clip?.name);
        public void Stop() => Sound("stop " + clip?.name);
        public void PlayOneShot(AudioClip c) => Sound("one-shot " + c?.name);

        void Sound(string what)
        {
            if (!this)
                throw new MissingReferenceException("The object of type 'AudioSource' has been destroyed but you are still trying to access it.");
            Engine.Log("sound " + what);
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        string value = "";
        public Color color = Color.white;

        public string text
        {
            get => value;
            set
            {
                if (this.value != value && gameObject.activeInHierarchy) Engine.Log($"text {gameObject.name} \"{value}\"");
                this.value = value;
            }
        }
    }

    public class Image : Behaviour
    {
        public Color color = Color.white;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scene is replaced at the end of the frame.</summary>
        public static void LoadScene(string name) => Engine.sceneToLoad = name;
    }
}
