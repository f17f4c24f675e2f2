/*
 * Reproduces two playback bugs on level layouts given as text, one object per line with a type,
 * grid coordinates and a parameter. Each test pauses at a chosen instruction, steps forward and
 * back, and counts the cooking objects at each stop. The counts are read only after a wait that
 * follows each playback step.
 */
using NUnit.Framework;
using GameCore.Tests.Misc;
using UnityEngine;
using System;
using UnityEngine.UI;

namespace GameCore.Tests
{
	[TestFixture]
	public class BugTests : NNTest
	{
		[Test]
		public void TestBugMelnovelQuiche()
		{
			// Level 8 layout with five producers, three regular bots, cut, roll and two bake
			// stations, and a Quiche consumer at (2,-2).
			LoadFor(
			8, false,
				"Producer,0,0,Mushroom\r\n" +
				"StationCut,0,-1,Up,\r\n"+
				"Producer,0,-4,Egg\r\n" +
				"Producer,1,-4,Milk\r\n" +
				"Producer,-2,0,Flour\r\n" +
				"Producer,-2,-1,Water\r\n" +
				"StationRoll,-2,-2,Up,\r\n" +
				"BotRegular,-1,0,Left,f3420b98-3e77-4baf-9f1a-c0185653da54,NotLinked,0, G L M M R G R M L G L M R G G G G R R GgLgMgMgL W W,\r\n" +
				"StationBake,2,0,Up,\r\n" +
				"StationBake,0,-2,Up,\r\n" +
				"BotRegular,1,0,Up,82878591-ea47-4bb3-8bd5-01389a9de47b,NotLinked,0, L G L M R G G L M R W W W G W W W W W G R R GgLgMgM,\r\n" +
				"BotRegular,0,-3,Down,28291fe7-3bd7-4b3e-a98c-af9bc8459255,NotLinked,0, G R R G R M R G R M R G W W W W W W W WgRgR W W W W,\r\n" +
				"Consumer,2,-2,Quiche");

			fn.PlaybackFasterAndPauseAtInstruction(19);

			// Just before the step under test, one each of Dough, Milk and Egg exists and there is
			// no Quiche yet.
			AssertErrorMessageVisible(false);
			AssertCookObjectCountWithoutExtra(0, "Quiche");
			AssertCookObjectCountWithoutExtra(1, "Dough");
			AssertCookObjectCountWithoutExtra(1, "Milk");
			AssertCookObjectCountWithoutExtra(1, "Egg");

			fn.PlaybackForward(1);
			fn.WaitTime(500);

			// One step later the three inputs are gone and a single Quiche exists, while the
			// Double use message is shown.
			AssertErrorMessageContains("Double use");
			AssertCookObjectCountWithoutExtra(1, "Quiche");
			AssertCookObjectCountWithoutExtra(0, "Dough");
			AssertCookObjectCountWithoutExtra(0, "Milk");
			AssertCookObjectCountWithoutExtra(0, "Egg");
			// Stepping back one instruction must restore the three inputs and remove the Quiche,
			// so the combining step is fully undone.
			fn.PlaybackBackward(1);
			fn.WaitTime(500);
			AssertCookObjectCountWithoutExtra(0, "Quiche");
			AssertCookObjectCountWithoutExtra(1, "Dough");
			AssertCookObjectCountWithoutExtra(1, "Milk");
			AssertCookObjectCountWithoutExtra(1, "Egg");
		}

		[Test]
		[Ignore("Doesn't work on TeamCity because of -batchmode")]
		public void TestBugDemakeRewind()
		{
			LoadFor(
				8, false,
				"Producer,-4,1,Dough\r\n" +
				"StationDemake,-5,0,Up,\r\n" +
				"BotRegular,-4,0,Up,6089d4bf-96b2-4a62-97bd-393a45a8805a,NotLinked,0, G L G G G G L W W W,\r\n");

			fn.PlaybackAndPauseAtInstruction(10, 0);

			// A null name counts every object: the per-name counts here add up to 1+1+1+1+1 = 5,
			// with Water and Flour present next to one Dough.
			AssertCookObjectCountIncludingExtra(5, null);
			AssertCookObjectCountIncludingExtra(1, "BotRegular");
			AssertCookObjectCountIncludingExtra(1, "Dough");
			AssertCookObjectCountIncludingExtra(1, "StationDemake");
			AssertCookObjectCountIncludingExtra(1, "Water");
			AssertCookObjectCountIncludingExtra(1, "Flour");

			fn.PlaybackBackward(8);
			fn.WaitTime(2000);

			// Eight steps back, Water and Flour are gone and a second Dough is present, giving
			// 1+2+1 = 4.
			AssertCookObjectCountIncludingExtra(4, null);
			AssertCookObjectCountIncludingExtra(1, "BotRegular");
			AssertCookObjectCountIncludingExtra(2, "Dough");
			AssertCookObjectCountIncludingExtra(1, "StationDemake");
			AssertCookObjectCountIncludingExtra(0, "Water");
			AssertCookObjectCountIncludingExtra(0, "Flour");

			fn.PlaybackBackward(2);
			fn.WaitTime(2000);

			// Two more steps back, 3 objects remain, with one Dough.
			AssertCookObjectCountIncludingExtra(3, null);
			AssertCookObjectCountIncludingExtra(1, "BotRegular");
			AssertCookObjectCountIncludingExtra(1, "Dough");
			AssertCookObjectCountIncludingExtra(1, "StationDemake");
			AssertCookObjectCountIncludingExtra(0, "Water");
			AssertCookObjectCountIncludingExtra(0, "Flour");

			// Replaying all ten steps forward must return to exactly the counts seen at
			// instruction 10.
			fn.PlaybackForward(10);
			fn.WaitTime(2000);

			AssertCookObjectCountIncludingExtra(5, null);
			AssertCookObjectCountIncludingExtra(1, "BotRegular");
			AssertCookObjectCountIncludingExtra(1, "Dough");
			AssertCookObjectCountIncludingExtra(1, "StationDemake");
			AssertCookObjectCountIncludingExtra(1, "Water");
			AssertCookObjectCountIncludingExtra(1, "Flour");

			fn.WaitTime(2000);
		}
	}
}
