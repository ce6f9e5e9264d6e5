// Stand-in for the Unity engine API (UnityEngine): engine services, assets, built-in components, 2D physics, camera, Social and Analytics.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Debug
    {
        private static string Text(object message) => message == null ? "Null" : message.ToString();
        public static void Log(object message) => Console.Out.WriteLine(Text(message));
        /// <summary>
        /// Writes to standard output with an "Error: " prefix, unlike Unity, which records it as an
        /// error entry in its log.
        /// </summary>
        public static void LogError(object message) => Console.Out.WriteLine("Error: " + Text(message));
    }

    public static class Application
    {
        private static string persistentPath;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;
        public static string streamingAssetsPath { get; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        /// <summary>
        /// Settable in this stub, unlike Unity, where persistentDataPath is read-only. The default
        /// folder is created on first read, with the temp folder as fallback.
        /// </summary>
        public static string persistentDataPath
        {
            get { return persistentPath ??= DefaultPersistentPath(); }
            set { persistentPath = value; }
        }

        private static string DefaultPersistentPath()
        {
            string baseDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            try
            {
                if (string.IsNullOrEmpty(baseDir)) throw new IOException("no local application data folder");
                return Directory.CreateDirectory(Path.Combine(baseDir, "GartaLin")).FullName;
            }
            catch (Exception)
            {
                return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "GartaLin")).FullName;
            }
        }

        /// <summary>
        /// Only logs the URL, unlike Unity, which opens it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }

    /// <summary>
    /// Values live in a process-wide dictionary and are never written to disk, unlike Unity, which
    /// keeps them between runs.
    /// </summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static int GetInt(string key, int defaultValue) => values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static string GetString(string key, string defaultValue) => values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void DeleteAll() => values.Clear();
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class SerializeField : Attribute { }

    public class ScriptableObject : Object { }

    public sealed class Sprite : Object { }

    public sealed class AudioClip : Object { }

    public class Material : Object
    {
        private Dictionary<string, float> floats = new Dictionary<string, float>();
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float value) ? value : 0f;

        protected override Object CloneObject()
        {
            var copy = (Material)base.CloneObject();
            copy.floats = new Dictionary<string, float>(floats);
            return copy;
        }
    }

    public sealed class AssetBundle : Object
    {
        public static AssetBundle LoadFromFile(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return null;
            return new AssetBundle { name = Path.GetFileName(path) };
        }

        /// <summary>
        /// Always returns null, unlike Unity, which returns the named asset when the bundle holds
        /// it.
        /// </summary>
        public T LoadAsset<T>(string name) where T : Object => null;
    }

    public class AudioSource : Behaviour
    {
        public bool mute { get; set; }

        public void PlayOneShot(AudioClip clip)
        {
            if (!mute) Debug.Log("audio: play " + clip.name);
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            if (clip != null) Debug.Log("audio: play " + clip.name + " at " + position);
        }
    }

    public class Animator : Behaviour
    {
        private Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
    }

    public sealed class CanvasGroup : Behaviour
    {
        private float alphaValue = 1f;

        public float alpha
        {
            get { return alphaValue; }
            set { alphaValue = Mathf.Clamp01(value); }
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Collider2D : Behaviour
    {
        /// <summary>
        /// Treats every collider as an axis-aligned box the size of the transform's lossy scale.
        /// This ignores rotation and any collider size or offset, unlike Unity, which uses the
        /// collider's own shape.
        /// </summary>
        internal bool Meets(Vector2 point, float radius)
        {
            Vector3 p = transform.position;
            Vector3 s = transform.lossyScale;
            float cx = p.x;
            float cy = p.y;
            float hw = Math.Abs(s.x) / 2f;
            float hh = Math.Abs(s.y) / 2f;
            float dx = point.x - Mathf.Clamp(point.x, cx - hw, cx + hw);
            float dy = point.y - Mathf.Clamp(point.y, cy - hh, cy + hh);
            return dx * dx + dy * dy <= radius * radius;
        }
    }

    public class BoxCollider2D : Collider2D { }

    public struct RaycastHit2D
    {
        private readonly Collider2D hitCollider;
        internal RaycastHit2D(Collider2D hitCollider) => this.hitCollider = hitCollider;
        public Transform transform => hitCollider != null ? hitCollider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.hitCollider != null;
    }

    public static class Physics2D
    {
        /// <summary>
        /// Direction and distance are ignored, unlike Unity, which returns the first collider along
        /// the cast. Both casts only test colliders at the origin, widened by the radius, and among
        /// several hits the lowest z wins.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity) => Overlap(origin, 0f);
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = Mathf.Infinity) => Overlap(origin, radius);

        private static RaycastHit2D Overlap(Vector2 point, float radius)
        {
            Collider2D best = null;
            float bestZ = 0f;
            foreach (GameObject go in Engine.objects)
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    if (c is not Collider2D collider || !collider.enabled || !collider.Meets(point, radius)) continue;
                    float z = go.transform.position.z;
                    if (best is null || z <= bestZ)
                    {
                        best = collider;
                        bestZ = z;
                    }
                }
            }
            return best is null ? default(RaycastHit2D) : new RaycastHit2D(best);
        }
    }

    public sealed class Camera : Behaviour
    {
        private const float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.objects)
                {
                    if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                    Camera cam = go.GetComponent<Camera>();
                    if (cam is not null && cam.enabled) return cam;
                }
                return null;
            }
        }

        private float UnitsPerPixel => 2f * orthographicSize / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float u = UnitsPerPixel;
            return new Vector3(c.x + (position.x - Screen.width / 2f) * u, c.y + (position.y - Screen.height / 2f) * u, c.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float u = UnitsPerPixel;
            return new Vector3((position.x - c.x) / u + Screen.width / 2f, (position.y - c.y) / u + Screen.height / 2f, position.z - c.z);
        }
    }

    public static class Social
    {
        private static readonly List<IScore> reported = new List<IScore>();
        public static ILocalUser localUser { get; } = new LocalUser();
        public static ILeaderboard CreateLeaderboard() => new Leaderboard();

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            reported.Add(new Score { leaderboardID = board, value = score, userID = localUser.id });
            callback?.Invoke(true);
        }

        internal static IScore[] ScoresFor(string id) => reported.Where(s => s.leaderboardID == id).ToArray();
        internal static void Reset() => reported.Clear();

        private sealed class LocalUser : ILocalUser
        {
            public string id => "local";
        }

        private sealed class Score : IScore
        {
            public string leaderboardID { get; set; }
            public long value { get; set; }
            public string userID { get; set; }
        }

        private sealed class Leaderboard : ILeaderboard
        {
            public string id { get; set; }
            public IScore[] scores { get; private set; } = new IScore[0];

            public void LoadScores(Action<bool> callback)
            {
                scores = ScoresFor(id);
                callback?.Invoke(true);
            }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string id { get; }
    }

    public interface IScore
    {
        string leaderboardID { get; set; }
        long value { get; set; }
        string userID { get; }
    }

    public interface ILeaderboard
    {
        string id { get; set; }
        IScore[] scores { get; }
        void LoadScores(Action<bool> callback);
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    public static class AnalyticsEvent
    {
        public static AnalyticsResult ScreenVisit(string screenName, IDictionary<string, object> eventData = null) => Report("ScreenVisit " + screenName);

        /// <summary>
        /// Only logs and always returns Ok, unlike Unity, which sends the event to the Analytics
        /// service.
        /// </summary>
        internal static AnalyticsResult Report(string text)
        {
            Debug.Log("analytics: " + text);
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.Analytics.Experimental
{
    public static class AnalyticsEvent
    {
        public static AnalyticsResult LevelFail(int levelIndex, string levelName = null, IDictionary<string, object> eventData = null) => Level("LevelFail", levelIndex);
        public static AnalyticsResult LevelQuit(int levelIndex, string levelName = null, IDictionary<string, object> eventData = null) => Level("LevelQuit", levelIndex);
        public static AnalyticsResult LevelSkip(int levelIndex, string levelName = null, IDictionary<string, object> eventData = null) => Level("LevelSkip", levelIndex);

        private static AnalyticsResult Level(string kind, int levelIndex) => Analytics.AnalyticsEvent.Report(kind + " " + levelIndex);
    }
}
