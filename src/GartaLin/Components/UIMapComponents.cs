using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GartaLin.Classes;
using GartaLin.Components;

namespace Assets.Game.Components
{
    /// <summary>
    /// A level button on the map; level 0 and the buttons with no level number (puzzle, comics)
    /// are always open, every other level once the profile holds its key. A click selects an open
    /// button in the map window.
    /// </summary>
    public class UILevelMapAdvancedButton : MonoBehaviour
    {
        public enum eLevelState
        {
            LOCKED,
            OPEN
        }

        public bool isPuzzle;
        public bool isComics;
        public bool isBonus;

        /// <summary>
        /// Plain level buttons take it from their name; others keep -1 and load the scene named
        /// like their object.
        /// </summary>
        [SerializeField]
        private int _levelNum = -1;

        public int levelNum
        {
            get { return _levelNum; }
            set { _levelNum = value; }
        }

        public bool Selected { get; set; }

        public eLevelState State
        {
            get
            {
                var profile = UserProfileManager.GetInstance().GetCurrentProfile();
                return levelNum <= 0 || profile.storage.ContainsKey(profile.MODE_PREFIX(GetLevelKey(levelNum))) ? eLevelState.OPEN : eLevelState.LOCKED;
            }
        }

        public static string GetLevelKey(int level)
        {
            return "map_button_" + level + "_open";
        }

        public void Awake()
        {
            GetComponent<Button>().onClick.AddListener(() =>
            {
                if (State == eLevelState.OPEN)
                {
                    GetComponentInParent<UIGlobalMapWindow>().Select(this);
                }
            });
        }
    }

    /// <summary>
    /// A map scroll button: pressed while the pointer holds it down.
    /// </summary>
    public class UIRollButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public bool isPressed;

        public void OnPointerDown(PointerEventData eventData)
        {
            isPressed = true;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            isPressed = false;
        }
    }

    /// <summary>
    /// Hides its object (an offer to buy) once the full version is owned.
    /// </summary>
    public class FullVersionDeactivator : MonoBehaviour
    {
        public void Start()
        {
            if (PlayerPrefs.GetInt("full_version", 0) > 0)
            {
                gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// On the map's ScrollRect: CenterOnItem scrolls so the item is in the middle of the view.
    /// </summary>
    public class UICenterOnItem : MonoBehaviour
    {
        public void CenterOnItem(RectTransform item)
        {
            var scrollRect = GetComponent<ScrollRect>();
            float contentWidth = scrollRect.content.sizeDelta.x;
            float viewWidth = scrollRect.viewport.sizeDelta.x;
            // Item positions are measured from the content's left edge.
            scrollRect.horizontalNormalizedPosition = Mathf.Clamp01((item.localPosition.x - viewWidth / 2) / (contentWidth - viewWidth));
        }
    }
}
