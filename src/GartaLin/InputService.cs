/*
 * Tracks a stack of named input frames and turns the first touch into tap, hold and pause signals
 * for the rest of the game. Push and Pop change the stack and publish PauseEvent through the
 * uFrame kernel. Update runs each frame but only dispatches while the stack is empty; it sorts the
 * first touch by phase and elapsed time using the shared _touchTime, _touchProcessed and
 * currentObject fields. GetObjectUnderMouse finds the touched object, sending ProxyCollider hits
 * to their parent, and IsObjectAllowed decides which objects receive messages. GetInputDown and
 * GetIsInputDown let a caller poll the first touch only while its frame is on top.
 */
using System.Collections.Generic;

using UnityEngine;
using uFrame.Kernel;
using GartaLin.Components;

namespace GartaLin
{
    /// <summary>
    /// Published by Push with flag true when a pausing frame is pushed, and by both Pop overloads
    /// with flag false.
    /// </summary>
    public class PauseEvent
    {
        public bool flag;
    }

    /// <summary>
    /// Published by Update for a short tap that hits nothing or an object the filter blocks;
    /// gameObject is never set here, so it stays null.
    /// </summary>
    public class InputHitEmptyEvent
    {
        public GameObject gameObject;
        public eInputType inputType;
    }

    /// <summary>
    /// Published by Update for a short tap on an allowed object, just before that object gets
    /// OnInputDown.
    /// </summary>
    public class InputHitObjectEvent
    {
        public GameObject gameObject;
        public eInputType inputType;
    }

    public class InputService : SystemServiceMonoBehavior
    {
        float noInputTimeout = 0;
        /// <summary>
        /// Object now receiving hold messages; set once a touch has stayed still for 0.5 seconds
        /// and cleared after it gets OnInputExit.
        /// </summary>
        GameObject currentObject;

        /// <summary>
        /// Names of open input frames; the top one decides which caller may poll input, and any
        /// stacked frame stops Update from dispatching touches.
        /// </summary>
        private Stack<string> frameStack = new Stack<string>();

        /// <summary>
        /// When set, only this exact object may receive touch messages or produce
        /// InputHitObjectEvent; null allows every object.
        /// </summary>
        public GameObject filter;

        public override void Setup ()
        {
            base.Setup ();
            // Starts each kernel setup with no frames, so Update dispatches touches until
            // something is pushed.
            this.frameStack.Clear ();

        }

        public string GetCurrentFrame ()
        {
            if (this.frameStack.Count > 0) {
                return this.frameStack.Peek ();
            }
            // An empty stack gives null, which the Pop overloads treat as having no frame to
            // resume.
            return null;
        }

        public void Push (string frame)
        {
            this.frameStack.Push (frame);
            // "ui-win", "ui-win-panel" and null are stacked without a pause; any other name
            // publishes PauseEvent true. A null frame still counts toward Count, so it blocks
            // Update's dispatch.
            if (frame != "ui-win" &&
                frame != "ui-win-panel" &&
                frame != null) {
                uFrameKernel.Instance.Publish (new PauseEvent {
                    flag = true
                });
            }
        }

        public void Pop ()
        {
            // Popping an empty stack is skipped without error.
            if (this.frameStack.Count > 0)
                this.frameStack.Pop ();
            // Resuming depends on the frame now on top: PauseEvent false goes out only when it is
            // non-null and not "ui-win" or "ui-win-panel", so popping down to an empty stack
            // publishes nothing.
            var currFrame = GetCurrentFrame ();
            if (currFrame != null &&
                currFrame != "ui-win" &&
                currFrame != "ui-win-panel") {
                uFrameKernel.Instance.Publish (new PauseEvent {
                    flag = false
                });
            }
        }

        public void Pop (string frame)
        {
            // Pops only when frame is the top entry, so a name that is not on top leaves both the
            // stack and the pause state unchanged.
            if (this.frameStack.Count > 0 && this.frameStack.Peek () == frame) {
                this.frameStack.Pop ();
                var currFrame = GetCurrentFrame ();
                if (currFrame != null &&
                    currFrame != "ui-win" &&
                    currFrame != "ui-win-panel") {
                    uFrameKernel.Instance.Publish (new PauseEvent {
                        flag = false
                    });
                }
            }
        }

        public bool GetInputDown (string frame = null, eInputType inputType = eInputType.NORMAL)
        {
            // The caller's frame must match the top entry, or be null while the stack is empty;
            // with "shop" on top, GetInputDown("shop") can succeed while GetInputDown() returns
            // false.
            if ((this.frameStack.Count == 0 && frame == null) || (this.frameStack.Count != 0 && frame == this.frameStack.Peek ())) {
                // True only in the frame where the first touch begins, and only for the NORMAL
                // input type.
                return Input.touchCount > 0 && inputType == eInputType.NORMAL && Input.touches [0].phase == TouchPhase.Began;
            }
            return false;
        }

        public bool GetIsInputDown (string frame = null, eInputType inputType = eInputType.NORMAL)
        {
            Debug.Log ("Check for input down: "+Input.touchCount+" - "+frame);
            if ((this.frameStack.Count == 0 && frame == null) || (this.frameStack.Count != 0 && frame == this.frameStack.Peek ())) {
                // Unlike GetInputDown this ignores the touch phase, so it stays true for as long
                // as a touch is held.
                return Input.touchCount > 0 && inputType == eInputType.NORMAL;
            }
            return false;
        }

