/*
 * Defines a map object that the player taps to have workers carry out a task on it, plus three
 * small event types. LoadConfig reads its workers, timing, resources, sounds and localisation keys
 * from config. A tap asks TaskService to queue a task, and a later tap on a queued task cancels
 * it. TaskService then reports each stage through OnTaskStatus, which publishes marker, hint, FX
 * and progress-bar commands. A FINISHED status runs OnTaskFinished, which publishes achievements,
 * score, stars and a goal event and may unlink the object from the path and deactivate it. Update
 * meanwhile flashes a shader highlight every 7 to 15 seconds while work is available.
 */
using System;
using Assets.Game.Services;
using Assets.Plugins.uFrame.Kernel.interfaces;
using Invert.Common;
using GartaLin.Classes.CharacterActions;
using GartaLin.Components;
using GartaLin.Interfaces;
using GartaLin.Services;
using UniRx;
using UnityEngine;

namespace GartaLin.Classes
{
    /// <summary>
    /// Published on each hit animation event so that listeners learn which resource was struck.
    /// </summary>
    public class OnResourceHitEvent
    {
        public ResourceMapEntity target;
    }

    /// <summary>
    /// Each ResourceMapEntity whose guid differs from guid sets all its child colliders, inactive
    /// ones included, to enabled; the entity with the matching guid is left alone.
    /// </summary>
    public class SetEnableEvent
    {
        public bool enabled;
        public string guid;
    }

    public class SetArrowEvent
    {
        public bool enabled;
        public string guid;
    }

    public class ResourceMapEntity : MapEntity, IHintable, ITaskTarget, IOutlineHintable
    {
        [HideInInspector]
        public string repairText = string.Empty;

        [HideInInspector]
        public int workerCount = 1;
        [HideInInspector]
        public float interactCount = 1;
        [HideInInspector]
        public Resource[] require = new Resource[0];
        [HideInInspector]
        public Resource[] produce = new Resource[0];
        [HideInInspector]
        public Resource[] willProduce = new Resource[0];

        private const float min_ah_timeout_c = 7f;
        private const float max_ah_timeout_c = 15f;
        /// <summary>
        /// Seconds until the next highlight attempt; Update counts it down and re-rolls it on
        /// expiry, whether or not a highlight was shown.
        /// </summary>
        [HideInInspector]
        public float ah_timeout ;
        /// <summary>
        /// Set only when the task reaches RUNNING, so repair text shows only after a real run and
        /// not after SimulateTaskComplete alone.
        /// </summary>
        private bool isNeedShowRepairText;

        [HideInInspector]
        public WorkerEntity.eWorkerType workerType;
        [HideInInspector]
        public float interactAction;
        [HideInInspector] public float restoreTime;
        [HideInInspector]
        public Vector3 taskMarkerOffset;
        [HideInInspector]
        public Vector3 hintPointOffset;
        [HideInInspector]
        public Vector3 outlineHintPointOffset;
        [HideInInspector]
        public Vector3 progressBarPointOffset;
        [HideInInspector]
        public Vector3 fxPointOffset;
        public bool deactivateOnFinished = true;
        /// <summary>
        /// OnTaskFinished reads these two flags to decide whether to unlink the object from the
        /// path and whether to hide it.
        /// </summary>
        protected bool removeFromPathOnFinished = true;

        /// <summary>
        /// Turns on the scale punch that plays when a tap fails to queue a task.
        /// </summary>
        protected bool punchScaleOnClick = true;
        public bool isEnabled = true;

        public float hintScale = 1f;

        private SpellService spellService;
        
        protected bool usedByWorker;

        protected PlayMakerFSM fsm;
        protected int score;

        public string fxProgress;
        public string fxProgressSpell;
        public string fxFinished;
        public string fxHit;

        public string hitSound;
        public string finalSound;
        private string requireHeader;

        private string produceHeader;

        private string willProduceHeader;

        private string stackHeader;
        private string header;

        private string mGuid;
        /// <summary>
        /// Realtime of the last tap that found no task; a tap on a queued task within 0.4 s of it
        /// is ignored instead of cancelling.
        /// </summary>
        private float latestClickTime;
        private iTween cachedTween;

        public bool eventOnDisabled;
        public bool hideOnHit;

        protected bool isTaskCompleted;

        private HelperService _helperService;

