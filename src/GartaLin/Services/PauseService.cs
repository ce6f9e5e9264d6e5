/*
 * Drives the in-game pause panel. Escape or the on-screen menu button opens it by pushing a
 * "pause" input frame, and Escape or Continue closes it by popping that frame; while paused,
 * Escape also mutes sound and blurs the main camera. The other buttons ask for confirmation, log a
 * level analytics event and hand scene changes to the PreloaderService singleton. Skipping a level
 * instead writes the unlock straight into the user profile and loads the next scene with no
 * prompt.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using uFrame.IOC;
using uFrame.Kernel;
using GartaLin.Classes;
using GartaLin.Components;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Assets.Scripts.Extensions;
using UnityEngine.Analytics.Experimental;
using Assets.Game.Components;

namespace GartaLin.Services
{
    public class PauseService : SystemServiceMonoBehavior
    {
        [Inject]
        public InputService inputService;

        private Transform panelTransform;

        public Button btnContinue;
        public Button btnOptions;
        public Button btnRestart;
        public Button btnMap;
        public Button btnMenu;
        public Button btnSkip;

        public override void Setup()
        {
            base.Setup();

            // The panel must exist under this exact name when Setup runs; it is hidden right after
            // the buttons are wired.
            panelTransform = GameObject.Find("ui-pause-panel").transform;

            btnContinue.onClick.AddListener(OnButtonContinue);
            btnOptions.onClick.AddListener(OnButtonOptions);
            btnRestart.onClick.AddListener(OnButtonRestart);
            btnMap.onClick.AddListener(OnButtonMap);

            // The menu and skip buttons are optional, while the other four must be assigned.
            if (btnMenu != null)
            {
                btnMenu.onClick.AddListener(OnButtonMenu);
            }

            if (btnSkip != null)
            {
                btnSkip.onClick.AddListener(OnSkipLevel);
            }

            panelTransform.gameObject.SetActive(false);
            GameObject.Find("ui-menu-button").GetComponent<Button>().onClick.AddListener(() =>
            {
                inputService.Push("pause");
                panelTransform.gameObject.SetActive(true);
            });
        }

        public void Update()
        {
            // Escape is ignored until the uFrame kernel has loaded.
            if (uFrameKernel.IsKernelLoaded && Input.GetKeyDown(KeyCode.Escape))
            {
                // Closing needs "pause" to be the top input frame. While another frame is pushed
                // over it, such as an options window, Escape does nothing here, because an open
                // panel with another frame on top falls through both branches.
                if (panelTransform.gameObject.activeSelf && inputService.GetCurrentFrame() == "pause")
                {
                    SoundManager.GetInstance().Toggle(true);

                    inputService.Pop();
                    panelTransform.gameObject.SetActive(false);
                    Camera.main.GetComponent<Blur>().enabled = false;
                }
                else if (!panelTransform.gameObject.activeSelf)
                {
                    SoundManager.GetInstance().Toggle(false);

                    inputService.Push("pause");
                    panelTransform.gameObject.SetActive(true);
                    Camera.main.GetComponent<Blur>().enabled = true;
                }
            }
        }

        /// <summary>
        /// Same closing steps as Escape, but it pops the top input frame without checking that it
        /// is "pause".
        /// </summary>
        public void OnButtonContinue()
        {
            SoundManager.GetInstance().Toggle(true);
            inputService.Pop();
            panelTransform.gameObject.SetActive(false);
            Camera.main.GetComponent<Blur>().enabled = false;
        }

        public void OnButtonOptions()
        {
            UIOptionsWindow.instance.ShowInGame();
        }

        public void OnButtonRestart()
        {
            int activeLevel = uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel;

            // Logged before the prompt appears, so it is sent even if the player cancels.
            AnalyticsEvent.LevelFail(activeLevel, null, null);

            UIPromptWindow.instance.ShowPromptInGame(TR._("ui.messages.surerestart"), () =>
            {
                if (PreloaderService.instance != null)
                {
                    // Reloads the current scene by its name.
                    PreloaderService.instance.LoadScene(SceneManager.GetActiveScene().name);
                }
            },
            () =>
            {
            });
        }

        public void OnButtonMap()
        {
            int activeLevel = uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel;

            AnalyticsEvent.LevelQuit(activeLevel, null, null);

            UIPromptWindow.instance.ShowPromptInGame(TR._("ui.messages.sureexitmap"), () =>
            {
                if (PreloaderService.instance != null)
                {
                    PreloaderService.instance.LoadScene(UIGlobalMapWindow.GetMapScene());
                }
            },
            () =>
            {
            });
        }

        public void OnSkipLevel()
        {

            int activeLevel = uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel;

            AnalyticsEvent.LevelSkip(activeLevel, null, null);
            // Reported both to Unity analytics and as a SendAnalyticsEvent carrying the level
            // number as a string.
            Publish(new SendAnalyticsEvent { name = "LevelSkipped", parameters = new System.Collections.Generic.Dictionary<string, object> { { "level", activeLevel.ToString() } } });

            // A zero score is published for the skipped level.
            Publish(new ScoreData { starsCount = 0, time = 0, pointsCount = 0 });

            UserProfile profile = UserProfileManager.GetInstance().GetCurrentProfile(true);
            // Unlocks the map button after the current level, with two values remapped. For
            // example, current level 39 gives 40, which becomes 44, and level 53 gives 54, which
            // becomes 53.
            int button = uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel + 1;

            if (button == 40)
                button = 44;
            if (button == 54)
                button = 53;

            // The key is the button's level key with the profile's mode prefix. latest_map_button
            // records the same button, and Save persists both before the next scene loads.
            profile.storage[profile.MODE_PREFIX(UILevelMapAdvancedButton.GetLevelKey(button))] = true;
            profile.storage["latest_map_button"] = button;

            UserProfileManager.GetInstance().Save();

            if (PreloaderService.instance != null)
            {
                PreloaderService.instance.LoadScene(UIGlobalMapWindow.GetNextSceneAfterLevel(activeLevel));
            }
        }

        public void OnButtonMenu()
        {
            int activeLevel = uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel;

            AnalyticsEvent.LevelQuit(activeLevel, null, null);

            UIPromptWindow.instance.ShowPromptInGame(TR._("ui.messages.sureexitmenu"), () =>
            {
                if (PreloaderService.instance != null)
                {
                    PreloaderService.instance.LoadScene("mainmenu");
                }
            },
            () =>
            {
            });
        }
    }
}
