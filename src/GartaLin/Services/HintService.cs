/*
 * Shows, fills, fades and places the single on-screen hint panel named "ui-hint" in response to
 * kernel commands. Setup subscribes to ShowHintCmd, HideHintCmd and EventResourcesChanged and
 * caches the panel's child sections. OnShowHint fills each section from the command's overrides or
 * from its target, and stores both the command and the target for later use. Update fades the
 * CanvasGroup toward targetAlpha, while LateUpdate, as long as the panel is visible, keeps it on
 * the target's hint position and calls FitToScreen to push it back inside the screen margins.
 * Setup must run before the other methods, since they use the references it caches.
 */
using System;
using UnityEngine;
using GartaLin.Classes;
using GartaLin.Components;
using GartaLin.Interfaces;
using uFrame.Kernel;
using UniRx;

namespace GartaLin.Services
{
    public class HintService : SystemServiceMonoBehavior
    {
        /// <summary>
        /// Margins in screen pixels that FitToScreen keeps the panel inside; no bottom margin
        /// exists.
        /// </summary>
        public const float top_offset_c = 40;
        public const float right_offset_c = 40;
        public const float left_offset_c = 40;
        /// <summary>
        /// Alpha change per second of unscaled time, so a full fade between 0 and 1 takes about a
        /// third of a second.
        /// </summary>
        const float show_speed_c = 3;

        Transform hintTransform;
        RectTransform hintRectTransform;

        CanvasGroup canvasGroup;
        /// <summary>
        /// Only ever 0 or 1 here; Update fades toward it, and LateUpdate repositions only while it
        /// is positive.
        /// </summary>
        float targetAlpha = 0;

        Transform headerTransform;
        Transform descriptionTransform;
        Transform requireTransform;
        Transform produceTransform;
        Transform willProduceTransform;
        Transform stackTransform;

        bool isNeedToFit = true;

        /// <summary>
        /// Last command shown, replayed when resources change so the displayed amounts stay
        /// current.
        /// </summary>
        ShowHintCmd lastShowCmd;

        /// <summary>
        /// Hint owner that LateUpdate follows each frame; hiding does not clear it, and
        /// repositioning stops only because targetAlpha drops to 0.
        /// </summary>
        IHintable target;

        public override void Setup ()
        {
            base.Setup ();
            this.OnEvent<ShowHintCmd> ().Subscribe (OnShowHint);
            this.OnEvent<HideHintCmd> ().Subscribe (OnHideHint);

            // GameObject.Find only finds active objects, so Setup needs an active "ui-hint" with a
            // RectTransform and CanvasGroup; its sections are then found by relative path.
            this.hintTransform = GameObject.Find ("ui-hint").transform;
            this.hintRectTransform = this.hintTransform.gameObject.GetComponent<RectTransform> ();
            this.canvasGroup = this.hintTransform.GetComponent<CanvasGroup> ();
            // The panel starts fully transparent, so nothing shows until a ShowHintCmd raises
            // targetAlpha.
            this.canvasGroup.alpha = 0;
            this.headerTransform = this.hintTransform.Find ("header");
            this.descriptionTransform = this.hintTransform.Find ("description");
            this.requireTransform = this.hintTransform.Find ("container/require");
            this.produceTransform = this.hintTransform.Find ("container/produce");
            this.willProduceTransform = this.hintTransform.Find ("container/willproduce");
            this.stackTransform = this.hintTransform.Find ("container/stack");

            this.OnEvent<EventResourcesChanged>().Subscribe(x =>
                {
                    // Refreshes only while the hint is shown or fading in; a hint that is fading
                    // out is left as it is.
                    if (this.targetAlpha > 0 && this.lastShowCmd != null)
                    {
                        this.OnShowHint(this.lastShowCmd);
                    }
                });
        }

