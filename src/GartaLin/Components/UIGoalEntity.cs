/*
 * Shows one level goal in the UI. UpdateState copies the goal's description into the label; once
 * the goal is complete it sets the animator's complete state and plays a completion effect the
 * first time. While the pointer hovers, the goal gets highlight start and stop calls, plus ticks
 * driven by cTimer and by presses.
 */
using UnityEngine;
using GartaLin.Classes.Goals;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GartaLin.Services;
using GartaLin.Classes;


namespace GartaLin.Components {
	public class UIGoalEntity : Entity, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
	{
		public BaseGoal goal;
		private Text header;
		private Image normal;
		private Image check;
		private Image mark;
		private bool isHighlight;
		private RectTransform rectTransform;

		private Timer cTimer = new Timer(1.0f);

		private bool isAlreadyCompleted;

		public override void Awake()
		{
			base.Awake();
			// Each child path must exist, because Transform.Find returns null for a missing path
			// and the GetComponent call then throws.
			header = transform.Find("Text").GetComponent<Text>();
			normal = transform.Find("Image/normal").GetComponent<Image>();
			check = transform.Find("Image/checked").GetComponent<Image>();
			mark = transform.Find("Text/mark-image").GetComponent<Image>();
			rectTransform = GetComponent<RectTransform>();
		}

		public void UpdateState()
		{
			header.text = goal.GetDescription();
			if(goal.IsComplete())
			{
				Animator animator = GetComponent<Animator>();
				animator.SetBool("isComplete", true);
				// isAlreadyCompleted limits the effect to one publish across repeated UpdateState
				// calls, while the animator flag is set on every call.
				if(isAlreadyCompleted == false)
				{
					Publish(new PlayFXCmd{fxName = "fx-level-target", position = normal.transform.position });
				}
				isAlreadyCompleted = true;
			}
		}

		public void Update()
		{
			// Resets the scale every frame, overriding any scale change from layout or animation.
			rectTransform.localScale = Vector3.one;

			// While hovered, the goal ticks each time cTimer.Tick() returns true; a press adds one
			// tick right away.
			if(isHighlight && cTimer.Tick())
			{
				goal.OnHighlightTick();
			}
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			isHighlight = true;
			goal.OnHighlightStart();
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			isHighlight = false;
			goal.OnHighlightStop();
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			if(isHighlight)
			{
				goal.OnHighlightTick();
			}
		}
	}

}
