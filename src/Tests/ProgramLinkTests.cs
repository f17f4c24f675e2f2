/*
 * Places two or three bots of one kind under a beef item on level 18, programs the first one,
 * links the others to it and checks how menu actions change the linked copies. A linked program
 * stores each command with a g before it, where an own program uses a space. Unlink turns the
 * current linked copy back into an own program and keeps any flips or rotations. Index 0 is the
 * bot that receives ProgramBot's keys.
 */
using NUnit.Framework;
using GameCore.Tests.Misc;
using UnityEngine;

namespace GameCore.Tests
{
	[TestFixture]
	public class ProgramLinkTests : NNTest
	{
		[Test]
		public void TestProgramLinkRegularBot()
		{
			LoadFor(18, false, "");

			fn
				.DefineMenuRow("bot")
				.DefineMenuRow("beef")
				.PlaceGrid(-3, -1, 1, "beef", "bot", "bot")
				.ClearMenuDefinition()
				.DefineMenuRow("", "", "", "link")
				.ResetMenuRemember();

			// Neither bot has a program before any keys are typed.
			AssertProgramCommands("", 0, 1);

			fn.ProgramBot("ULLRRWE");

			AssertProgramCommands(" G L M R R WgMgL", 0);
			// Before linking, the second bot already holds as many g-prefixed W entries as the
			// first bot has commands, eight here.
			AssertProgramCommands("gWgWgWgWgWgWgWgW", 1);

			// The link target is picked by moving the cursor Up from the second bot at (-3,-3).
			fn.CursorAt(-3, -3).SelectMenuItem("link").Up().Select();
			AssertProgramCommands("gGgLgMgRgRgWgMgL", 1);

			fn.ResetMenuRemember().ClearMenuDefinition().DefineMenuRow("flip_left_right", "unlink");

			fn.CursorAt(-3, -3).SelectMenuItem("flip_left_right");
			// flip_left_right swaps every L and R in the linked copy; G, M and W are unchanged.
			AssertProgramCommands("gGgRgMgLgLgWgMgR", 1);

			fn.SelectMenuItem("unlink");
			AssertProgramCommands(" G R M L L W M R", 1);
		}

		[Test]
		public void TestProgramLinkChainFollowsRelink()
		{
			LoadFor(18, false, "");

			fn
				.DefineMenuRow("bot")
				.DefineMenuRow("beef")
				.PlaceGrid(-3, -1, 1, "beef", "bot", "bot", "bot")
				.ClearMenuDefinition()
				.DefineMenuRow("", "", "", "link")
				.ResetMenuRemember();

			fn.ProgramBot("ULLRRWE");
			// The third bot follows the second, which follows the first.
			fn.CursorAt(-3, -3).SelectMenuItem("link").Up().Select();
			fn.CursorAt(-3, -4).SelectMenuItem("link").Up().Select();
			// The directly linked bot and the bot linked through it both show the same copy.
			AssertProgramCommands("gGgLgMgRgRgWgMgL", 1, 2);

			// Flipping the middle link relinks it; the bot linked to it must hold the flipped
			// program alone, not the old one with the new one after it.
			fn.ResetMenuRemember().ClearMenuDefinition().DefineMenuRow("flip_left_right");
			fn.CursorAt(-3, -3).SelectMenuItem("flip_left_right");
			AssertProgramCommands("gGgRgMgLgLgWgMgR", 1, 2);
		}

