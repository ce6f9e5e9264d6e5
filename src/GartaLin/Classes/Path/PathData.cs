using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GartaLin.Classes.Path
{
    /// <summary>
    /// A route found over the path points, from the start point to the target's point.
    /// </summary>
    public class Path
    {
        public List<PathPoint> points = new List<PathPoint>();
    }

    /// <summary>
    /// A point workers walk through; linkedObject is the map object standing on it, which blocks
    /// passage through the point until its link is removed.
    /// </summary>
    public class PathPoint : MonoBehaviour
    {
        public List<PathPoint> neighbours = new List<PathPoint>();
        public GameObject linkedObject;
    }

    /// <summary>
    /// The scene's walkable graph: its path points are its children.
    /// </summary>
    public class PathData : MonoBehaviour
    {
        private PathPoint[] Points
        {
            get { return GetComponentsInChildren<PathPoint>(true); }
        }

        /// <summary>
        /// The points the object is linked to, where workers stand to work on it.
        /// </summary>
        public PathPoint[] GetAnnouncedPoints(GameObject target)
        {
            return Points.Where(x => target != null && x.linkedObject == target).ToArray();
        }

        public void RemoveObjectLink(GameObject target)
        {
            foreach (var point in GetAnnouncedPoints(target))
            {
                point.linkedObject = null;
            }
        }

        public GartaLin.Classes.Path.Path SearchPathGameObject(GameObject from, GameObject to)
        {
            return Search(EndPoints(from), EndPoints(to));
        }

        /// <summary>
        /// from and to may each be a GameObject, a PathPoint or a position.
        /// </summary>
        public GartaLin.Classes.Path.Path SearchPath(object from, object to)
        {
            return Search(EndPoints(from), EndPoints(to));
        }

        /// <summary>
        /// Goes to the target's announced point number slot (wrapping around).
        /// </summary>
        public GartaLin.Classes.Path.Path SearchPathAdvanced(GameObject from, GameObject to, int slot)
        {
            var announced = GetAnnouncedPoints(to);
            if (announced.Length == 0)
            {
                return SearchPathGameObject(from, to);
            }
            return Search(EndPoints(from), new[] { announced[slot % announced.Length] });
        }

        public bool CheckPathGameObject(GameObject from, GameObject to)
        {
            return SearchPathGameObject(from, to) != null;
        }

        /// <summary>
        /// A linked object's own points, else the point nearest to the object or position.
        /// </summary>
        private PathPoint[] EndPoints(object end)
        {
            var point = end as PathPoint;
            if (point != null)
            {
                return new[] { point };
            }
            var go = end as GameObject;
            if (go != null)
            {
                var announced = GetAnnouncedPoints(go);
                if (announced.Length > 0)
                {
                    return announced;
                }
                end = go.transform.position;
            }
            if (!(end is Vector3) || Points.Length == 0)
            {
                return new PathPoint[0];
            }
            var position = (Vector3)end;
            return new[] { Points.OrderBy(x => (x.transform.position - position).sqrMagnitude).First() };
        }

        /// <summary>
        /// Breadth-first over unlinked points; the start and target points may be linked.
        /// </summary>
        private GartaLin.Classes.Path.Path Search(PathPoint[] starts, PathPoint[] targets)
        {
            var previous = new Dictionary<PathPoint, PathPoint>();
            var queue = new Queue<PathPoint>();
            foreach (var start in starts)
            {
                previous[start] = null;
                queue.Enqueue(start);
            }
            while (queue.Count > 0)
            {
                var point = queue.Dequeue();
                if (targets.Contains(point))
                {
                    var path = new GartaLin.Classes.Path.Path();
                    for (var p = point; p != null; p = previous[p])
                    {
                        path.points.Insert(0, p);
                    }
                    return path;
                }
                if (point.linkedObject != null && !starts.Contains(point))
                {
                    continue;
                }
                foreach (var next in point.neighbours)
                {
                    if (!previous.ContainsKey(next) && next.gameObject.activeInHierarchy)
                    {
                        previous[next] = point;
                        queue.Enqueue(next);
                    }
                }
            }
            return null;
        }
    }
}