        public void OnShowHint (ShowHintCmd cmd)
        {
            this.lastShowCmd = cmd;
            this.targetAlpha = 1;
            this.target = cmd.target;
            this.hintRectTransform.position = cmd.target.GetHintPosition ();
            // Each value comes from the command's override when that override is non-empty
            // (strings) or non-null (arrays); otherwise the target supplies it.
            string header = String.IsNullOrEmpty (cmd.overrideHeader) ? cmd.target.GetHeader () : cmd.overrideHeader;
            string description = String.IsNullOrEmpty (cmd.overrideDescription) ? cmd.target.GetDescription () : cmd.overrideDescription;
            string requireString = String.IsNullOrEmpty (cmd.overrideRequireString) ? cmd.target.GetRequireString () : cmd.overrideRequireString;
            Resource[] require = cmd.overrideRequire == null ? cmd.target.GetRequire () : cmd.overrideRequire;
            // The worker type follows the require override: cmd.workerType is used only when
            // overrideRequire is set.
            WorkerEntity.eWorkerType workerType = cmd.overrideRequire == null ? cmd.target.GetWorkerType () : cmd.workerType;
            string produceString = String.IsNullOrEmpty (cmd.overrideProduceString) ? cmd.target.GetProduceString () : cmd.overrideProduceString;
            Resource[] produce = cmd.overrideProduce == null ? cmd.target.GetProduce () :  cmd.overrideProduce;
            string willProduceString = String.IsNullOrEmpty (cmd.overrideWillProduceString) ? cmd.target.GetWillProduceString () : cmd.overrideWillProduceString;
            Resource[] willProduce = cmd.overrideWillProduce == null ? cmd.target.GetWillProduce () : cmd.overrideWillProduce;
            string stackingString = String.IsNullOrEmpty (cmd.overrideStackString) ? cmd.target.GetStackString () : cmd.overrideStackString;
            Resource[] stacking = cmd.overrideStack == null ? cmd.target.GetStack () : cmd.overrideStack;

            // The header is hidden only when it is empty and showHeader is false, so a non-empty
            // header shows even with showHeader false; the description needs both text and its
            // flag.
            if (String.IsNullOrEmpty (header) && !cmd.showHeader) {
                this.headerTransform.gameObject.SetActive (false);
            } else {
                this.headerTransform.gameObject.SetActive (true);
                this.headerTransform.gameObject.GetComponent<UnityEngine.UI.Text> ().text = header;
                this.headerTransform.gameObject.GetComponent<UnityEngine.UI.Text> ().color = cmd.headerColor;
            }

            if (String.IsNullOrEmpty (description) || !cmd.showDescription) {
                this.descriptionTransform.gameObject.SetActive (false);
            } else {
                this.descriptionTransform.gameObject.SetActive (true);
                this.descriptionTransform.gameObject.GetComponent<UnityEngine.UI.Text> ().text = description;
            }
            // Requirements with items show when showRequire is set; with no items they still show
            // for a worker type other than WORKER, so that need is displayed on its own.
            if (require.Length > 0 && cmd.showRequire) {
                this.requireTransform.gameObject.SetActive (true);
                this.requireTransform.Find("require-text").GetComponent<UnityEngine.UI.Text> ().text = requireString;
                // Only the require section gets the worker type and cmd.click; the other sections
                // pass WORKER and false.
                this.requireTransform.GetComponent<UIHintResources>().Setup(require, true, workerType, cmd.click);
            } else if (require.Length == 0 && cmd.showRequire && workerType != WorkerEntity.eWorkerType.WORKER) {
                this.requireTransform.gameObject.SetActive (true);
                this.requireTransform.Find("require-text").GetComponent<UnityEngine.UI.Text> ().text = requireString;
                this.requireTransform.GetComponent<UIHintResources>().Setup(require, true, workerType, cmd.click);
            }else {
                this.requireTransform.gameObject.SetActive (false);
            }

            // The produce, will-produce and stack sections each show only when their array has
            // items and their flag is set.
            if (produce.Length > 0 && cmd.showProduce) {
                this.produceTransform.gameObject.SetActive (true);
                this.produceTransform.Find("produce-text").GetComponent<UnityEngine.UI.Text> ().text = produceString;
                this.produceTransform.GetComponent<UIHintResources>().Setup(produce, false, WorkerEntity.eWorkerType.WORKER, false);
            } else {
                this.produceTransform.gameObject.SetActive (false);
            }

            if (willProduce.Length > 0 && cmd.showWillProduce) {
                this.willProduceTransform.gameObject.SetActive (true);
                this.willProduceTransform.Find("will-produce-text").GetComponent<UnityEngine.UI.Text> ().text = willProduceString;
                this.willProduceTransform.GetComponent<UIHintResources>().Setup(willProduce, false, WorkerEntity.eWorkerType.WORKER, false);
            } else {
                this.willProduceTransform.gameObject.SetActive (false);
            }

            if (stacking.Length > 0 && cmd.showStack) {
                this.stackTransform.gameObject.SetActive (true);
                this.stackTransform.Find ("stack-text").GetComponent<UnityEngine.UI.Text> ().text = stackingString;
                this.stackTransform.GetComponent<UIHintResources> ().Setup(stacking, false, WorkerEntity.eWorkerType.WORKER, false);
            } else {
                this.stackTransform.gameObject.SetActive (false);
            }
        }

