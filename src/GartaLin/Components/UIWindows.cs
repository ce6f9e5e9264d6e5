/*
 * Two modal panels that each register themselves as the static instance on Awake, wire their
 * buttons once, and start hidden. The prompt keeps the caller's yes/no actions until the next
 * ShowPromptInGame, so a new prompt replaces the actions of one still open.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GartaLin.Classes;
using GartaLin.Components;

namespace Assets.Game.Components
{
    /// <summary>
    /// A yes/no question over the level: each answer closes it and runs its action.
    /// </summary>
    public class UIPromptWindow : MonoBehaviour
    {
        public static UIPromptWindow instance;

        public GameObject panel;
        public Text text;
        public Button btnYes;
        public Button btnNo;

        private Action onYes;
        private Action onNo;

        public void Awake()
        {
            instance = this;
            // The lambdas read onYes and onNo when clicked, so they run whatever the latest
            // ShowPromptInGame stored.
            btnYes.onClick.AddListener(() => Answer(onYes));
            btnNo.onClick.AddListener(() => Answer(onNo));
            panel.SetActive(false);
        }

        public void ShowPromptInGame(string text, Action onYes, Action onNo)
        {
            this.text.text = text;
            this.onYes = onYes;
            this.onNo = onNo;
            panel.SetActive(true);
        }

        private void Answer(Action action)
        {
            // Hiding before the action lets that action open a new prompt that stays open.
            panel.SetActive(false);
            action();
        }
    }

    /// <summary>
    /// The options window, opened from the pause menu: its buttons switch tutorials and close it.
    /// </summary>
    public class UIOptionsWindow : MonoBehaviour
    {
        public static UIOptionsWindow instance;

        public GameObject panel;
        public Button btnTutorials;
        public Button btnClose;

        public void Awake()
        {
            instance = this;
            btnTutorials.onClick.AddListener(() => OptionsManager.Tutorial = !OptionsManager.Tutorial);
            btnClose.onClick.AddListener(() => panel.SetActive(false));
            panel.SetActive(false);
        }

        public void ShowInGame()
        {
            panel.SetActive(true);
        }
    }
}
