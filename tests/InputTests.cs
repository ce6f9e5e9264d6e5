/*
 * Checks how InputService turns touches into game events: taps on map objects raise
 * InputHitObjectEvent and start a task, long presses show and hide hints, and taps pass a filter,
 * a near-miss radius and proxy colliders. Named input frames on a stack block world taps and
 * answer queries only for the top frame. Each test loads level1 and reads results from captured
 * event lists.
 */
using System.Linq;
using GartaLin.Classes;
using GartaLin.Components;
using GartaLin.Example;
using GartaLin.Services;
using UnityEngine;
using Xunit;

namespace GartaLin.Tests
{
    public class InputTests
    {
        [Fact]
        public void Tap_on_the_rocks_reaches_them_through_InputService()
        {
            Game.Load("level1");
            var hits = Game.Capture<InputHitObjectEvent>();
            Game.Tap("rock");
            var rock = Game.Get<ResourceMapEntity>("rock");
            // The single captured hit must carry the rock's own GameObject, and the same tap must
            // already have given the rock a task.
            Assert.Same(rock.gameObject, Assert.Single(hits).gameObject);
            Assert.NotNull(Game.Service<TaskService>().GetTaskForTarget(rock));
        }

        [Fact]
        public void Long_press_enters_the_object_once_and_a_long_press_elsewhere_exits_it()
        {
            Game.Load("level1");
            var shows = Game.Capture<ShowHintCmd>();
            var hides = Game.Capture<HideHintCmd>();
            Game.Hold("rock");
            // Holding a full second still yields one ShowHintCmd, so the object is entered once,
            // not once per frame.
            Host.Wait(1);
            Assert.Single(shows);
            Assert.Empty(hides);
            Host.Hold(100, 100);
            Assert.Single(hides);
        }

        [Fact]
        public void Taps_go_through_the_filter_the_near_miss_circle_and_proxies_or_hit_empty_space()
        {
            Game.Load("level1");
            var rock = GameObject.Find("rock");
            var proxy = new GameObject("proxy");
            proxy.transform.position = new Vector3(3, 3, 0);
            proxy.AddComponent<BoxCollider2D>();
            proxy.AddComponent<ProxyCollider>().parent = rock;
            var hits = Game.Capture<InputHitObjectEvent>();
            var empty = Game.Capture<InputHitEmptyEvent>();
            var input = Game.Service<InputService>();
            // With the filter set to the bush, a tap on the rock must not reach it, so no task is
            // created.
            input.filter = GameObject.Find("bush");
            Game.Tap("rock");
            Assert.Null(Game.Service<TaskService>().GetTaskForTarget(rock.GetComponent<ResourceMapEntity>()));
            input.filter = null;
            // These taps lie 0.8, 3 and 1.2 times 108 from the same point, and the proxy stands at
            // (3, 3); across all four taps the asserts need exactly two rock hits and two empty
            // taps.
            Host.Tap(960 + 0.8f * 108, 540);
            Host.Tap(960 + 3 * 108, 540 + 3 * 108);
            Host.Tap(960 + 1.2f * 108, 540);
            Assert.Equal(new[] { rock, rock }, hits.Select(x => x.gameObject));
            Assert.Equal(2, empty.Count);
        }

        [Fact]
        public void Frames_pause_block_world_taps_and_answer_only_the_top_frame()
        {
            Game.Load("level1");
            var input = Game.Service<InputService>();
            var pauses = Game.Capture<PauseEvent>();
            var hits = Game.Capture<InputHitObjectEvent>();
            input.Push("ui-win");
            input.Push("pause");
            input.Push("ui-win-panel");
            // Pop by name removes "pause" from the middle of the stack, which raises the false
            // PauseEvent and leaves "ui-win-panel" on top.
            input.Pop("pause");
            Game.Tap("rock");
            Assert.Empty(hits);
            Engine.SetTouch(TouchPhase.Began, Vector2.zero);
            Assert.True(input.GetInputDown("ui-win-panel"));
            Assert.False(input.GetInputDown("pause"));
            Assert.False(input.GetInputDown());
            input.Pop();
            input.Pop();
            // Only two frames were left, so the third Pop runs on an empty stack and must raise no
            // further PauseEvent.
            input.Pop();
            Assert.Equal(new[] { true, false }, pauses.Select(x => x.flag));
        }
    }
}
