/*
 * Runs one tutorial prompt at a time and manages outline hints over scene objects.
 * NewTutorialService shows a TutorialTarget in a shared window and ends it on player input that
 * matches its type, broadcasting a PlayMaker event when it completes. OutlineHintService takes
 * show and hide commands and draws pooled hint entities over targets. It refreshes all their
 * sprites whenever paths, resources or tasks change.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using uFrame.IOC;
using uFrame.Kernel;

namespace GartaLin.Services
{
    public class NewTutorialService : SystemServiceMonoBehavior
    {
        /// <summary>
        /// ANYKEY ends on any normal click, and OBJECT only on a normal click on the target's input
        /// object; NONE marks that no tutorial is running.
        /// </summary>
        public enum eTutorialType
        {
            ANYKEY,
            OBJECT,
            NONE
        }

        public RectTransform tutorialWindow;

        private TutorialTarget currentTarget;
        private eTutorialType currentType;

        public override void Setup()
        {
            base.Setup();

            OnEvent<InputHitObjectEvent>().Subscribe(OnInputEvent);
            OnEvent<InputHitEmptyEvent>().Subscribe(OnInputEmptyEvent);

            this.tutorialWindow.gameObject.SetActive(false);
        }

        public void OnInputEmptyEvent(InputHitEmptyEvent x)
        {
            if (currentTarget == null)
            {
                return;
            }

            if (x.inputType == eInputType.NORMAL)
            {
                // A normal click on empty space ends only an ANYKEY tutorial.
                if (currentTarget != null && currentType == eTutorialType.ANYKEY)
                {
                    StopTutorial();
                }
            }
        }

        public void OnInputEvent(InputHitObjectEvent x)
        {
            if (currentTarget == null)
            {
                return;
            }

            if (x.inputType == eInputType.NORMAL)
            {
                if (currentTarget != null && currentTarget.IsInput(x.gameObject) && currentType == eTutorialType.OBJECT)
                {
                    StopTutorial();
                }
            }

            // This check sits outside the input type check, so an ANYKEY tutorial ends on any
            // object hit, whatever its input type.
            if (currentType == eTutorialType.ANYKEY)
            {
                StopTutorial();
            }
        }

        public void StopTutorial()
        {
            if (currentTarget != null)
            {
                currentTarget.Stop();
                currentTarget = null;
                currentType = eTutorialType.NONE;
                tutorialWindow.gameObject.SetActive(false);

                // Broadcast only when a tutorial was actually running, so calling StopTutorial
                // twice sends it once.
                PlayMakerFSM.BroadcastEvent("ON_TUTORIAL_COMPLETE");
            }
        }

        public void ShowTutorial(TutorialTarget target, eTutorialType type)
        {
            // Nothing shows while the tutorial option is off. An earlier tutorial is stopped
            // first, which broadcasts its completion event.
            if (!Classes.OptionsManager.Tutorial)
            {
                return;
            }

            if (currentTarget != null)
            {
                StopTutorial();
            }

            // A tutorial for a resource map entity is skipped if a task already exists for that
            // entity, even though the previous tutorial has already been stopped by then.
            if (target is TutorialTargetResourceMapEntity)
            {
                TaskService taskService = uFrame.Kernel.uFrameKernel.Container.Resolve<TaskService>();

                TaskEntity task = taskService.GetTaskForTarget((target as TutorialTargetResourceMapEntity).target);

                if (task != null)
                {
                    return;
                }
            }

            FloatResourceVisualizer visualizer = uFrame.Kernel.uFrameKernel.Container.Resolve<FloatResourceVisualizer>();

            // All float resource visualizers are hidden before the window appears.
            visualizer.HideAll();

            currentTarget = target;
            target.Start();
            tutorialWindow.gameObject.SetActive(true);
            // The window is activated before the target sets it up, and the type is stored last.
            target.SetupWindow(tutorialWindow);
            currentType    = type;
        }
    }

    public class ShowOutlineHintCmd
    {
        public IOutlineHintable target;
    }

    public class HideOutlineHintCmd
    {
        public IOutlineHintable target;
    }

    public class OutlineHintService : SystemServiceMonoBehavior
    {
        [Inject]
        public PoolService poolService;
        public Classes.OutlineHintEntity original;

        private List<Classes.OutlineHintEntity> entities = new List<Classes.OutlineHintEntity>();

        public override void Setup()
        {
            base.Setup();

            // The original is registered with one warmed-up instance and deactivated at the end of
            // Setup; hints are fetched from the pool by the original's name.
            poolService.Register(original, 1);

            OnEvent<ShowOutlineHintCmd>().Subscribe(x =>
            {
                Show(x.target);
            });

            OnEvent<HideOutlineHintCmd>().Subscribe(x =>
            {
                Hide(x.target);
            });

            // On unload the list is only emptied, with no Release calls.
            OnEvent<SceneLoaderEvent>().Where(x => x.State == SceneState.Unloaded).Subscribe(x =>
            {
                entities.Clear();
            });

            OnEvent<EventPathChanged>().Subscribe(x =>
            {
                foreach (Classes.OutlineHintEntity entity in entities)
                {
                    entity.UpdateSprite();
                }
            });

            OnEvent<EventResourcesChanged>().Subscribe(x =>
            {
                foreach (Classes.OutlineHintEntity entity in entities)
                {
                    entity.UpdateSprite();
                }
            });

            OnEvent<EventTaskCancelled>().Subscribe(x =>
            {
                foreach (Classes.OutlineHintEntity entity in entities)
                {
                    entity.UpdateSprite();
                }
            });

            OnEvent<EventTaskCompleted>().Subscribe(x =>
            {
                foreach (Classes.OutlineHintEntity entity in entities)
                {
                    entity.UpdateSprite();
                }
            });

            OnEvent<EventTaskCreated>().Subscribe(x =>
            {
                foreach (Classes.OutlineHintEntity entity in entities)
                {
                    entity.UpdateSprite();
                }
            });

            original.gameObject.SetActive(false);
        }

        private void Show(IOutlineHintable target)
        {
            // Targets whose hint type is NONE get no hint, and a target already in the list does
            // not get a second one.
            if (target.GetHintType() == Classes.eHintType.NONE)
            {
                return;
            }

            for (int i = 0; i < entities.Count; ++i)
            {
                if (entities[i].target == target)
                {
                    return;
                }
            }

            Classes.OutlineHintEntity entity = poolService.Fetch(original.name) as Classes.OutlineHintEntity;

            entity.transform.localScale = Vector3.one * target.GetHintScale();
            // Placed at the target's hint position, moved 10 units along z.
            entity.transform.position = target.GetOutlineHintPosition() + Vector3.forward * 10.0f;
            entity.SetTarget(target);
            entities.Add(entity);
        }

        private void Hide(IOutlineHintable target)
        {
            for (int i = 0; i < entities.Count; ++i)
            {
                if (entities[i].target == target)
                {
                    // Only the first entity for the target is released and removed. The loop stops
                    // at once, so RemoveAt never shifts an element the loop still has to visit.
                    poolService.Release(entities[i]);
                    entities.RemoveAt(i);
                    break;
                }
            }
        }
    }
}
