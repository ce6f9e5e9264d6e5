/*
 * An Image that flashes by animating the _Flash float on its own material copy. Flash starts a
 * coroutine that ramps the value up, jumps it to full and fades it back to zero, and IsFlashing
 * reports whether that run is in progress.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace GartaLin.Components
{
	public class UIImageFlash : Image
	{
		private bool isFlashing;

		protected override void Awake()
		{
			base.Awake();
			if (Application.isPlaying)
			{
				// Each playing image gets its own material clone, so setting _Flash leaves other
				// images that share the asset unchanged; in edit mode the shared material is kept.
				material = Instantiate(material);
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			if (Application.isPlaying)
			{
				// The clone from Awake belongs to this image alone.
				Destroy(material);
			}
		}


		public void Flash()
		{
			StartCoroutine(_Flash());
		}

		public bool IsFlashing()
		{
			return isFlashing;
		}

		public IEnumerator _Flash()
		{
			isFlashing = true;
			float flash = 0.0f;
			// At 2 units per second the rise to 0.5 takes about a quarter second; the value then
			// jumps to 1 and falls back to 0 over about half a second.
			while(flash < 0.5f)
			{
				flash += Time.deltaTime * 2;
				material.SetFloat("_Flash", flash);
				yield return null;
			}
			flash = 1.0f;
			material.SetFloat("_Flash", flash);

			while(flash > 0)
			{
				flash -= Time.deltaTime * 2;
				material.SetFloat("_Flash", flash);
				yield return null;
			}
			// Ends at exactly 0, since the last decrement can go below it.
			material.SetFloat("_Flash", 0);
			isFlashing = false;

		}
	}
}