        public void OnHideHint (HideHintCmd cmd)
        {
            // Only the fade target changes; target and lastShowCmd are kept, and Update fades the
            // panel out.
            this.targetAlpha = 0;
        }

        public void LateUpdate ()
        {
            if (uFrameKernel.IsKernelLoaded) {
                // Runs only while the panel is active, meant to be visible, at least partly faded
                // in and tied to a target.
                if (this.hintTransform.gameObject.activeSelf && this.targetAlpha > 0 && this.canvasGroup.alpha > 0 && this.target!=null) {
                    this.hintRectTransform.position = this.target.GetHintPosition();
                    // The rect is refreshed before FitToScreen reads its world corners, so the
                    // corners reflect the new position rather than last frame's.
                    this.hintRectTransform.ForceUpdateRectTransforms ();
                    this.FitToScreen ();
                    // Refreshed again so the layout takes in the fitted shift this frame.
                    this.hintRectTransform.ForceUpdateRectTransforms ();
                    this.isNeedToFit = false;
                }
            }
        }

        public void Update ()
        {
            if (!uFrameKernel.IsKernelLoaded)
                return;

            if (this.canvasGroup.alpha != this.targetAlpha) {
              
                if (this.canvasGroup.alpha > this.targetAlpha) {
                    // Unscaled time keeps the fade running even when Time.timeScale is 0.
                    this.canvasGroup.alpha -= Time.unscaledDeltaTime * show_speed_c;
                } else {
                    this.canvasGroup.alpha += Time.unscaledDeltaTime * show_speed_c;
                }
                // Clamping lands alpha exactly on 0 or 1, the only targets used here, which ends
                // the fade; alpha 0.9 rising by 0.15 clamps to 1.
                this.canvasGroup.alpha = Mathf.Clamp01 (this.canvasGroup.alpha);
            }
        }

        public void FitToScreen ()
        {
            // Corners are read once in world space, and all three passes use these unmoved values;
            // the downward shift leaves x unchanged, so the side passes still hold.
            Vector3[] corners = new Vector3[4];
            this.hintRectTransform.GetWorldCorners (corners);

            float max = 0;

            // The pixel margins become world points: leftPoint gives the left edge, and
            // rightTopPoint gives the right and top edges.
            Vector3 leftPoint = Camera.main.ScreenToWorldPoint (new Vector3 (HintService.left_offset_c, 0));
            Vector3 rightTopPoint = Camera.main.ScreenToWorldPoint (new Vector3 (Screen.width - HintService.right_offset_c, Screen.height - HintService.top_offset_c));


            // Finds the largest overshoot above the top edge; corners at y 5.3 and 5.1 against an
            // edge of 5.0 move the panel down by 0.3.
            for (int i = 0; i < corners.Length; i++) {
                var edge = rightTopPoint.y;
                if (corners [i].y > edge) {
                    float dlt = corners [i].y - edge;
                    if (dlt > max)
                        max = dlt;
                }
            }

            if (max > 0) {
                this.hintTransform.transform.position += Vector3.down * max;
            }

            // The left pass and then the right pass each shift by their own largest overshoot; a
            // panel wider than the allowed span gets both shifts, a net move of their difference.
            max = 0;
            for (int i = 0; i < corners.Length; i++) {
                if (corners [i].x < leftPoint.x) {
                    float dlt = -corners [i].x + leftPoint.x;
                    if (dlt > max)
                        max = dlt;
                }
            }

            if (max > 0) {
                this.hintTransform.transform.position += Vector3.right * max;
            }

            max = 0;
            for (int i = 0; i < corners.Length; i++) {
                if (corners [i].x > rightTopPoint.x) {
                    float dlt = corners [i].x - rightTopPoint.x;
                    if (dlt > max)
                        max = dlt;
                }
            }

            if (max > 0) {
                this.hintTransform.transform.position += Vector3.left * max;
            }

        }
    }
}
