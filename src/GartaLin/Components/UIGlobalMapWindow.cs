/*
 * Drives the level-map screen. On Awake it numbers and sorts the map's level buttons. On Start it
 * restores the selection saved by Play, may advance it to the next unlocked level, and scrolls the
 * map to centre on it. Play saves the selected button's index in the profile and loads that
 * button's scene, which can be an intro comic or the purchase screen instead of the level. Static
 * helpers total stars and scores and choose the scene that follows a finished level, while Update
 * scrolls the map as long as a roll button is held.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using GartaLin.Services;
using System.Collections.Generic;
using GartaLin.Classes;
using System.Linq;
using UnityEngine.Analytics;
using Assets.Game.Components;

namespace GartaLin.Components
{

	public class UIGlobalMapWindow : MonoBehaviour
	{
		public Text scoreText;
		public const float border_c = 0.1f;
        
		public Image arrowLeft;
		public Image arrowRight;

		public ScrollRect scrollRect;
        

		private float oldLeftValue;
		private float oldRightValue;
		/// <summary>
		/// Sorted by levelNum ascending with negative numbers last; indices into this array, not
		/// level numbers, are what Play stores and Start restores.
		/// </summary>
		private UILevelMapAdvancedButton[] buttons;

		public UIRollButton rollRightButton;
		public UIRollButton rollLeftButton;
        
        /// <summary>
        /// Normalized scroll units per second: at 20 and 60 frames per second each held frame moves
        /// about 0.33, so a hold crosses the whole map in roughly three frames.
        /// </summary>
        public float scrollSpeed = 20.0f;

		private GameObject fxIcon;


		public void Awake()
		{            
			// GameObject.Find only sees active objects, so EnableFx and DisableFx need this object
			// active in the scene when Awake runs.
			fxIcon = GameObject.Find("fx-icon-loop");

			if(PurchaseService.instance != null)
			{
				// The handler is added only if the service exists at Awake; OnDestroy removes it
				// again.
				PurchaseService.instance.onPurchaseOk += OnPurchaseOk;
			}

			// Level buttons take their number from their name, so a button named "level7" gets
			// levelNum 7. int.Parse throws if the rest of the name is not a number, so every
			// non-puzzle, non-comics button has to follow this naming. This must run before the
			// sort below, which orders by levelNum.
			GetComponentsInChildren<UILevelMapAdvancedButton>().ToList().ForEach(x => { 
				if(!x.isPuzzle && !x.isComics)
					x.levelNum = int.Parse(x.name.Replace("level", string.Empty));
			});

			// Negative numbers sort last via int.MaxValue; OrderBy is stable, so buttons with
			// equal keys keep their hierarchy order.
			buttons = GetComponentsInChildren<UILevelMapAdvancedButton>().OrderBy(x => {
				if(x.levelNum >= 0)
				{
					return x.levelNum;
				}
				else
				{
					return int.MaxValue;
				}
			}).ToArray();
		}
       
        

		void OnDestroy()
		{
			if(PurchaseService.instance != null) {
				PurchaseService.instance.onPurchaseOk -= OnPurchaseOk;
			}
		}

		private void OnPurchaseOk()
		{
			// The full-version objects are hidden only when the stored full_version preference is
			// positive, and every FullVersionDeactivator in the scene is hidden then.
			if(PlayerPrefs.GetInt("full_version", 0) > 0)
			{
				var objs = FindObjectsOfType<FullVersionDeactivator>();

				foreach(var obj in objs)
				{
					obj.gameObject.SetActive(false);
				}
			}
		}

		public static bool IsBonusLevel(int level)
		{
			return level == 40 || level == 41 || level == 42 || level == 43 || level == 54;
		}

		/// <summary>
		/// Clears the flag on every button in the array first, so at most one of them stays
		/// selected; a button outside the array is still marked.
		/// </summary>
		public void Select(UILevelMapAdvancedButton button) 
		{
			for(int i = 0; i < buttons.Length; ++i)
			{
				buttons[i].Selected = false;
			}

			button.Selected = true;
		}


		public void EnableFx()
		{
			fxIcon.gameObject.SetActive(true);
		}

		public void DisableFx()
		{
			fxIcon.gameObject.SetActive(false);
		}

		public void MainMenu()
		{
			if(PreloaderService.instance != null)
			{
				PreloaderService.instance.LoadScene("mainmenu", true, true);
			}
		}

		/// <summary>
		/// Sums the best-star records of levels 0 to 99, each read under the profile's mode prefix.
		/// </summary>
		public static int GetStarsCount(UserProfile profile)
		{
			int stars = 0;
			for(int i = 0; i < 100; ++i)
			{
				stars += profile.GetStorageObject<int>(profile.MODE_PREFIX(ScoreService.GetKeyBestStarsRecord(i)));
			}
			return stars;
		}


		/// <summary>
		/// Returns the button after the given level because it matches levelNum == level + 1:
		/// passing 5 finds the button numbered 6. Returns null when no button has that number.
		/// </summary>
		public UILevelMapAdvancedButton GetButtonForLevel(int level)
		{
			for(int i = 0; i < buttons.Length; ++i)
			{
				if(buttons[i].levelNum == (level + 1))
				{
					return buttons[i];
				}
			}
			return null;
		}

		public void Start()
		{		
            AnalyticsEvent.ScreenVisit("map");

			UserProfile profile = UserProfileManager.GetInstance().GetCurrentProfile();

			// This is an index into the sorted buttons array written by Play, not a level number.
			// An index past the last button, e.g. after the button set shrinks, selects the last one.
			int buttonSelectedId = Mathf.Min(profile.GetStorageInt("latest_map_button"), buttons.Length - 1);
			Vector3 position = Vector3.zero;
			RectTransform parent = null;
			bool isFound = false;

            UnityEngine.Debug.Log("Need to select: " + buttonSelectedId + " - " + buttons[buttonSelectedId].name);

			

			for(int i = 0; i < buttons.Length; ++i)
			{
				if(i == buttonSelectedId)
				{
					// Puzzle and bonus buttons, and the last button in the array, are reselected
					// as they are; only other level buttons may advance.
					if(buttons[i].isPuzzle || buttons[i].isBonus)
					{
						Select(buttons[i]);
					}
					else
					{
						if(i >= buttons.Length - 1)
						{
							Select(buttons[buttons.Length - 1]);
						}
						else
						{
							// The lookup uses this button's own number, so from level 12 it
							// searches for 13. Level 39 is redirected so the search targets 44,
							// and from level 53 no advance happens.
							int buttonId = buttons[i].levelNum;

							if(buttonId == 39)
							{
								buttonId = 43;
							}

							UILevelMapAdvancedButton btn = GetButtonForLevel(buttonId);

							if(buttonId == 53)
							{
								btn = null;
							}

							// Advances only when the next button exists, is not LOCKED, and the
							// profile's move-forward flag is set. Play clears that flag.
							if(btn != null && btn.State != UILevelMapAdvancedButton.eLevelState.LOCKED && profile.GetMoveMapForward())
							{
								Select(btn);
							}else
							{
								Select(buttons[i]);
							}
						}
					}


					parent = buttons[i].GetComponent<RectTransform>();
					position = buttons[i].GetComponent<RectTransform>().localPosition;
					isFound = true;
					break;
				}

			}

			// Scrolls to whichever button ended up selected, which may be the advanced one rather
			// than buttons[buttonSelectedId].
			for(int i = 0; i < buttons.Length; ++i)
			{
				if(buttons[i].Selected)
				{
					StartCoroutine(Scroll(buttons[i].GetComponent<RectTransform>()));
					break;
				}
			}

			// The translated format string receives the total from GetScore as its only argument.
			scoreText.text = string.Format(TR._("ui.map.score"), GetScore());
		}
        

		public IEnumerator Scroll(RectTransform transform)
		{
			// Waits one frame, so the centring request runs after this frame's Start calls.
			yield return null;
			// SendMessage calls a CenterOnItem method on a component of the scroll rect's object
			// and passes it the button's RectTransform.
			scrollRect.SendMessage("CenterOnItem", transform);
		}

		public int GetScore()
		{
			int score = 0;
			// Unlike GetStarsCount, which covers 100 levels, this sums the profile scores of
			// levels 0 to 59.
			for(int i = 0; i < 60; ++i)
			{
				score += UserProfileManager.instance.GetCurrentProfile().GetScore(i);
			}
			return score;
		}

		public void Play()
		{
			for(int i = 0; i < buttons.Length; ++i)
			{
				if(buttons[i].Selected)
				{
					UserProfile profile = UserProfileManager.GetInstance().GetCurrentProfile();
					// Stores the array index rather than levelNum; Start reads it back and clamps
					// it to the array size.
					profile.storage["latest_map_button"] = i;
					profile.SetMoveMapForward(false);
					UserProfileManager.GetInstance().Save();


					// Without a PreloaderService the selection is still saved, but no scene loads.
					if(PreloaderService.instance != null)
					{
						SoundManager.GetInstance().PlaySound("assign");

						// Levels 0 and 44 first show their comic until the profile holds the
						// matching "_open" key. Level 10 opens the purchase scene while
						// full_version is 0. Negative numbers load the scene named after the
						// button, and any other level loads "level" plus its number, such as
						// "level12".
						if (buttons[i].levelNum == 0) {
							if (!profile.storage.ContainsKey ("comics1_open")) {
								PreloaderService.instance.LoadScene ("comics1", true, true);
							}else{
								PreloaderService.instance.LoadScene(string.Format("level{0}", buttons[i].levelNum), true, true);
							}
						}else if (buttons[i].levelNum == 44) 
						{
							if (!profile.storage.ContainsKey ("comics6_open")) {
								PreloaderService.instance.LoadScene ("comics6", true, true);
							} else {
								PreloaderService.instance.LoadScene(string.Format("level{0}", buttons[i].levelNum), true, true);
							}
						}
                        else if (buttons[i].levelNum > -1)
                        {
							if(buttons[i].levelNum == 10 && PlayerPrefs.GetInt("full_version", 0) == 0)
							{
								Purchase();
							}else
							{
								PreloaderService.instance.LoadScene(string.Format("level{0}", buttons[i].levelNum), true, true);
							}
                        }
                        else
                        {
                            PreloaderService.instance.LoadScene(buttons[i].name, true, true);
                        }
					}

					break;
				}
			}
		}

		public void Leaderboard()
		{
			if(SocialPlatformService.instance)
			{
				// An unauthenticated player is sent to an external store page instead of the
				// leaderboard.
				if(SocialPlatformService.instance.IsAuthenticated)
				{
					SocialPlatformService.instance.ShowScore();
				}
				else
				{
					Application.OpenURL("market://details?id=com.google.android.play.games");
				}
			}
		}

		void OnApplicationPause(bool flag)
		{
			// On resume, when flag is false, authentication is retried if the player is not signed
			// in.
			if(!flag && !SocialPlatformService.instance.IsAuthenticated)
		   	{
				SocialPlatformService.instance.Authenticate();
			}
		}

		public void Update()
		{
			// Editor-only shortcut: pressing A recentres the map on the selected button.
			if(Application.isEditor)
			{
				if(Input.GetKeyDown(KeyCode.A))
				{
					for(int i = 0; i < buttons.Length; ++i)
					{
						if(buttons[i].Selected)
						{
                            scrollRect.SendMessage("CenterOnItem", buttons[i].GetComponent<RectTransform>());
						}
					}
				}
			}

			if(rollLeftButton && rollLeftButton.isPressed)
			{
				// Clamp01 keeps the position inside the scroll rect's 0 to 1 range however long
				// the button is held.
				scrollRect.horizontalNormalizedPosition = Mathf.Clamp01(scrollRect.horizontalNormalizedPosition - Time.deltaTime * scrollSpeed);
			}

			if(rollRightButton && rollRightButton.isPressed)
			{
				scrollRect.horizontalNormalizedPosition = Mathf.Clamp01(scrollRect.horizontalNormalizedPosition + Time.deltaTime * scrollSpeed);
			}
			
		
		}

		public void Castle()
		{
            if(PreloaderService.instance != null)
                PreloaderService.instance.LoadScene("castle", true, true);
		}

		public void RestorePurchases()
		{
			PurchaseService.instance.RestorePurchases();
		}

		public void Purchase()
		{
			PreloaderService.instance.LoadScene("appsell", true, true);
		}

		/// <summary>
		/// Levels 9, 19, 29, 39 and 53 lead to a comic, but only until the profile holds
		/// "&lt;comic&gt;_open". Whenever the result is the map and the profile reports that the
		/// castle needs opening, the castle scene is returned instead. Example: after level 19 with
		/// "comics3_open" stored, the comic is skipped and the map or the castle comes back.
		/// </summary>
		public static string GetNextSceneAfterLevel(int levelNum)
		{
			string scene = GetMapScene();

			if(levelNum == 9)
			{
				scene = "comics2";
			}else if(levelNum == 19)
			{
				scene = "comics3";
			}else if(levelNum == 29)
			{
				scene = "comics4";
			}else if(levelNum == 39)
			{
				scene = "comics5";
			}else if(levelNum == 53)
			{
				scene = "comics7";
			}

			if(scene != GetMapScene())
			{
				UserProfile profile = UserProfileManager.GetInstance().GetCurrentProfile();
				if(profile.storage.ContainsKey(scene + "_open"))
				{
					scene = GetMapScene();
				}
			}

			if(scene == GetMapScene() && UserProfileManager.GetInstance().GetCurrentProfile().IsNeedOpenCastle())
			{
				scene = "castle";
			}


			return scene;
		}

		public static string GetMapScene()
		{
			return "map_ce";
		}
	}


}
