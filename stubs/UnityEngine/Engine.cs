// Stand-in for the Unity engine API (UnityEngine): the player loop driven by the host (Engine), Time, Input, Screen and scene loading.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        internal const string DontDestroyScene = "DontDestroyOnLoad";
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<AsyncOperation> pendingOperations = new List<AsyncOperation>();
        internal static int deferAwake;
        public static Action<string> SceneBuilder;
        public static string ActiveScene { get; private set; } = "";

        public static void Step(float dt)
        {
            Time.Advance(dt);
            foreach (AsyncOperation op in pendingOperations.ToArray())
            {
                op.Complete();
                pendingOperations.Remove(op);
            }
            List<MonoBehaviour> behaviours = Behaviours();
            foreach (MonoBehaviour mb in behaviours)
            {
                if (!mb.Live || !mb.enabled || !mb.awoken || mb.started) continue;
                mb.started = true;
                Messages.Call(mb, "Start");
            }
            foreach (MonoBehaviour mb in behaviours)
            {
                if (mb.Live && mb.enabled && mb.started) Messages.Call(mb, "Update");
            }
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.done && co.owner.Live && co.Ready()) co.Advance();
            }
            foreach (MonoBehaviour mb in behaviours)
            {
                if (mb.Live && mb.enabled && mb.started) Messages.Call(mb, "LateUpdate");
            }
            Input.EndFrame();
        }

        public static void SetTouch(TouchPhase phase, Vector2 position) => Input.SetTouch(phase, position);
        public static void ClearTouch() => Input.SetTouches(new Touch[0]);
        public static void PressKey(KeyCode key) => Input.Press(key);

        public static void Reset()
        {
            foreach (GameObject go in Roots(null)) Object.Destroy(go);
            objects.Clear();
            coroutines.Clear();
            pendingOperations.Clear();
            deferAwake = 0;
            ActiveScene = "";
            Time.Reset();
            Input.Reset();
            PlayerPrefs.DeleteAll();
            Social.Reset();
            Random.InitState(0);
        }

        internal static void LoadScene(string sceneName)
        {
            foreach (GameObject go in Roots(ActiveScene)) Object.Destroy(go);
            ActiveScene = sceneName;
            Debug.Log("Scene loaded: " + sceneName);
            if (SceneBuilder == null) return;
            deferAwake++;
            try
            {
                SceneBuilder(sceneName);
            }
            finally
            {
                deferAwake--;
            }
            if (deferAwake > 0) return;
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (!mb.awoken && mb.Live) Messages.Wake(mb);
            }
        }

        private static List<MonoBehaviour> Behaviours() => objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();
        private static List<GameObject> Roots(string scene) => objects.Where(go => go.transform.parentRef is null && (scene == null || go.sceneName == scene)).ToList();
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }
        /// <summary>
        /// progress reads a fixed 0.9 until the operation completes, unlike Unity, where it rises
        /// from 0 as the load proceeds.
        /// </summary>
        public float progress { get; private set; } = 0.9f;

        internal void Complete()
        {
            isDone = true;
            progress = 1f;
        }
    }

    public static class Time
    {
        internal static double timeD;
        internal static double unscaledD;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time => (float)timeD;
        public static float realtimeSinceStartup => (float)unscaledD;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            timeD += deltaTime;
            unscaledD += dt;
            frameCount++;
        }

        internal static void Reset()
        {
            timeD = 0;
            unscaledD = 0;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        Return = 13,
        Escape = 27,
        Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    public static class Input
    {
        private static Touch[] current = new Touch[0];
        private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        public static Touch[] touches => (Touch[])current.Clone();
        public static int touchCount => current.Length;
        public static Vector3 mousePosition { get; private set; }
        public static bool anyKeyDown => pressed.Count > 0;
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);

        internal static void SetTouch(TouchPhase phase, Vector2 position)
        {
            SetTouches(new[] { new Touch { phase = phase, position = position } });
            mousePosition = position;
        }

        internal static void SetTouches(Touch[] touchesNow) => current = touchesNow;
        internal static void Press(KeyCode key) => pressed.Add(key);
        internal static void EndFrame() => pressed.Clear();

        internal static void Reset()
        {
            current = new Touch[0];
            pressed.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Screen size is fixed at 1920 by 1080 here, whereas Unity reports the actual window or
        /// display size.
        /// </summary>
        public static int width { get; } = 1920;
        public static int height { get; } = 1080;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly string sceneName;
        internal Scene(string sceneName) => this.sceneName = sceneName;
        public string name => sceneName;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene(Engine.ActiveScene);

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            Engine.pendingOperations.Add(op);
            // The scene is torn down and rebuilt at once inside this call, and isDone turns true
            // only at the start of the next Engine.Step. In Unity the load itself runs in the
            // background over later frames.
            Engine.LoadScene(sceneName);
            return op;
        }

        /// <summary>
        /// The old scene is destroyed and the new one built right away, unlike Unity, where
        /// SceneManager.LoadScene takes effect on the following frame.
        /// </summary>
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
    }
}
