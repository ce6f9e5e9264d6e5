/*
 * Shows a translated hint while the pointer is over this element. On enter, the hint group is
 * activated and waits delay seconds, then fades in. Leaving stops the fade and hides the group at
 * once.
 */
using UnityEngine;
using UnityEngine.UI;
using GartaLin.Services;
using UnityEngine.EventSystems;
using System.Collections;

namespace GartaLin.Components
{
	public class UIHintable : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
	{
		public CanvasGroup       hintGroup;
		public Text              hintText;
		public string            text;
		public float             delay;
		public float             showSpeed = 3.0f;

		public void Awake()
		{
			HideHint();
		}

		public void HideHint()
		{
			// StopAllCoroutines stops every coroutine on this component, including a fade that is
			// still waiting or running.
			StopAllCoroutines();
			hintGroup.alpha = 0;
			hintGroup.gameObject.SetActive(false);
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			StartCoroutine(_ShowHint());
		}

		public IEnumerator _ShowHint()
		{
			hintGroup.gameObject.SetActive(true);
			hintText.text = TR._(this.text);
			yield return new WaitForSeconds(delay);
			float t = 0.0f;
			while(t < 1.0f)
			{
				// Alpha rises by showSpeed per second, so at 3.0 the fade takes about a third of a
				// second; the assignment after the loop clamps the overshoot to exactly 1.
				t = t + Time.deltaTime * showSpeed;
				hintGroup.alpha = t;
				yield return null;
			}
			hintGroup.alpha = 1.0f;
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			HideHint();
		}
	}
}