        /// <summary>
        /// Resolved from the kernel container on first access and cached afterwards.
        /// </summary>
        public HelperService HelperService
        {
            get
            {
                if (_helperService == null)
                {
                    _helperService = uFrame.Kernel.uFrameKernel.Container.Resolve<HelperService>();
                }
                return _helperService;
            }
        }

        public eHintType hintType;
        public bool arrowHighlight = false;
        public bool isHighlightingAvailable = true;

        /// <summary>
        /// Caches the first iTween component; while none exists the lookup returns null and runs
        /// again on the next access.
        /// </summary>
        private iTween currentTween
        {
            get
            {
                if (cachedTween == null)
                {
                    cachedTween = GetComponent<iTween>();
                }
                return cachedTween;
            }
        }

        public override void Awake()
        {
            base.Awake();
            
            iTween.Init(gameObject);//need!
            
            // Each entity draws its own start value, so the highlight timers of different entities
            // do not run in step.
            ah_timeout = UnityEngine.Random.Range(min_ah_timeout_c, max_ah_timeout_c);
            fsm = GetComponent<PlayMakerFSM>();
            this.gameObject.AddComponent<Highlighter>();
            
            this.OnEvent<EventResourcesChanged>().Subscribe(x =>
            {
                OnResourcesChanged();
            });

            this.OnEvent<EventPathLoaded>().Subscribe(x =>
            {
                OnPathLoaded();
            });

            // The arrow subscription is made only if arrowHighlight is already set at Awake;
            // setting it later adds no subscription.
            if (arrowHighlight)
            {
                this.OnEvent<EventPathChanged>().Subscribe(x =>
                {
                    var taskService = uFrame.Kernel.uFrameKernel.Container.Resolve<TaskService>();
                    // The arrow is shown only when the target is available and has no task yet;
                    // OnTaskStatus hides it again at PENDING.
                    if (taskService.IsAvailable(this) && taskService.GetTaskForTarget(this) == null)
                    {
                        uFrame.Kernel.uFrameKernel.Container.Resolve<HelperService>().ShowArrow(this.guid, this);
                    }
                });
            }

            this.OnEvent<SetEnableEvent>().Subscribe(x =>
            {
                if (this.guid == x.guid)
                    return;

                var colliders = this.GetComponentsInChildren<Collider2D>(true);
                foreach (var collider2D in colliders)
                {
                    collider2D.enabled = x.enabled;
                }
            });
        }

        /// <summary>
        /// Moves the object 0.05 units up and back over 0.2 seconds. While an iTween on it is
        /// running the call does nothing, so rapid taps do not stack moves.
        /// </summary>
        public void PunchUp()
        {
            if(currentTween == null || !currentTween.isRunning)
            {
                iTween.MoveTo(gameObject, iTween.Hash(
                    "time", .2f,
                    "movetopath", true,
                    "easetype", "linear",
                    "path", new Vector3[]{
                        transform.position + Vector3.up*.05f,
                        transform.position
                    }));
            }
        }
        
        public void Enable()
        {
            this.isEnabled = true;
        }
        
        public void Disable()
        {
            this.isEnabled = false;
        }

        public override void Update()
        {
            base.Update();
            ah_timeout -= Time.deltaTime;
            if(ah_timeout < 0)
            {
                // Highlighting is only checked at expiry, so a newly eligible entity may wait up
                // to the full timeout.
                if(IsNeedHighlight())
                {
                    Extensions.AnimateShaderHighlight(this);
                }
                // The same 7 to 15 second range as Awake.
                ah_timeout = UnityEngine.Random.Range(min_ah_timeout_c, max_ah_timeout_c);
            }
        }

        /// <summary>
        /// The default work is a single CharacterInteractionTask pushed onto the worker's brain;
        /// subclasses can push different tasks.
        /// </summary>
        public virtual void SetupTask(Brain brain)
        {
            brain.PushTask(new CharacterInteractionTask());
        }
        
        public virtual void OnWorkerAnimatorEvent(string ev)
        {
            // Only the hit animation event is handled; any other name is ignored.
            if(ev == "hit")
            {
                if(!string.IsNullOrEmpty(fxHit))
                    Publish(new PlayFXCmd()
                    {
                         fxName = fxHit,
                          position = GetFXPosition()
                    });

                if (!string.IsNullOrEmpty(hitSound))
                    SoundManager.GetInstance().PlaySound(hitSound);
                this.Publish(new OnResourceHitEvent
                {
                    target = this
                });
                PunchUp();
                if(hideOnHit)
                {
                    // With hideOnHit, the first hit turns off every sprite renderer, skipping null
                    // entries.
                    for(int i=0; i<spriteRenderers.Length; i++)
                    {
                        if(spriteRenderers[i] != null)
                            spriteRenderers[i].enabled = false;
                    }
                }
            }
        }
        
