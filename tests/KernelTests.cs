/*
 * Builds a bare kernel holding only PathService and checks that a path request published before
 * any PathData exists is answered false; the request starts as true so the overwrite is visible.
 */
using UnityEngine;
using uFrame.Kernel;
using Xunit;

namespace GartaLin.Tests
{
    public class KernelTests
    {
        [Fact]
        public void PathService_answers_false_before_a_PathData_is_found()
        {
            Game.Reset();
            var kernel = new GameObject("kernel").AddComponent<uFrameKernel>();
            kernel.systemServices.Add(new PathService());
            Engine.Step(0.05f);
            Assert.True(uFrameKernel.IsKernelLoaded);

            var request = new PathRequestValidAndUnblocked { from = new GameObject("a"), to = new GameObject("b"), result = true };
            kernel.Publish(request);

            Assert.False(request.result);
        }
    }
}
