/*
 * Exercises path finding over PathPoint graphs: PathService in level1 before and after the rocks
 * are cleared, and PathData searches on a small hand-built graph where points linked to an object
 * block passage except at the ends, and a target's announced points choose the goal. Names turns a
 * path into its comma-joined point names, or null when no path was found.
 */
using System.Linq;
using UnityEngine;
using uFrame.Kernel;
using GartaLin.Classes.Path;
using GartaLin.Example;
using Xunit;

namespace GartaLin.Tests
{
    public class PathTests
    {
        private static string Names(Path path)
        {
            return path == null ? null : string.Join(",", path.points.Select(x => x.name));
        }

        // a-b-c in a row, d off a; "target" stands on c and d.
        private static PathData Graph(out PathPoint[] p, out GameObject target)
        {
            Game.Reset();
            var data = new GameObject("path").AddComponent<PathData>();
            p = new PathPoint[4];
            for (int i = 0; i < 4; i++)
            {
                var go = new GameObject(((char)('a' + i)).ToString());
                go.transform.SetParent(data.transform);
                // This puts a at (0,0), b at (1,0), c at (2,0) and d at (0,1).
                go.transform.position = new Vector3(i < 3 ? i : 0, i < 3 ? 0 : 1, 0);
                p[i] = go.AddComponent<PathPoint>();
            }
            foreach (var pair in new[] { new[] { 0, 1 }, new[] { 1, 2 }, new[] { 0, 3 } })
            {
                p[pair[0]].neighbours.Add(p[pair[1]]);
                // Each edge is added to both points, so every link can be walked either way.
                p[pair[1]].neighbours.Add(p[pair[0]]);
            }
            target = new GameObject("target");
            p[2].linkedObject = target;
            p[3].linkedObject = target;
            return data;
        }

        [Fact]
        public void PathService_reaches_the_sawmill_once_the_rocks_task_finishes()
        {
            Game.Load("level1");
            var changed = Game.Capture<EventPathChanged>();
            var paths = Game.Service<PathService>();
            var house = GameObject.Find("house");
            var sawmill = GameObject.Find("sawmill");
            var request = new PathRequestValidAndUnblocked { from = house, to = sawmill, result = true };
            uFrameKernel.Instance.Publish(request);
            // The rocks still block the route, so the request preset to true is answered false.
            Assert.False(request.result);
            Game.Tap("rock");
            // 3.5 seconds lets the rock task finish and unblock the route, which must announce
            // exactly one path change.
            Host.Wait(3.5f);
            Assert.Single(changed);
            Assert.True(paths.PathIsValidAndUnblocked(house, sawmill));
            Assert.Equal("p0,p1,p2,p3,p4", Names(paths.PathRequest(house, sawmill)));
        }

        [Fact]
        public void A_link_removal_with_no_PathData_still_announces_the_change()
        {
            Game.Reset();
            var kernel = new GameObject("kernel");
            // The object is inactive while PathService is added, so the service is already listed
            // when the kernel starts on SetActive(true).
            kernel.SetActive(false);
            kernel.AddComponent<uFrameKernel>().systemServices.Add(new PathService());
            kernel.SetActive(true);
            Host.Step(2);
            var changed = Game.Capture<EventPathChanged>();
            uFrameKernel.Instance.Publish(new PathRemoveObjectLinkCmd { target = kernel });
            Assert.Single(changed);
        }

        [Fact]
        public void A_linked_point_blocks_passage_unless_it_is_the_start_or_target()
        {
            PathPoint[] p;
            GameObject target;
            var data = Graph(out p, out target);
            var rock = new GameObject("rock");
            p[1].linkedObject = rock;
            // b carries the rock and blocks a to c; a search starting from the rock begins at b,
            // and one from near a toward the rock ends at b.
            Assert.Null(data.SearchPath(p[0], p[2]));
            Assert.Equal("b,c", Names(data.SearchPath(rock, p[2])));
            Assert.Equal("a,b", Names(data.SearchPath(new Vector3(-0.2f, 0.1f, 0), rock)));
            data.RemoveObjectLink(rock);
            // With the link removed, b is open again and d reaches c through a and b.
            Assert.Equal("d,a,b,c", Names(data.SearchPath(p[3], p[2])));
        }

        [Fact]
        public void SearchPathAdvanced_goes_to_the_announced_point_of_the_slot()
        {
            PathPoint[] p;
            GameObject target;
            var data = Graph(out p, out target);
            var home = new GameObject("home");
            p[1].linkedObject = home;
            Assert.Equal(new[] { p[2], p[3] }, data.GetAnnouncedPoints(target));
            Assert.Equal("b,c", Names(data.SearchPathAdvanced(home, target, 0)));
            // Slot 0 leads to c and slot 3 to d, while the plain game object search takes c.
            Assert.Equal("b,a,d", Names(data.SearchPathAdvanced(home, target, 3)));
            Assert.Equal("b,c", Names(data.SearchPathGameObject(home, target)));
            var free = new GameObject("free");
            free.transform.position = new Vector3(0.1f, 0.9f, 0);
            // free is announced on no point; at (0.1, 0.9) it lies closest to d, where the path
            // ends.
            Assert.Equal("b,a,d", Names(data.SearchPathAdvanced(home, free, 1)));
        }
    }
}
