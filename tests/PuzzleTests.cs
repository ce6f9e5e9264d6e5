/*
 * Checks puzzle pieces: tapping one raises PUZZLE_FOUND, disables its collider, fades it out and
 * saves its id in the profile; part ids come from the level number; a saved piece is left out when
 * its level loads again.
 */
using System.Linq;
using UnityEngine;
using GartaLin.Classes;
using GartaLin.Example;
using GartaLin.Services;
using Xunit;

namespace GartaLin.Tests
{
    public class PuzzleTests
    {
        [Fact]
        public void Tapping_the_piece_collects_it_into_the_saved_profile_and_fades_it_out()
        {
            Game.Load("level1");
            var events = Game.Capture<AchievementCounterEvent>();
            var piece = GameObject.Find("puzzle");

            Game.Tap("puzzle");
            Host.Wait(1.1f);

            Assert.Equal(new[] { "PUZZLE_FOUND" }, events.Select(x => x.ev));
            Assert.False(piece.GetComponent<Collider2D>().enabled);
            Assert.True(piece.GetComponent<SpriteRenderer>().color.a <= 0);
            Game.ForgetProfile();
            // Level 1 stores its piece under id 0_1.
            Assert.True(UserProfileManager.GetInstance().GetCurrentProfile().IsPuzzleCollected("0_1"));
        }

        [Fact]
        public void Part_ids_are_tens_and_units_with_four_taken_off_from_level_44()
        {
            // 43 gives 4_3, while from 44 four is taken off first: 44 becomes 40 and 4_0, 57
            // becomes 53 and 5_3.
            Assert.Equal("4_3", PuzzlePartEntity.GetPartId(43));
            Assert.Equal("4_0", PuzzlePartEntity.GetPartId(44));
            Assert.Equal("5_3", PuzzlePartEntity.GetPartId(57));
        }

        [Fact]
        public void A_piece_saved_before_a_restart_is_hidden_when_its_level_loads_again()
        {
            Game.Reset();
            UserProfileManager.GetInstance().GetCurrentProfile().SetPuzzleCollected("0_1");
            UserProfileManager.GetInstance().Save();
            Game.ForgetProfile();

            Game.Load("level1", false);

            Assert.Null(GameObject.Find("puzzle"));
        }
    }
}
