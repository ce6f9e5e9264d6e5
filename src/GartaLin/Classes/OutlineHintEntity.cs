using UnityEngine;
using GartaLin.Services;
using GartaLin.Utils;

namespace GartaLin.Classes
{
    /// <summary>
    /// The outline drawn around a map object; its sprite shows whether a task can be pushed on
    /// the target now.
    /// </summary>
    public class OutlineHintEntity : Entity
    {
        public IOutlineHintable target;
        public SpriteRenderer spriteRenderer;

        public void SetTarget(IOutlineHintable target)
        {
            this.target = target;
            UpdateSprite();
        }

        public void UpdateSprite()
        {
            string state = target.IsOutlineAvailable() == eAvailableStatus.PENDING ? "available" : "unavailable";
            spriteRenderer.sprite = SpriteDatabase.GetSprite("OutlineHints/" + target.GetHintType().ToString().ToLower() + "_" + state);
        }
    }
}

namespace GartaLin.Utils
{
    /// <summary>
    /// Sprites by path. The game's art is not shipped, so each path gets a blank placeholder
    /// sprite named after it.
    /// </summary>
    public static class SpriteDatabase
    {
        private static readonly System.Collections.Generic.Dictionary<string, Sprite> sprites = new System.Collections.Generic.Dictionary<string, Sprite>();

        public static Sprite GetSprite(string path)
        {
            Sprite sprite;
            if (!sprites.TryGetValue(path, out sprite))
            {
                sprite = new Sprite { name = path };
                sprites[path] = sprite;
            }
            return sprite;
        }
    }
}
