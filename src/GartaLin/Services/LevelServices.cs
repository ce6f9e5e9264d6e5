using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx;
using uFrame.IOC;
using uFrame.Kernel;
using GartaLin.Classes;

namespace GartaLin.Services
{
    /// <summary>
    /// The current level, taken from the level scene's name ("level12" is 12).
    /// </summary>
    public class LevelSettingsService : SystemService
    {
        public int currentLevel;

        public override void Setup()
        {
            currentLevel = int.Parse(SceneManager.GetActiveScene().name.Replace("level", string.Empty));
            // Published once every service is set up, so they can all read the level.
            OnEvent<KernelLoadedEvent>().Subscribe(x => Publish(new LevelSettingsServiceLoadedEvent()));
        }

        public ConfigEntry GetConfig()
        {
            return ConfigDatabase.GetProjectInstance().GetLevel(currentLevel);
        }
    }

    /// <summary>
    /// The level's clock: a DayLeftEvent every "daylength" seconds of the level's config (10 by
    /// default). It stops on PauseEvent and goes on once the input frames are all closed, since
    /// popping the last frame publishes no PauseEvent.
    /// </summary>
    public class LevelTimeService : SystemServiceMonoBehavior
    {
        [Inject]
        public SpellService spellService;
        [Inject]
        public InputService inputService;

        private float dayLength;
        private float dayTime;
        private bool paused;

        public override void Setup()
        {
            base.Setup();
            dayTime = 0;
            paused = false;
            OnEvent<LevelSettingsServiceLoadedEvent>().Subscribe(x =>
            {
                dayLength = uFrameKernel.Container.Resolve<LevelSettingsService>().GetConfig().GetFloat("daylength", 10f);
            });
            // A false flag comes only while a pausing frame is still on top, so it never unpauses.
            OnEvent<PauseEvent>().Subscribe(x => paused |= x.flag);
        }

        public void Update()
        {
            if (paused && inputService.GetCurrentFrame() == null)
            {
                paused = false;
            }
            if (!uFrameKernel.IsKernelLoaded || paused || dayLength <= 0)
            {
                return;
            }
            dayTime += Time.deltaTime;
            if (dayTime >= dayLength)
            {
                dayTime -= dayLength;
                Publish(new DayLeftEvent());
            }
        }

        /// <summary>
        /// While the fast resources spell runs, a building hands out a batch as soon as it levels
        /// up.
        /// </summary>
        public bool IsNeedFastThrow()
        {
            return spellService.IsSpellRunning(eSpellType.FAST_RESOURCES_OUTPUT);
        }
    }

    /// <summary>
    /// Floating produce over a building, shown for a short while.
    /// </summary>
    public class FloatResourceVisualizer : SystemServiceMonoBehavior
    {
        public const float show_time_c = 2f;

        public class FloatResources
        {
            public Resource[] resources;
            public Vector3 position;
            public float timeLeft;
        }

        private readonly List<FloatResources> shown = new List<FloatResources>();

        public override void Setup()
        {
            base.Setup();
            shown.Clear();
            OnEvent<ShowFloatResources>().Subscribe(x =>
            {
                shown.Add(new FloatResources { resources = x.resources, position = x.position, timeLeft = show_time_c });
            });
        }

        public void Update()
        {
            foreach (var item in shown.ToArray())
            {
                item.position += Vector3.up * Time.deltaTime * 0.5f;
                item.timeLeft -= Time.deltaTime;
                if (item.timeLeft <= 0)
                {
                    shown.Remove(item);
                }
            }
        }

        public void HideAll()
        {
            shown.Clear();
        }
    }
}
