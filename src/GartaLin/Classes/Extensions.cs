/*
 * Gives a map entity a one-second highlight pulse. If the entity has a Highlighter, flashing
 * starts between clear and an opaque yellow, and a coroutine started on the entity turns it off
 * after a second.
 */
using System.Collections;
using UnityEngine;

namespace GartaLin.Classes
{
    public static class Extensions
    {
        private static readonly Color highlightColor = new Color(1f, 0.9f, 0.3f, 1f);

        /// <summary>
        /// One auto-highlight pulse: the object's highlighter flashes for a second.
        /// </summary>
        public static void AnimateShaderHighlight(MapEntity entity)
        {
            var highlighter = entity.GetComponent<Highlighter>();
            if (highlighter != null)
            {
                highlighter.FlashingOn(Color.clear, highlightColor, 2f);
                entity.StartCoroutine(StopHighlight(highlighter));
            }
        }

        private static IEnumerator StopHighlight(Highlighter highlighter)
        {
            // WaitForSeconds uses scaled time, so a time scale of zero delays the stop.
            yield return new WaitForSeconds(1f);
            highlighter.FlashingOff();
        }
    }
}
