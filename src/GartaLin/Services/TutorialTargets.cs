using UnityEngine;
using GartaLin.Classes;

namespace GartaLin.Services
{
    /// <summary>
    /// What a tutorial prompt points at, as NewTutorialService drives it.
    /// </summary>
    public abstract class TutorialTarget
    {
        public abstract void Start();

        public abstract void Stop();

        public abstract void SetupWindow(RectTransform window);

        /// <summary>
        /// Whether a tap on this object is the input the prompt waits for.
        /// </summary>
        public abstract bool IsInput(GameObject gameObject);
    }

    /// <summary>
    /// A prompt on a map object: its outline hint shows while the prompt runs, the window stands
    /// at the object, and a tap on the object is the input.
    /// </summary>
    public class TutorialTargetResourceMapEntity : TutorialTarget
    {
        public ResourceMapEntity target;

        public override void Start()
        {
            target.Publish(new ShowOutlineHintCmd { target = target });
        }

        public override void Stop()
        {
            target.Publish(new HideOutlineHintCmd { target = target });
        }

        public override void SetupWindow(RectTransform window)
        {
            window.position = target.GetHintPosition();
        }

        public override bool IsInput(GameObject gameObject)
        {
            return gameObject == target.gameObject;
        }
    }
}