        public Vector3 GetPointerPosition ()
        {
            if (Input.touchCount > 0) {
                var p = Camera.main.ScreenToWorldPoint (Input.touches [0].position);
                // z is set to 0 so the point lies on the 2D plane whatever the camera depth.
                p.z = 0;
                return p;
            }

            // With no touch it returns (-10000, 0, 0), a point far to the left, rather than null.
            return Vector3.left * 10000;
        }

        public bool IsObjectAllowed(GameObject obj)
        {
            return filter == null || this.filter == obj;
        }

        public void Update ()
        {
            // Nothing runs until the kernel has loaded, because Publish goes through it.
            if (!uFrameKernel.IsKernelLoaded)
                return;
            
            // Only the first touch is read, and nothing is dispatched while any frame is stacked.
            if (Input.touches.Length > 0 && this.frameStack.Count == 0) {
                var touch = Input.touches [0];

                if (touch.phase == TouchPhase.Began) {
                    // A new touch resets the hold state so the hold step can fire once for it.
                    _touchProcessed = false;
                    _touchTime = Time.time;
                    var touchedObject = GetObjectUnderMouse ();
                    if (touchedObject != null && IsObjectAllowed(touchedObject))
                        touchedObject.SendMessage ("OnTouchDown", SendMessageOptions.DontRequireReceiver);
                }

                if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
                    
                    // A release within 0.5 seconds of the start counts as a tap; a touch starting
                    // at 3.0 and ending at 3.4 is a tap, while ending at 3.7 only sends
                    // OnInputExit to any held object.
                    if (Time.time - _touchTime <= 0.5f) {
                        var touchedObject = GetObjectUnderMouse ();
                        if (touchedObject != null && IsObjectAllowed(touchedObject)) {
                            this.Publish (new InputHitObjectEvent {
                                gameObject = touchedObject,
                                inputType = eInputType.NORMAL
                            });
                            touchedObject.SendMessage ("OnInputDown", SendMessageOptions.DontRequireReceiver);
                        } else {
                            this.Publish (new InputHitEmptyEvent {
                                inputType = eInputType.NORMAL
                            });
                        }
                    } else if (this.currentObject != null) {
                        currentObject.SendMessage ("OnInputExit", SendMessageOptions.DontRequireReceiver);
                        this.currentObject = null;
                    }
                } else if (touch.phase != TouchPhase.Began && touch.phase != TouchPhase.Moved) {
                    // Reached only for stationary touches; after 0.5 seconds the hold step runs,
                    // and _touchProcessed limits it to once per touch.
                    if (Time.time - _touchTime >= 0.5f && !_touchProcessed) {
                        GameObject obj = null;
                        if (this.frameStack.Count == 0)
                            obj = GetObjectUnderMouse ();

                        // The old object gets OnInputExit before the new one gets OnInputEnter;
                        // currentObject is updated even when the filter blocks the new object,
                        // which then simply gets no OnInputEnter.
                        if (obj != currentObject) {
                            if (currentObject != null)
                                currentObject.SendMessage ("OnInputExit", SendMessageOptions.DontRequireReceiver);
                            currentObject = obj;
                            if (currentObject != null && IsObjectAllowed(currentObject))
                                currentObject.SendMessage ("OnInputEnter", SendMessageOptions.DontRequireReceiver);
                        }
                        _touchProcessed = true;
                    }
                }
            }
        }

        public UnityEngine.GameObject GetObjectUnder (Vector3 position)
        {
            if (Camera.main != null) {
                // A zero direction with zero distance turns the raycast into a point test;
                // position is used as a world position without screen conversion, and Camera.main
                // is checked but not used.
                var hit2d = Physics2D.Raycast (position, Vector2.zero, 0);
                if (hit2d && hit2d.transform != null) {
                    // A hit on a ProxyCollider counts as a hit on its parent object, so one
                    // collider can stand in for another object.
                    var proxy = hit2d.transform.gameObject.GetComponent<ProxyCollider> ();
                    if (proxy != null)
                        return proxy.parent;
                    return hit2d.transform.gameObject;
                }
            }
            return null;
        }

        public UnityEngine.GameObject GetObjectUnderMouse ()
        {
            if (Camera.main != null) {

                Vector3 position = Vector3.zero;

                if (Input.touchCount > 0) {
                    position = Input.touches [0].position;
                } else {
                    // With no touch there is no position to test, so the result is null.
                    return null;
                }

                var hit2d = Physics2D.Raycast (Camera.main.ScreenToWorldPoint (position), Vector2.zero, 0);
                if (hit2d && hit2d.transform != null) {
                    var proxy = hit2d.transform.gameObject.GetComponent<ProxyCollider> ();
                    if (proxy != null)
                        return proxy.parent;
                    return hit2d.transform.gameObject;
                }
                // If the exact point hits nothing, a circle of radius 0.5 world units around it is
                // tried, so near misses still find an object.
                hit2d = Physics2D.CircleCast (Camera.main.ScreenToWorldPoint (position), 0.5f, Vector2.zero, 0);
                if (hit2d && hit2d.transform != null) {
                    var proxy = hit2d.transform.gameObject.GetComponent<ProxyCollider> ();
                    if (proxy != null)
                        return proxy.parent;
                    return hit2d.transform.gameObject;
                }
            }
            return null;
        }

        /// <summary>
        /// Time.time when the current touch began; Update compares it with 0.5 seconds to tell taps
        /// from holds.
        /// </summary>
        float _touchTime;
        /// <summary>
        /// Set once the hold step has run for the current touch and reset when a new touch begins.
        /// </summary>
        bool _touchProcessed;
    }
}