		[Test]
		public void TestProgramLinkRailbot()
		{
			LoadFor(18, false, "");

			fn
				.DefineMenuRow("", "railbot")
				.DefineMenuRow("beef")
				.PlaceGrid(-1, -1, 1, "beef", "railbot", "railbot")
				.ClearMenuDefinition()
				.DefineMenuRow("", "", "", "link")
				.ResetMenuRemember();

			AssertProgramCommands("", 0, 1);

			fn.ProgramBot("ULLLDDRRUUWE");

			AssertProgramCommands(" G 3 3 3 1 1 Wg1", 0);
			AssertProgramCommands("gWgWgWgWgWgWgWgW", 1);

			fn.CursorAt(-1, -3).SelectMenuItem("link").Up().Select();
			AssertProgramCommands("gGg3g3g3g1g1gWg1", 1);

			fn.ResetMenuRemember().ClearMenuDefinition().DefineMenuRow("flip_left_right", "flip_up_down", "link_rotate_right", "link_rotate_left", "unlink");

			fn.CursorAt(-1, -3);
			fn.SelectMenuItem("flip_left_right");
			// For the railbot, flip_left_right swaps the digits 1 and 3, and flip_up_down leaves
			// this program unchanged because it holds no 0 or 2.
			AssertProgramCommands("gGg1g1g1g3g3gWg3", 1);

			fn.SelectMenuItem("flip_up_down");
			AssertProgramCommands("gGg1g1g1g3g3gWg3", 1);

			fn.SelectMenuItem("link_rotate_right");
			// Each rotation shifts every digit by one modulo 4, with right adding and left
			// subtracting: 1 becomes 2 and 3 becomes 0, and two left turns then map 2 to 0 and 0
			// to 2.
			AssertProgramCommands("gGg2g2g2g0g0gWg0", 1);

			fn.SelectMenuItem("link_rotate_left").WaitTime(100).SelectMenuItem("link_rotate_left");
			AssertProgramCommands("gGg0g0g0g2g2gWg2", 1);

			fn.SelectMenuItem("unlink");
			AssertProgramCommands(" G 0 0 0 2 2 W 2", 1);
		}

		[Test]
		public void TestProgramLinkDrone()
		{
			LoadFor(18, false, "");

			fn
				.DefineMenuRow("bot", "railbot", "drone")
				.DefineMenuRow("beef")
				.PlaceGrid(1, -1, 1, "beef", "drone", "drone")
				.ClearMenuDefinition()
				.DefineMenuRow("", "", "", "link")
				.ResetMenuRemember();

			AssertProgramCommands("", 0, 1);
			fn.ProgramBot("ULLLDDRRUUWE");
			AssertProgramCommands(" F 7 7 7 6 6 5 5 4 4 FgFg5gF", 0);
			AssertProgramCommands("gWgWgWgWgWgWgWgWgWgWgWgWgWgW", 1);

			fn.CursorAt(1, -3).SelectMenuItem("link").Up().Select();

			AssertProgramCommands("gFg7g7g7g6g6g5g5g4g4gFgFg5gF", 1);

			fn.ShowMenu().HideMenu().ResetMenuRemember();
			fn.ResetMenuRemember().ClearMenuDefinition().DefineMenuRow("flip_left_right", "flip_up_down", "link_rotate_right", "link_rotate_left", "unlink");

			fn.CursorAt(1, -3);
			fn.SelectMenuItem("flip_left_right");

			// Drone digits run from 4 to 7: flip_left_right swaps 5 and 7, flip_up_down swaps 4
			// and 6, and F is left unchanged.
			AssertProgramCommands("gFg5g5g5g6g6g7g7g4g4gFgFg7gF", 1);
			fn.ResetMenuRemember().SelectMenuItem("flip_up_down");

			AssertProgramCommands("gFg5g5g5g4g4g7g7g6g6gFgFg7gF", 1);
			fn.ResetMenuRemember().SelectMenuItem("link_rotate_right");

			// rotate_right moves each digit one step around 4, 5, 6, 7, with 7 wrapping to 4; two
			// left turns move it two steps back, so 6 becomes 4.
			AssertProgramCommands("gFg6g6g6g5g5g4g4g7g7gFgFg4gF", 1);
			fn.ResetMenuRemember().SelectMenuItem("link_rotate_left").ResetMenuRemember().SelectMenuItem("link_rotate_left");

			AssertProgramCommands("gFg4g4g4g7g7g6g6g5g5gFgFg6gF", 1);
			fn.ResetMenuRemember().SelectMenuItem("unlink");

			AssertProgramCommands(" F 4 4 4 7 7 6 6 5 5 F F 6 F", 1);
		}
	}
}
