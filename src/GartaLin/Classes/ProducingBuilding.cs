/*
 * Runs a building that hands out its configured resources at each DayLeftEvent while it is
 * producing. It starts BROKEN and becomes PRODUCING through StartProducing in three cases: on
 * scene load when its level is above zero and a path reaches it, when a later path change unblocks
 * it, or when its level rises while broken. A snow storm can ice it over with a tap count. While
 * iced it skips the daily output, taps chip the ice instead of reaching the base input handling,
 * and the FSM gets an event about once a second. A level-up may also trigger an immediate Produce.
 */
using System;
using Assets.Game.Services;
using Assets.Plugins.uFrame.Kernel.interfaces;
using GartaLin.Classes.CharacterActions;
using GartaLin.Services;
using UniRx;
using UnityEngine;

namespace GartaLin.Classes
{
    public class ProducingBuilding : BaseBuilding
    {
        [HideInInspector]
        public Vector3 producePoint;

        public GameObject iceGameObject;
        public string specialSound;
        public Vector3 fxSpellPisionon;

        private GameObject producedResource;

        private TaskService taskService;

        private Transform blockIcon;

        /// <summary>
        /// BROKEN is the first member and so the default, so a new building does not produce until
        /// StartProducing runs.
        /// </summary>
        private enum eState
        {
            BROKEN,
            PRODUCING
        }

        private eState state;

        private float currentTime;

        /// <summary>
        /// Seconds accumulated since the FSM was last sent an event; OnUpdate resets it once it
        /// passes one second.
        /// </summary>
        private float sendEventTimeout;

        private int _tapCount;

