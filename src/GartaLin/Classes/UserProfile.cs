using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using GartaLin.Services;

namespace GartaLin.Classes
{
    /// <summary>
    /// The player's saved progress: a key-value storage of ints, bools and strings.
    /// </summary>
    public class UserProfile
    {
        public Dictionary<string, object> storage = new Dictionary<string, object>();

        public string mode = "story";

        /// <summary>
        /// Keys of progress that each game mode keeps apart.
        /// </summary>
        public string MODE_PREFIX(string key)
        {
            return mode + "_" + key;
        }

        public T GetStorageObject<T>(string key)
        {
            object value;
            if (!storage.TryGetValue(key, out value))
            {
                return default(T);
            }
            return (T)System.Convert.ChangeType(value, typeof(T));
        }

        public int GetStorageInt(string key)
        {
            return GetStorageObject<int>(key);
        }

        public bool GetMoveMapForward()
        {
            return GetStorageObject<bool>("move_map_forward");
        }

        public void SetMoveMapForward(bool flag)
        {
            storage["move_map_forward"] = flag;
        }

        public int GetScore(int level)
        {
            return GetStorageObject<int>(MODE_PREFIX(ScoreService.GetKeyBestScoreRecord(level)));
        }

        private string[] GetPuzzles()
        {
            return (GetStorageObject<string>("puzzles") ?? string.Empty).Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
        }

        public void SetPuzzleCollected(string partId)
        {
            if (!IsPuzzleCollected(partId))
            {
                storage["puzzles"] = string.Join(",", GetPuzzles().Concat(new[] { partId }));
            }
        }

        public bool IsPuzzleCollected(string partId)
        {
            return GetPuzzles().Contains(partId);
        }

        /// <summary>
        /// The castle opens after a level while it has collected puzzle pieces the castle has not
        /// shown yet ("castle_puzzles", written by the castle scene).
        /// </summary>
        public bool IsNeedOpenCastle()
        {
            return GetPuzzles().Length > GetStorageInt("castle_puzzles");
        }
    }

    /// <summary>
    /// Keeps the current profile, saved as profile.json in the player's data folder.
    /// </summary>
    public class UserProfileManager
    {
        private static UserProfileManager _instance;

        private UserProfile current;

        public static UserProfileManager instance
        {
            get { return GetInstance(); }
        }

        public static UserProfileManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new UserProfileManager();
            }
            return _instance;
        }

        private static string FilePath
        {
            get { return System.IO.Path.Combine(Application.persistentDataPath, "profile.json"); }
        }

        /// <summary>
        /// Loads the saved profile on first use; create makes a new one when none is saved.
        /// </summary>
        public UserProfile GetCurrentProfile(bool create = true)
        {
            if (current == null && File.Exists(FilePath))
            {
                current = new UserProfile();
                foreach (var pair in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)))
                {
                    current.storage[pair.Key] = FromJson(pair.Value);
                }
            }
            if (current == null && create)
            {
                current = new UserProfile();
            }
            return current;
        }

        private static object FromJson(JsonElement value)
        {
            switch (value.ValueKind)
            {
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return value.GetBoolean();
                case JsonValueKind.Number:
                    int number;
                    return value.TryGetInt32(out number) ? (object)number : value.GetDouble();
                default:
                    return value.GetString();
            }
        }

        public void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(GetCurrentProfile().storage));
        }
    }
}
