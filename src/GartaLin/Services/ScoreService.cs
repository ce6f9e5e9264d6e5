using UniRx;
using uFrame.Kernel;
using GartaLin.Classes;

namespace GartaLin.Services
{
    /// <summary>
    /// Keeps the best stars and score of each level in the profile; a lower result never
    /// replaces a better one. Each result's points go to the level's leaderboard.
    /// </summary>
    public class ScoreService : SystemService
    {
        public static string GetKeyBestStarsRecord(int level)
        {
            return "best_stars_" + level;
        }

        public static string GetKeyBestScoreRecord(int level)
        {
            return "best_score_" + level;
        }

        public override void Setup()
        {
            OnEvent<ScoreData>().Subscribe(x =>
            {
                int level = uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel;
                var profile = UserProfileManager.GetInstance().GetCurrentProfile();
                string starsKey = profile.MODE_PREFIX(GetKeyBestStarsRecord(level));
                string scoreKey = profile.MODE_PREFIX(GetKeyBestScoreRecord(level));
                if (x.starsCount > profile.GetStorageInt(starsKey) || !profile.storage.ContainsKey(starsKey))
                {
                    profile.storage[starsKey] = x.starsCount;
                }
                if (x.pointsCount > profile.GetStorageInt(scoreKey) || !profile.storage.ContainsKey(scoreKey))
                {
                    profile.storage[scoreKey] = x.pointsCount;
                }
                UserProfileManager.GetInstance().Save();
                LeaderBoardsService.SendScore(level, x.pointsCount);
            });
        }
    }
}