        /// <summary>
        /// Taps still needed to break the ice. The setter clamps negatives to zero, so tapCount--
        /// cannot go below zero, and it shows the ice object exactly while the count is non-zero.
        /// </summary>
        public int tapCount
        {
            get
            {
                return _tapCount;
            }
            set
            {
                _tapCount = Mathf.Clamp(value, 0, int.MaxValue);
                if (iceGameObject != null)
                {
                    if (_tapCount == 0)
                    {
                        iceGameObject.SetActive(false);
                    }
                    else
                    {
                        iceGameObject.SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// Set when the scene loads with no path to the building; the block icon stays shown until
        /// OnPathChanged finds a path and starts production.
        /// </summary>
        private bool _lockByPath;

        public override void Awake()
        {
            base.Awake();

            // The block icon is an optional child named block-icon, and every use of it checks for
            // null.
            blockIcon = this.transform.Find("block-icon");
            if (blockIcon != null)
                blockIcon.gameObject.SetActive(false);
        }

        protected override void OnPathChanged(EventPathChanged ev)
        {
            base.OnPathChanged(ev);
            
            // Only a building waiting for a path re-checks here; one that is already producing or
            // was never blocked ignores path changes.
            if (_lockByPath)
            {
                if (CheckPathForTarget())
                {
                    _lockByPath = false;
                    if (blockIcon != null)
                        blockIcon.gameObject.SetActive(false);
                    StartProducing();
                }
            }
        }

        public override void OnSceneLoaded()
        {
            base.OnSceneLoaded();
            // A level 0 building neither produces nor shows the block icon; it can start later
            // through OnLevelIncrease.
            if (level > 0)
            {
                if (CheckPathForTarget())
                {
                    StartProducing();
                }else
                {
                    _lockByPath = true;
                    if (blockIcon != null)
                        blockIcon.gameObject.SetActive(true);
                }
            }
            // The DayLeftEvent handler reads taskService, so it depends on this resolve having
            // run.
            taskService = uFrame.Kernel.uFrameKernel.Container.Resolve<TaskService>();
        }
        
        public override void KernelLoaded()
        {
            base.KernelLoaded();
            // Going through the setter also hides any ice object at start.
            tapCount = 0;
            this.OnEvent<DayLeftEvent>().Subscribe(x =>
            {
                if (state == eState.PRODUCING)
                {
                    // Output is skipped while a task targets the building or while it is iced, so
                    // in those cases the day passes with nothing produced.
                    var task = taskService.GetTaskForTarget(this);
                    if (task == null && tapCount == 0)
                        this.Produce();
                }
            });

            this.OnEvent<OnSpellStartedEvent>().Subscribe(mEvent =>
            {
                if (mEvent.spellType == eSpellType.FAST_RESOURCES_OUTPUT)
                {
                    // An fxSpellPisionon shorter than 0.1 units (square magnitude under 0.01)
                    // counts as unset, and the effect then sits half a unit above the building;
                    // for example (0, 0.05, 0) gives 0.0025 and falls back.
                    Publish(new PlayFXCmd
                    {
                        fxName = "fx-resources-fast",
                        position = this.transform.position + (fxSpellPisionon.sqrMagnitude < 0.01f ? Vector3.up/2f : fxSpellPisionon),
                        owner = this,
                        timeout = 0f
                    });
                }
            });

            this.OnEvent<OnSpellStoppedEvent>().Subscribe(mEvent =>
            {
                if (mEvent.spellType == eSpellType.FAST_RESOURCES_OUTPUT)
                {
                    Publish(new StopFxCmd() { owner = this });
                }
            });

            this.OnEvent<StartSnowStormEvent>().Subscribe(mEvent =>
            {
                // A storm only ices a producing building that is not already iced, so a second
                // storm does not reset a partly broken layer.
                if (tapCount == 0 && state == eState.PRODUCING)
                {
                    tapCount = mEvent.tapCount;
                }
            });
        }

        public override void OnLevelIncrease()
        {
            base.OnLevelIncrease();
            // Only a broken building starts here; a level rise on a building that is already
            // producing changes nothing in this class.
            if (state == eState.BROKEN)
            {
                StartProducing();
            }
        }

        public virtual void StartProducing()
        {
            state = eState.PRODUCING;
        }

        public override void LevelUp()
        {
            base.LevelUp();
            var mTimeService = uFrame.Kernel.uFrameKernel.Container.Resolve<LevelTimeService>();
            if (mTimeService.IsNeedFastThrow())
            {
                this.Produce();
            }
        }

        public override void OnInputDown()
        {
            // While iced, the tap is used up by the ice and never reaches the base handler until
            // the count is back to zero.
            if (tapCount != 0)
            {
                // A depth of 2 places the hit effect and sound two units in front of the main
                // camera, under the cursor.
                var mousePos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 2f);
                var worldMousePos = Camera.main.ScreenToWorldPoint(mousePos);

                Publish(new PlayFXCmd
                {
                    fxName = "fx-ice-hit",
                    owner = this,
                    timeout = 0f,
                    position = worldMousePos
                });

                tapCount--;
                SoundManager.GetInstance().PlaySound(worldMousePos, "ice_crash");
            }
            else
                base.OnInputDown();
        }

        public virtual void Produce()
        {
            // A building with no configured produce publishes nothing and plays no sound.
            if (produce != null && produce.Length > 0)
            {
                // The floating display and the actual resource push both take the same produce
                // array.
                Publish(new ShowFloatResources()
                {
                    resources = this.produce,
                    position = this.GetHintPosition()
                });

                Publish(new PushResourcesCmd()
                {
                    resources = this.produce,
                    isPlayerAchievement = true
                });

                
                if (!string.IsNullOrEmpty(specialSound))
                    SoundManager.GetInstance().PlaySound(this.transform.position, specialSound);
            }
        }
        
        public override void OnUpdate()
        {
            base.OnUpdate();
            
            sendEventTimeout += Time.deltaTime;
            // Throttles the FSM event to about once per second rather than every frame; resetting
            // to zero drops the fractional overflow.
            if (sendEventTimeout > 1f)
            {
                sendEventTimeout = 0f;
                if (fsm != null)
                {
                    // CAN_PRODUCE is sent only while the building is producing and still iced.
                    if (state == eState.PRODUCING && tapCount != 0)
                    {
                        fsm.SendEvent("CAN_PRODUCE");
                    }
                }
            }
        }
    }
}
