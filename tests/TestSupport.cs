using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx;
using uFrame.Kernel;
using GartaLin.Classes;
using GartaLin.Example;
using GartaLin.Services;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GartaLin.Tests
{
    /// <summary>
    /// Builds the scenes as the example does, on a clean engine and a fresh profile folder.
    /// </summary>
    public static class Game
    {
        public static void Reset()
        {
            Engine.Reset();
            Application.persistentDataPath = Path.Combine(System.AppContext.BaseDirectory, "test-data");
            if (Directory.Exists(Application.persistentDataPath))
            {
                Directory.Delete(Application.persistentDataPath, true);
            }
            ForgetProfile();
            Engine.SceneBuilder = Scenes.Build;
        }

        /// <summary>
        /// As after a restart of the program: the profile is read again from its file.
        /// </summary>
        public static void ForgetProfile()
        {
            typeof(UserProfileManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        /// <summary>
        /// Loads a scene without the preloader and lets its kernel start.
        /// </summary>
        public static void Load(string scene, bool reset = true)
        {
            if (reset)
            {
                Reset();
            }
            SceneManager.LoadScene(scene);
            Host.Step(2);
        }

        /// <summary>
        /// Starts from the preloader scene, as the program does, and loads the scene through it.
        /// </summary>
        public static void LoadThroughPreloader(string scene, float wait = 3)
        {
            Reset();
            Scenes.Preloader();
            Host.Wait(3);
            PreloaderService.instance.LoadScene(scene);
            Host.Wait(wait);
        }

        public static T Get<T>(string name)
        {
            return GameObject.Find(name).GetComponent<T>();
        }

        public static T Service<T>() where T : class
        {
            return uFrameKernel.Container.Resolve<T>();
        }

        /// <summary>
        /// Every message of type T published from now until the kernel is destroyed.
        /// </summary>
        public static List<T> Capture<T>()
        {
            var list = new List<T>();
            uFrameKernel.EventAggregator.GetEvent<T>(list).Subscribe(list.Add);
            return list;
        }

        public static void Tap(string name)
        {
            var point = Camera.main.WorldToScreenPoint(GameObject.Find(name).transform.position);
            Host.Tap(point.x, point.y);
        }

        public static void Hold(string name)
        {
            var point = Camera.main.WorldToScreenPoint(GameObject.Find(name).transform.position);
            Host.Hold(point.x, point.y);
        }
    }
}