        public virtual bool IsWorkAvailableForBot()
        {
            return true;
        }

        /// <summary>
        /// True only for entities that have a guid, are available for work and allow highlighting;
        /// producing, mine and living buildings and enemies are never highlighted.
        /// </summary>
        public virtual bool IsNeedHighlight()
        {
            return !string.IsNullOrEmpty(guid)
                   && IsWorkAvailable()
                   && !(this is ProducingBuilding)
                   && !(this is MineBuilding)
                   && !(this is LivingBuilding)
                   && !(this is BaseEnemy)
                   && isHighlightingAvailable;
        }
        
        public void OnResourcesChanged()
        {
        }

        public virtual void OnPathLoaded()
        {
            
        }

        /// <summary>
        /// Creates a random GUID on the first call and returns the same string after that; it is
        /// kept apart from the guid member used elsewhere in this class.
        /// </summary>
        public string GetGuid()
        {
            if(string.IsNullOrEmpty(mGuid))
            {
                mGuid = Guid.NewGuid().ToString();
            }
            return mGuid;
        }
        
        /// <summary>
        /// Work is available only while the entity is enabled and its game object is itself active,
        /// regardless of its parents.
        /// </summary>
        public virtual bool IsWorkAvailable()
        {
            return isEnabled && gameObject.activeSelf;
        }
        public override void LoadConfig()
        {
            base.LoadConfig();
            // The worker type name is matched case-insensitively and defaults to WORKER; a name
            // that is not an enum member makes Enum.Parse throw.
            workerType = (WorkerEntity.eWorkerType) Enum.Parse(typeof(WorkerEntity.eWorkerType), config.GetString("workertype", "WORKER"), true);
            
            string repairText = config.GetString("repairtext", string.Empty);
            // An empty config value keeps the repairText already set on the object.
            if (!string.IsNullOrEmpty(repairText))
                this.repairText = repairText;
            
            this.finalSound = config.GetString("soundfinal", string.Empty);
            this.hitSound = config.GetString("soundhit", string.Empty);
            this.workerCount = config.GetInt("workercount", 1);
            // actionidx is read as an integer and stored in a float; actiontime defaults to 0,
            // which keeps the progress bar hidden.
            this.interactAction = config.GetInt("actionidx", 0);
            this.interactCount = config.GetFloat("actiontime", 0);

            this.require = config.GetResources("require");
            this.produce = config.GetResources("produce");
            this.willProduce = config.GetResources("willproduce");
            
            this.restoreTime = config.GetFloat("restoretime", 1);
            // Each localisation key defaults to the id plus a suffix, so an id of tree gives
            // tree.header, tree.require and so on.
            this.header = config.GetString("header", id + ".header");
            this.requireHeader = config.GetString("requireheader", id + ".require");
            this.produceHeader = config.GetString("produceheader", id + ".produce");
            this.willProduceHeader = config.GetString("willproduceheader", id + ".willproduce");
            this.stackHeader = config.GetString("stackheader", id + ".stack");
            this.score = config.GetInt("score", 10);
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();
            spellService = uFrame.Kernel.uFrameKernel.Container.Resolve<SpellService>();
        }

