/*
 * Displays one icon-and-number cell of a hint row, with setters that UIHintResources calls to fill
 * it.
 */
using UnityEngine;
using UnityEngine.UI;
using GartaLin.Utils;

namespace GartaLin.Components
{
	public class UIHintResourceSlot : MonoBehaviour
	{
		private Image icon;
		private Text text;

		public void Awake()
		{
			// GetComponentInChildren also checks this object itself, so a slot holding several
			// images or texts uses the first one found.
			icon = GetComponentInChildren<Image>();
			text = GetComponentInChildren<Text>();
		}

		public void SetIcon(string path)
		{
			icon.sprite = SpriteDatabase.GetSprite(path);
		}

		public void SetText(string text)
		{
			this.text.text = text;
		}

		public void SetTextColor(Color color)
		{
			this.text.color = color;
		}
	}

}
