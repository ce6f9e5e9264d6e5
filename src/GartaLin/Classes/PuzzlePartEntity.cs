/*
 * Places one puzzle piece on the map that the player can pick up once. When level settings load,
 * it derives the piece id from the current level number and deactivates itself if the user profile
 * already holds that piece. A tap records the piece in the profile, saves it, plays effects and
 * fades the sprite out.
 */
using System;
using System.Collections;
using Assets.Game.Services;
using Assets.Plugins.uFrame.Kernel.interfaces;
using GartaLin.Services;
using UniRx;
using UnityEngine;

namespace GartaLin.Classes
{
    public class PuzzlePartEntity : MapEntity
    {
        public string partId = string.Empty;

        private SpriteRenderer renderer;

        public override void Awake()
        {
            base.Awake();
            
            renderer = GetComponent<SpriteRenderer>();

            this.OnEvent<LevelSettingsServiceLoadedEvent>().Subscribe(x =>
            {
                var levelNum = uFrame.Kernel.uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel;
                // partId stays empty until this event arrives, and IsPuzzleCollected and
                // CollectPuzzle use whatever value it holds at the time.
                partId = GetPartId(levelNum);

                if (IsPuzzleCollected())
                {
                    gameObject.SetActive(false);
                }
            });
        }

        /// <summary>
        /// Below 44 the id is the tens and units of the level, so 23 gives 2_3; from 44 up, 4 is
        /// subtracted first, so 50 becomes 46 and gives 4_6.
        /// </summary>
        public static string GetPartId(int levelNum)
        {
            if (levelNum < 44)
            {
                return string.Format("{0}_{1}", levelNum / 10, levelNum % 10);
            }
            
            levelNum -= 4;
            return string.Format("{0}_{1}", levelNum / 10, levelNum % 10);
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();
        }

        public override void OnInputDown()
        {
            base.OnInputDown();
            
            CollectPuzzle();
        }

        public void CollectPuzzle()
        {
            Publish(new AchievementCounterEvent()
            {
                ev = "PUZZLE_FOUND",
                count = 1
            });

            var profile = UserProfileManager.GetInstance().GetCurrentProfile(true);
            profile.SetPuzzleCollected(partId);
            // The profile is saved on every pickup.
            UserProfileManager.GetInstance().Save();

            Publish(new PlayFXCmd()
            {
                fxName = "fx-stars",
                position = this.transform.position
            });
            // The collider is turned off before the fade starts, while the object itself stays
            // active.
            this.GetComponent<Collider2D>().enabled = false;
            SoundManager.GetInstance().PlaySound("take_puzzle");
            StartCoroutine(FadeOut());
        }

        /// <summary>
        /// Lowers the sprite alpha by the frame time each frame, so the fade lasts about one
        /// second; the object is not deactivated afterwards.
        /// </summary>
        public IEnumerator FadeOut()
        {
            float t = 1f;
            while (t > 0)
            {
                t -= Time.deltaTime;
                renderer.color = new Color(1, 1, 1, t);
                yield return null;
            }
        }

        public bool IsPuzzleCollected()
        {
            var profile = UserProfileManager.GetInstance().GetCurrentProfile(true);
            return profile.IsPuzzleCollected(partId);
        }
    }
}
