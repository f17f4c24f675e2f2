/*
 * Types key sequences into the program of the drone picked by BotAt(-1, -1, 2) on level 27 and
 * compares the stored program string; each test ends with Cancel.
 */
using NUnit.Framework;
using GameCore.Tests.Misc;
using UnityEngine;

namespace GameCore.Tests
{
	[TestFixture]
	public class DroneProgrammingTests : NNTest
	{
		[Test]
		public void TestProgrammingDroneLiftOffLand()
		{
			LoadFor(27, false, "");

			fn.BotAt(-1, -1, 2).ResetMenuRemember().ProgramBot("UUW");
			AssertProgramCommands(" F 4 F");

			fn.Cancel();
		}

		[Test]
		public void TestProgrammingDroneMove()
		{
			LoadFor(27, false, "");

			fn.BotAt(-1, -1, 2).ResetMenuRemember().ProgramBot("UURDL");
			AssertProgramCommands(" F 4 5 6 7");

			fn.Cancel();
		}

		[Test]
		public void TestProgrammingDroneWaitForCommand()
		{
			LoadFor(27, false, "");

			fn.BotAt(-1, -1, 2).ResetMenuRemember().ProgramBot("UUWWW");
			AssertProgramCommands(" F 4 F D D");

			fn.Cancel();
		}

		[Test]
		public void TestProgrammingDroneReturnToStart()
		{
			LoadFor(27, false, "");

			fn.BotAt(-1, -1, 2).ResetMenuRemember().ProgramBot("UURRWWWE");
			// The entries after E are separated by g instead of by a space, unlike the entries
			// typed before it.
			AssertProgramCommands(" F 4 5 5 F D DgFg6g7g7gF");

			fn.Cancel();
		}
	}
}
