/*
 * Keeps a single preloader object alive across scenes and routes scene changes through a loading
 * screen. LoadScene picks a hint text and starts a coroutine that fades to black, shows the panel,
 * tears down the uFrame kernel and loads the scene asynchronously while filling a progress bar. It
 * then waits for the new kernel, keeps the screen up at least two seconds, and fades it away. The
 * fader alpha is animated with unscaled time, so fades run even when the time scale is zero.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using uFrame.IOC;
using uFrame.Kernel;
using GartaLin.Classes;
using GartaLin.Components;

namespace GartaLin.Services
{
    public class PreloaderService : MonoBehaviour
    {
        /// <summary>
        /// Singleton
        /// </summary>
        private static PreloaderService _instance;

        public static PreloaderService instance
        {
            get { return PreloaderService._instance; }
        }


        private Transform preloaderTransform;
        private Image preloaderProgress;
        private Image fader;
        private CanvasGroup group;

        private static string SceneToLoad = "mainmenu";

        private AssetBundle guideBundle;

        /// <summary>
        /// Config and language setup run before the singleton check, so a duplicate instance still
        /// runs them before destroying its own object.
        /// </summary>
        public void Awake()
        {
            ConfigDatabase.GetProjectInstance();

            if (!Application.isEditor)
            {
                Application.targetFrameRate = 60;
            }

            TranslationsDataBase.SelectLanguage();

            if (_instance != null)
            {
                Destroy(gameObject);
                return;
            }

            _instance = this;

            preloaderTransform = GameObject.Find("preloader-panel").transform;
            preloaderProgress = preloaderTransform.Find("preloader-progress-front").GetComponent<Image>();
            preloaderTransform.gameObject.SetActive(true);

            fader = GameObject.Find("preloader-fade").GetComponent<Image>();
            fader.color = new Color(0, 0, 0, 0);

            group = preloaderTransform.gameObject.GetComponent<CanvasGroup>();

            DontDestroyOnLoad(gameObject);

            // The guides asset bundle is loaded only in builds and only if the file exists; in the
            // editor GetGuide returns null.
            if (!Application.isEditor)
            {
                BetterStreamingAssets.Initialize();
                string path = "guides";

                if (BetterStreamingAssets.FileExists(path))
                {
                    guideBundle = AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, path));
                }
            }
        }

        public GuideAsset GetGuide(int levelNum)
        {
            if (guideBundle != null)
            {
                return guideBundle.LoadAsset<GuideAsset>(levelNum.ToString());
            }

            return null;
        }

        public void Start()
        {
            if (!OptionsManager.isLoaded)
            {
                try
                {
                    OptionsManager.LoadOptions();
                }
                catch (System.Exception error)
                {
                    Debug.Log(error);
                }
            }

            // SceneToLoad only decides whether a load happens; the scene loaded is "mainmenu"
            // regardless, without a fade.
            if (!string.IsNullOrEmpty(SceneToLoad))
            {
                LoadScene("mainmenu", false);
            }
            else
            {
                preloaderTransform.gameObject.SetActive(false);
            }
        }

        public void LoadScene(string scene, bool fadeTransition = true, bool showHint = true)
        {
            if (showHint)
            {
                SetupRandomHint();
            }
            else
            {
                SetupNoHint();
            }

            StartCoroutine(LoadSceneCoroutine(scene, fadeTransition));
        }

        public void SetupNoHint()
        {
            (transform.Find("preloader-panel/preloader-hint")).GetComponent<Text>().text = string.Empty;
        }

        /// <summary>
        /// Random.Range with ints excludes the upper bound, so the key ends in a number from 0 to
        /// 12.
        /// </summary>
        public void SetupRandomHint()
        {
            (transform.Find("preloader-panel/preloader-hint")).GetComponent<Text>().text = TR._("ui.preloader.hint." + UnityEngine.Random.Range(0, 13));
        }

        /// <summary>
        /// Raises the fader alpha from 0 to 1 at speed units per second, so with speed 5 this takes
        /// about 0.2 seconds. The clamp makes the last frame land exactly on 1.
        /// </summary>
        IEnumerator FadeIn(float speed = 1.0f)
        {
            float time = 0.0f;
            while (time < 1.0f)
            {
                time += Time.unscaledDeltaTime * speed;

                if (time > 1.0f)
                {
                    time = 1.0f;
                }

                fader.color = new Color(0, 0, 0, time);

                yield return null;
            }
        }

        IEnumerator FadeOut(float speed = 1.0f)
        {
            float time = 1.0f;
            while (time > 0.0f)
            {
                time -= Time.unscaledDeltaTime * speed;

                if (time < 0.0f)
                {
                    time = 0.0f;
                }

                fader.color = new Color(0, 0, 0, time);

                yield return null;
            }
        }

        IEnumerator LoadSceneCoroutine(string scene, bool fadeTransition)
        {
            fader.gameObject.SetActive(true);

            preloaderTransform.gameObject.SetActive(true);

            preloaderProgress.fillAmount = 0.0f;

            // The panel stays transparent while the screen fades to black, then is shown at full
            // alpha under the black fader.
            group.alpha = 0.0f;

            if (fadeTransition)
            {
                yield return StartCoroutine(FadeIn(5));
            }
            Cursor.visible = false;
            group.alpha = 1.0f;

            // The current kernel is destroyed while the screen is covered, before the new scene
            // starts loading.
            if (uFrameKernel.Instance != null)
            {
                uFrameKernel.DestroyKernel();
            }

            if (fadeTransition)
            {
                yield return StartCoroutine(FadeOut(5));
            }

            // Vertical sync is on only for the map scene.
            if (scene == UIGlobalMapWindow.GetMapScene())
            {
                QualitySettings.vSyncCount = 1;
            }
            else
            {
                QualitySettings.vSyncCount = 0;
            }

            float startLoadTime = Time.realtimeSinceStartup;

            AsyncOperation op = SceneManager.LoadSceneAsync(scene);

            while (!op.isDone)
            {
                preloaderProgress.fillAmount = op.progress;

                yield return null;
            }

            // Only scenes with a uFrame Scene object make the coroutine wait for the kernel to
            // finish loading; other scenes skip the wait.
            uFrame.Kernel.Scene sceneInstance = GameObject.FindObjectOfType<uFrame.Kernel.Scene>();

            if (sceneInstance != null)
            {
                while (!uFrameKernel.IsKernelLoaded)
                {
                    yield return null;
                }
            }

            // Fills the bar from whatever fraction was last shown, by 0.01 per frame, so from 0.9
            // it takes about ten frames.
            while (preloaderProgress.fillAmount < 1.0f)
            {
                preloaderProgress.fillAmount += 0.01f;
                yield return null;
            }

            float deltaTime = Time.realtimeSinceStartup - startLoadTime;

            // Keeps the loading screen up for at least two seconds of real time; a load that took
            // 0.5 seconds waits another 1.5.
            if (deltaTime < 2.0f)
            {
                yield return new WaitForSecondsRealtime(2.0f - deltaTime);
            }

            if (fadeTransition)
            {
                yield return StartCoroutine(FadeIn(5));
            }

            group.alpha = 0.0f;

            Cursor.visible = true;

            if (fadeTransition)
            {
                yield return StartCoroutine(FadeOut(5));
            }

            preloaderTransform.gameObject.SetActive(false);

            fader.gameObject.SetActive(false);
        }

        public void Update()
        {
            if (OptionsManager.isLoaded)
            {
                if (timer.Tick())
                {

                }
            }
        }

        Timer timer = new Timer(0.5f);
    }
}
