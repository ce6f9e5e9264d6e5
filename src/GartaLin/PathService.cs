/*
 * Answers path queries from other systems through event objects. Each request or command class
 * carries its inputs, and the subscribed handler writes the answer into that object's result field
 * for the publisher to read. The PathData component is looked up when a scene reports Loaded.
 * Every handler and both direct methods check it first, and return null or false while it is
 * missing. Removing an object link also announces EventPathChanged so listeners can refresh.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;

using uFrame.Kernel;

using GartaLin.Services;
using GartaLin.Classes.Path;

namespace GartaLin
{
    /// <summary>
    /// Asks for the announced points of target; result stays null while no PathData is loaded.
    /// </summary>
    public class RequestAnnouncedPointsCmd
    {
        public GameObject target;
        public PathPoint[] result;
    }

    public class EventPathLoaded
    {

    }

    public class PathRequestValidAndUnblocked
    {
        public GameObject from;
        public GameObject to;

        public bool result;
    }

    /// <summary>
    /// The endpoints are typed as object so callers may pass things other than GameObjects; the
    /// handler picks the search by their runtime types.
    /// </summary>
    public class PathRequestEvent
    {
        public System.Object from;
        public System.Object to;

        public Path result;
    }

    public class PathAdvancedRequestEvent
    {
        public GameObject from;
        public GameObject to;

        public Path result;

        public int slot;
    }

    public class PathRemoveObjectLinkCmd
    {
        public GameObject target;
    }

    public class EventPathChanged
    {

    }

    public class PathService : SystemService
    {
        /// <summary>
        /// Null until the first Loaded scene event. It is reassigned on each later one and becomes
        /// null again if that scene has no PathData.
        /// </summary>
        PathData pathData;

        public bool IsReady()
        {
            return pathData != null;
        }

        public override void Setup()
        {
            OnEvent<SceneLoaderEvent>().Where(evt => evt.State == SceneState.Loaded).Subscribe(evt =>
            {
                pathData = GameObject.FindObjectOfType<PathData>();
                // Published even when no PathData was found, so listeners should check IsReady.
                Publish(new EventPathLoaded());
            });

            OnEvent<RequestAnnouncedPointsCmd>().Subscribe(e =>
            {
                if(pathData != null)
                {
                    e.result = pathData.GetAnnouncedPoints(e.target);
                }
                else
                {
                    e.result = null;
                }
            });

            OnEvent<PathAdvancedRequestEvent>().Subscribe(e =>
            {
                if(pathData != null)
                {
                    e.result = pathData.SearchPathAdvanced(e.from, e.to, e.slot);
                }
                else
                {
                    e.result = null;
                }
            });

            OnEvent<PathRequestEvent>().Subscribe(e =>
            {
                if (pathData != null)
                {
                    // The GameObject search is used only when both endpoints are GameObjects; a
                    // GameObject paired with any other object, or two non-GameObjects, goes to
                    // SearchPath.
                    if(e.from is GameObject && e.to is GameObject)
                    {
                        e.result = pathData.SearchPathGameObject(e.from as GameObject, e.to as GameObject);
                    }
                    else
                    {
                        e.result = pathData.SearchPath(e.from, e.to);
                    }
                }
                else
                {
                    e.result = null;
                }
            });

            OnEvent<PathRequestValidAndUnblocked>().Subscribe(e =>
            {
                if(pathData != null)
                {
                    e.result = pathData.CheckPathGameObject(e.from, e.to);
                }
                else
                {
                    e.result = false;
                }
            });

            OnEvent<PathRemoveObjectLinkCmd>().Subscribe(e =>
            {
                if(pathData != null)
                {
                    pathData.RemoveObjectLink(e.target);
                }
                // Raised whether or not a link was removed, since it sits outside the null check.
                Publish(new EventPathChanged());
            });
        }

        public bool PathIsValidAndUnblocked(GameObject from, GameObject to)
        {
            if (pathData == null)
            {
                return false;
            }
            return pathData.CheckPathGameObject(from, to);
        }

        public Path PathRequest(GameObject from, GameObject to)
        {
            if (pathData != null)
            {
                return pathData.SearchPathGameObject(from, to);
            }
            return null;
        }
    }
}
