/*
 * Shows the sprite for the current language by picking, from sprites, the one whose name equals
 * TranslationsDataBase.lang.
 */
using UnityEngine;
using Assets.Scripts.Utils;
using UnityEngine.UI;

namespace GartaLin.Components
{
	public class UILanguageButton : MonoBehaviour
	{
		public Sprite[] sprites;
		public Image image;

		public void Start()
		{
            UpdateSprite();
		}

        /// <summary>
        /// Public, so it can be called again after the language changes; when no sprite name
        /// matches, the image keeps its current sprite.
        /// </summary>
        public void UpdateSprite()
        {
            foreach (var sprite in sprites)
            {
                if (sprite.name == TranslationsDataBase.lang)
                {
                    image.sprite = sprite;
                    break;
                }
            }
        }
	}

}