        /// <summary>
        /// Returns true as soon as any type in resources matches any type in produce; counts are
        /// not compared. For a produce of FOOD and resources of GOLD then FOOD, the second entry
        /// matches and the result is true; a null produce returns false.
        /// </summary>
        public bool CanProduce(Resource[] resources)
        {
            if (produce != null)
            {
                for (int i = 0; i < resources.Length; i++)
                {
                    for (int k = 0; k < produce.Length; k++)
                    {
                        if (resources[i].Type == produce[k].Type)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public void ToggleEnabled(bool flag)
        {
            isEnabled = flag;
        }
        
        public override void OnInputEnter()
        {
            // A disabled entity still shows hints on hover when eventOnDisabled is set.
            if(isEnabled || eventOnDisabled)
            {
                base.OnInputEnter();
            
                var task = uFrame.Kernel.uFrameKernel.Container.Resolve<TaskService>().GetTaskForTarget(this);
                // Hints appear only when there is no task or the existing one has finished, so a
                // queued or running task shows no hover hint.
                if (task == null || task.status == Task.eTaskStatus.FINISHED)
                {
                    Publish(new ShowHintCmd() { target = this });
                    Publish(new ShowOutlineHintCmd() { target = this });
                }
            }
        }
        
        public override void OnInputExit()
        {
            // The hide commands are published whatever the enabled state, so a hint shown earlier
            // is cleared on exit.
            base.OnInputExit();
            Publish(new HideHintCmd() { target = this });
            Publish(new HideOutlineHintCmd() { target = this });
        }
        
        public virtual bool IsTaskPending()
        {
            // Any task that is not cancelled counts as pending, including a finished one.
            var task = uFrame.Kernel.uFrameKernel.Container.Resolve<TaskService>().GetTaskForTarget(this);
            return task != null && (task.status != Task.eTaskStatus.CANCELLED);
        }

        public override void OnInputDown()
        {
            if(isEnabled)
            {
                // The elapsed time is taken before latestClickTime is updated below, so it is
                // measured from the previous tap that found no task.
                var timeSinceLastClick = (Time.realtimeSinceStartup - latestClickTime);
                var taskService = uFrame.Kernel.uFrameKernel.Container.Resolve<TaskService>();
                var task = taskService.GetTaskForTarget(this);
                // With no task, the tap tries to queue one; with a task already present, the tap
                // may cancel it through OnInputDownAlternate.
                if (task == null)
                {
                    latestClickTime = Time.realtimeSinceStartup;

                    var tryPushTaskRes = taskService.TryPushTask(this, false);

                    // Success gives the small upward move. Failure gives a 10 percent scale punch
                    // if punchScaleOnClick is set, plus an error marker.
                    if (tryPushTaskRes)
                    {
                        PunchUp();
                    }
                    else if(punchScaleOnClick)
                    {
                        iTween.PunchScale(gameObject, iTween.Hash("amount", Vector3.one * .1f));
                    }
                    if (!tryPushTaskRes && task == null)
                    {
                        Publish(new ShowTaskMarkerErrorCmd
                        {
                            target = this
                        });
                    }
                }
                else if (timeSinceLastClick > 0.4f)
                {
                    // A tap within 0.4 seconds of the queuing tap leaves the task in place.
                    this.OnInputDownAlternate();
                }
            }else if(eventOnDisabled)
            {
                // SendMessage calls OnInputDownDisabled on every component of this object; this
                // class's own version is empty, so only other components react.
                gameObject.SendMessage("OnInputDownDisabled", SendMessageOptions.DontRequireReceiver);
            }
        }

        public virtual bool CanTransiteToPending()
        {
            return true;
        }

        public virtual eAvailableStatus OnTryPushTask()
        {
            return eAvailableStatus.PENDING;
        }

        public void OnInputDownDisabled()
        {}

        /// <summary>
        /// Publishes a cancel request for this target; the task system handles the rest.
        /// </summary>
        public override void OnInputDownAlternate()
        {
            Publish(new CancelTaskCmd()
            {
                taskTarget = this
            });
        }

        #region Interfaces

        public virtual string GetHeader()
        {
            // Header texts are looked up through TR._ using the keys chosen in LoadConfig.
            return TR._(header);
        }

        public virtual string GetDescription()
        {
            return TR._(id + ".description");
        }

        public virtual Resource[] GetRequire()
        {
            return require;
        }

        public virtual Resource[] GetProduce()
        {
            return produce;
        }

        public virtual Resource[] GetWillProduce()
        {
            return willProduce;
        }

        /// <summary>
        /// No stack by default; each call returns a new empty array.
        /// </summary>
        public virtual Resource[] GetStack()
        {
            return new Resource[0];
        }

        public virtual string GetRequireString()
        {
            return TR._(requireHeader);
        }

        public virtual string GetProduceString()
        {
            return TR._(produceHeader);
        }

        public virtual string GetWillProduceString()
        {
            return TR._(willProduceHeader);
        }

        public virtual string GetStackString()
        {
            return TR._(stackHeader);
        }
        
        public virtual Vector3 GetHintPosition()
        {
            // The offset is applied in local space, then the point is raised half a unit in world
            // space.
            return transform.TransformPoint(hintPointOffset) + Vector3.up * 0.5f;
        }

        public virtual Vector3 GetProgressBarPosition()
        {
            return transform.TransformPoint(progressBarPointOffset);
        }
        
        public virtual Vector3 GetFXPosition()
        {
            // Effects are placed at the local offset and shifted 5 units along negative z.
            return transform.TransformPoint(fxPointOffset) + Vector3.back*5;
        }
        #endregion Interfaces

        #region ITaskTarget

        public WorkerEntity.eWorkerType GetWorkerType()
        {
            return workerType;
        }

        public int GetWorkerCount()
        {
            return workerCount;
        }

        /// <summary>
        /// TaskService reports task stages here. Each branch publishes the visual commands for its
        /// stage, and FINISHED ends in OnTaskFinished.
        /// </summary>
        public virtual void OnTaskStatus(Task.eTaskStatus taskStatus)
        {
            if (taskStatus == Task.eTaskStatus.PENDING_COMPLETE)
            {
                PunchUp();
                // PENDING_COMPLETE shows the marker in its non-normal form and clears hints and
                // attention.
                Publish(new ShowTaskMarkerCmd() { target = this, isNormal = false });
                Publish(new HideHintCmd() { target = this });
                Publish(new HideOutlineHintCmd() { target = this });
                Publish(new HideAttentionCmd() { target = this });
            }
            else if (taskStatus == Task.eTaskStatus.PENDING)
            {
                PunchUp();
                // The marker is hidden before it is shown, so a marker already on screen is
                // replaced by the normal one.
                Publish(new HideTaskMarkerCmd() { target = this });
                Publish(new ShowTaskMarkerCmd() { target = this });
                Publish(new HideHintCmd() { target = this });
                Publish(new HideOutlineHintCmd() { target = this });
                Publish(new HideAttentionCmd() { target = this });

                if (arrowHighlight)
                    uFrame.Kernel.uFrameKernel.Container.Resolve<HelperService>().HideArrow(guid);
            }
            else if (taskStatus == Task.eTaskStatus.PREPARING ||
                    taskStatus == Task.eTaskStatus.WAITING_OTHERS)
            {

            }
            else if (taskStatus == Task.eTaskStatus.RUNNING)
            {
                Publish(new HideAttentionCmd() { target = this });
                // From this point on, a finished task may show the repair text.
                isNeedShowRepairText = true;
                if (!string.IsNullOrEmpty(fxProgress))
                {
                    // The progress effect takes the interact count as its timeout.
                    Publish(new PlayFXCmd()
                    {
                        fxName = fxProgress,
                        position = GetFXPosition(),
                        timeout = GetInteractCount(),
                        owner = this
                    });
                }
                // The spell variant plays only if WORK_FAST is already running when the task
                // starts; spellService is resolved in KernelLoaded.
                if (!string.IsNullOrEmpty(fxProgressSpell) && spellService.IsSpellRunning(eSpellType.WORK_FAST))
                {
                    Publish(new PlayFXCmd()
                    {
                        fxName = fxProgressSpell,
                        position = GetFXPosition(),
                        timeout = GetInteractCount(),
                        owner = this
                    });
                }
                Publish(new HideTaskMarkerCmd()
                {
                    target = this
                });
                // The bar is shown, updated and hidden under the same interactCount > 1 test, so a
                // task with an actiontime of 1 or less never gets one.
                if (GetInteractCount() > 1)
                {
                    Publish(new ShowSimplebarCmd() { target = this });
                }
                if (fsm != null)
                {
                    fsm.SendEvent("TASK_RUNNING");
                }
            }
            else if(taskStatus == Task.eTaskStatus.CANCELLED)
            {
                Publish(new HideTaskMarkerCmd(){target = this});
            }
            else if (taskStatus == Task.eTaskStatus.FINISHED)
            {
                if (!string.IsNullOrEmpty(fxProgress))
                {
                    Publish(new StopFxCmd() { owner = this });
                }
                if (!string.IsNullOrEmpty(finalSound))
                {
                    SoundManager.GetInstance().PlaySound(finalSound);
                }
                if(!string.IsNullOrEmpty(fxFinished))
                {
                    Publish(new PlayFXCmd()
                    {
                         fxName = fxFinished,
                          position = GetFXPosition(),
                          owner = this
                    });
                }
                
                if (GetInteractCount() > 1)
                {
                    Publish(new HideSimplebarCmd() { target = this });
                }
                OnTaskFinished();
            }
        }
        
        public virtual void CheckInputEnter()
        {}
        
        public virtual void RemoveFromPath()
        {
            Publish(new PathRemoveObjectLinkCmd() { target = this.gameObject });
        }

        /// <summary>
        /// Runs the completion effects and OnTaskFinished without going through TaskService.
        /// isNeedShowRepairText is not set here, so repair text appears only if an earlier run set
        /// it.
        /// </summary>
        public virtual void SimulateTaskComplete()
        {
            Publish(new HideHintCmd() { target = this });
            Publish(new HideOutlineHintCmd() { target = this });

            if (!string.IsNullOrEmpty(fxFinished))
            {
                Publish(new PlayFXCmd()
                {
                    fxName = fxFinished,
                    position = GetFXPosition(),
                    owner = this
                });
            }
            if (!string.IsNullOrEmpty(finalSound))
            {
                SoundManager.GetInstance().PlaySound(finalSound);
            }
            OnTaskFinished();
        }

        /// <summary>
        /// Completion bookkeeping shared by the FINISHED status and SimulateTaskComplete; it also
        /// sets isTaskCompleted and may unlink and hide the object.
        /// </summary>
        public virtual void OnTaskFinished()
        {
            if (config != null)
            {
                var tag = config.GetString("tag", string.Empty);
                if (!string.IsNullOrEmpty(tag))
                {
                    // A comma in tag yields one achievement per value: for tag wood,stone the
                    // events are TASK_COMPLETED_WOOD and TASK_COMPLETED_STONE. The values are not
                    // trimmed.
                    if (tag.IndexOf(',') > -1)
                    {
                        var values = tag.Split(',');
                        foreach (var value in values)
                        {
                            this.Publish(new AchievementCounterEvent
                            {
                                ev = string.Format("TASK_COMPLETED_{0}", value).ToUpper(),
                                count = 1
                            });
                        }
                    }else
                    {
                        this.Publish(new AchievementCounterEvent
                        {
                            ev = string.Format("TASK_COMPLETED_{0}", tag).ToUpper(),
                            count = 1
                        });
                    }
                }
            }
            
            Publish(new PushScoreCmd() { score = score });
            
            Publish(new ThrowStarsCmd() { position = GetFXPosition() });

            isTaskCompleted = true;

            if (fsm != null)
            {
                fsm.SendEvent("ON_RESOURCE_TASK_FINISHED");
            }

            Publish(new GoalEventCmd
            {
                ev = "TASK_FINISHED",
                data = new object[] { guid }
            });
            // Unlinking from the path is published before the object is deactivated.
            if (removeFromPathOnFinished)
            {
                RemoveFromPath();
            }
            if (deactivateOnFinished)
            {
                gameObject.SetActive(false);
                // Goal attention is refreshed after the object is hidden.
                Publish(new GoalUpdateAttentionCmd());
            }
            // Repair text needs both a configured key and a RUNNING stage seen earlier.
            if (!string.IsNullOrEmpty(repairText) && isNeedShowRepairText)
            {
                Publish(new PlayFXCmd() { position = GetFXPosition(), fxName = "fx-repairs" });
                Publish(new ShowFloatText() { position = GetFXPosition(), text = TR._(repairText) });
            }
            // A hook for subclasses; it is empty here.
            CheckInputEnter();
        }

        #region ITaskTarget

        public float GetInteractCount()
        {
            return interactCount;
        }

        public float GetInteractAction()
        {
            return interactAction;
        }

        public Vector3 GetTaskMarkerPosition()
        {
            return transform.TransformPoint(taskMarkerOffset);
        }

        public eSoundMode GetInteractSoundMode()
        {
            // A soundmode above 0 gives LOOP, anything else ONCE. The default of 0 therefore
            // gives ONCE.
            return config.GetInt("soundmode", 0) > 0 ? eSoundMode.LOOP : eSoundMode.ONCE;
        }

        public string GetInteractSoundKey()
        {
            return config.GetString("soundkey", string.Empty);
        }

        public void OnTaskProgress(float progress)
        {
            // Uses the same threshold as showing the bar, so progress is only sent while a bar
            // exists.
            if (GetInteractCount() > 1)
            {
                Publish(new ProgressSimplebarCmd(){target = this, progress = progress});
            }
        }

        public virtual eHintType GetHintType()
        {
            return hintType;
        }

        public virtual float GetHintScale()
        {
            return hintScale;
        }

        public virtual Vector3 GetOutlineHintPosition()
        {
            return transform.TransformPoint(outlineHintPointOffset);
        }

        public virtual eAvailableStatus IsOutlineAvailable()
        {
            // Outline availability is whatever TaskService reports for this target.
            return uFrame.Kernel.uFrameKernel.Container.Resolve<TaskService>().GetAvailableStatus(this);
        }

        #endregion
        #endregion TaskTarget
    }
}
