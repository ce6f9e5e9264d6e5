// Stand-in for the Unity engine API (UnityEngine.Events, UnityEngine.EventSystems, UnityEngine.UI): UI components hold values; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public class PointerEventData { }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnDestroy() { }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        private static readonly Dictionary<Type, Material> defaultMaterials = new Dictionary<Type, Material>();
        private Material assigned;
        public Color color { get; set; } = Color.white;

        public virtual Material material
        {
            get
            {
                if (assigned != null) return assigned;
                if (!defaultMaterials.TryGetValue(GetType(), out Material shared))
                {
                    shared = new Material { name = "Default UI Material" };
                    defaultMaterials[GetType()] = shared;
                }
                return shared;
            }
            set { assigned = value; }
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        private float fill = 1f;
        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get { return fill; }
            set { fill = Mathf.Clamp01(value); }
        }
    }

    public class Text : MaskableGraphic
    {
        private string textValue = "";

        public string text
        {
            get { return textValue; }
            set { textValue = value ?? ""; }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        /// <summary>
        /// Plain stored values in this stub, unlike Unity, where setting a normalized position
        /// moves the content within the viewport.
        /// </summary>
        public float horizontalNormalizedPosition { get; set; }
        public float verticalNormalizedPosition { get; set; }
    }

    public class Button : UIBehaviour
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }
}
