/*
 * Programs the railbot picked by BotAt(-1, -1, 1) on level 27 with key sequences and compares the
 * stored program string; each test ends with Cancel.
 */
using NUnit.Framework;
using GameCore.Tests.Misc;
using UnityEngine;

namespace GameCore.Tests
{
	[TestFixture]
	public class RailBotProgrammingTests : NNTest
	{
		[Test]
		public void TestProgrammingRailbotMoveHorizontally()
		{
			LoadFor(27, false, "");

			fn.BotAt(-1, -1, 1).ResetMenuRemember().ProgramBot("UURRDDLL");
			// Eight key presses give only four entries, so half the presses add nothing here.
			AssertProgramCommands(" 1 1 3 3");

			fn.Cancel();
		}

		[Test]
		public void TestProgrammingRailbotMoveVertically()
		{
			LoadFor(27, false, "");

			fn.BotAt(-1, -1, 1).ResetMenuRemember();
			fn.DefineMenuRow("").DefineMenuRow("rotate_left", "rotate_up", "rotate_right", "rotate_down");
			// After rotate_left the same eight keys give 0 0 2 2 instead of 1 1 3 3, so the
			// rotation changes which digits the keys produce.
			fn.SelectMenuItem("rotate_left");
			fn.ProgramBot("UURRDDLL");
			AssertProgramCommands(" 0 0 2 2");
			fn.Cancel();
		}

		[Category("OldRailbot")]
		public void TestProgrammingRailbotRotateOnEdges()
		{
			LoadFor(27, false, "");

			fn.BotAt(-1, -1, 1).ResetMenuRemember().ProgramBot("DDD");
			AssertProgramCommands(" 2 2 2");

			fn.ProgramBot("D");
			AssertProgramCommands(" 2 2 2 R");

			fn.ProgramBot("D");
			AssertProgramCommands(" 2 2 2 R R");

			fn.Cancel();
		}

		[Category("OldRailbot")]
		public void TestProgrammingRailbotRotateOnObstacle()
		{
			LoadFor(27, false, "");

			fn
				.BotAt(-1, -1, 1)
				.DefineMenuRow("")
				.DefineMenuRow("obstacle")
				.PlaceAt("obstacle", -3, -1)
				.ResetMenuRemember()
				.ProgramBot("LLL");
			AssertProgramCommands(" 3 L G");

			fn.Cancel();
		}

		[Test]
		public void TestProgrammingRailbotReturnToStart()
		{
			LoadFor(27, false, "");

			fn.BotAt(-1, -1, 1).ResetMenuRemember().ProgramBot("RRLLLLE");
			// E appends a g-separated tail, here two 1 entries after the six typed moves.
			AssertProgramCommands(" 1 1 3 3 3 3g1g1");

			fn.Cancel();
		}

		[Test]
		public void TestProgrammingRailbotWait()
		{
			LoadFor(27, false, "");

			fn.BotAt(-1, -1, 1).ResetMenuRemember().ProgramBot("WRR");
			// W is recorded as its own entry ahead of the moves.
			AssertProgramCommands(" W 1 1");

			fn.Cancel();
		}
	}
}
