using UnityEngine;
using UnityEngine.UI;
using uFrame.Kernel;
using GartaLin.Classes;
using GartaLin.Services;

namespace GartaLin.Components
{
    /// <summary>
    /// The level's leaderboard: once shown, asks for the current level's scores and lists the
    /// ones LeaderBoardsService hands over, one line each.
    /// </summary>
    public class UILeaderboardWindow : MonoBehaviour
    {
        public struct sScoreRecord
        {
            public string profile;
            public int score;
            public int time;
            public bool current;
        }

        public Text listText;

        public void Awake()
        {
            LeaderBoardsService.OnScoresReceive = OnScoresReceive;
        }

        public void OnEnable()
        {
            LeaderBoardsService.LoadScores(uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel);
        }

        public void OnScoresReceive(sScoreRecord[] records)
        {
            listText.text = string.Empty;
            foreach (var record in records)
            {
                listText.text += record.profile + " " + record.score + "\n";
            }
        }

        /// <summary>
        /// The level's time for gold ("goldtime" seconds in its config).
        /// </summary>
        public static int GetTimeOnGold(int level)
        {
            return ConfigDatabase.GetProjectInstance().GetLevel(level).GetInt("goldtime", 0);
        }

        /// <summary>
        /// What is left of the level's time ("time") when it is finished in its gold time.
        /// </summary>
        public static int GetTimeLeftOnGold(int level)
        {
            var config = ConfigDatabase.GetProjectInstance().GetLevel(level);
            return config.GetInt("time", 0) - config.GetInt("goldtime", 0);
        }
    }

    /// <summary>
    /// A collider that stands for another object: input on it goes to parent.
    /// </summary>
    public class ProxyCollider : MonoBehaviour
    {
        public GameObject parent;
    }
}
