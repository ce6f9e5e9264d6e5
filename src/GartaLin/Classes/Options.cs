using UnityEngine;

namespace GartaLin.Classes
{
    /// <summary>
    /// The player's options, saved in PlayerPrefs; tutorials are on by default.
    /// </summary>
    public static class OptionsManager
    {
        public static bool isLoaded;

        private static bool tutorial = true;

        public static bool Tutorial
        {
            get { return tutorial; }
            set
            {
                tutorial = value;
                PlayerPrefs.SetInt("options.tutorial", value ? 1 : 0);
            }
        }

        public static void LoadOptions()
        {
            tutorial = PlayerPrefs.GetInt("options.tutorial", 1) == 1;
            isLoaded = true;
        }
    }

    /// <summary>
    /// Ticks true once every period seconds of game time.
    /// </summary>
    public class Timer
    {
        private readonly float period;
        private float elapsed;

        public Timer(float period)
        {
            this.period = period;
        }

        public bool Tick()
        {
            elapsed += Time.deltaTime;
            if (elapsed >= period)
            {
                elapsed -= period;
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// A level's guide, loaded from the guides asset bundle.
    /// </summary>
    public class GuideAsset : ScriptableObject
    {
    }
}
