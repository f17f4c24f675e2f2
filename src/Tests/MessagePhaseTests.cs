/*
 * NUnit checks that message panels appear at the start of levels and at the end of a demo run, and
 * that Select closes or brings them up. TestStartMessage loads a level with skipMessage set to
 * false. It then waits ten frames, checks that the panel is visible with the expected text, and
 * closes it with one Select.
 */
using NUnit.Framework;

namespace GameCore.Tests
{
	[TestFixture]
	public class MessagePhaseTests : Misc.NNTest
	{
		void TestStartMessage(int levelIndex, string text)
		{
			DemoOrFullLevel(levelIndex, demo: false, "", skipMessage: false);
			fn.WaitNFrames(10);
			AssertMessageVisible(true);
			AssertMessageContains(text);
			fn.Select();
			AssertMessageVisible(false);
		}

		[Test]
		public void TestStartMessageShownLevel08()
		{
			TestStartMessage(8, "share programs between robots");
		}

		[Test]
		public void TestStartMessageShownLevel09()
		{
			TestStartMessage(9, "After the first loop");
		}

		[Test]
		[Ignore("Fails because last level not finishable")]
		public void TestEndMessageShownAtEndOfFull()
		{
			TestWithSaveFull(28);
			fn.WaitTime(2000);
			AssertMessageVisible(false);
			fn.Select();
			AssertMessageVisible(true);
			AssertMessageContains("the end of the Early Access");
			fn.Select();
		}

		[Test]
		public void TestEndMessageShownAtEndOfDemo()
		{
			// Level 9 is loaded in demo mode from a saved layout. Two seconds later no message is
			// expected, and the end-of-demo text must appear only after the first Select.
			TestWithSave(9, true, "Producer,-4,-1,Chicken\r\nStationCut,-3,-1,Up,\r\nStationBowl,-2,-1,Up,\r\nStationJuice,-1,-1,Up,\r\nProducer,0,-1,Lemon\r\nProducer,1,-1,Oil\r\nProducer,2,-1,Paprika_periperi\r\nStationGrill,-1,-3,Up,\r\nConsumer,0,-3,PeriPeriChicken\r\nBotRegular,-4,-2,Up,a89a3398-62e8-41b3-8e7f-dbf293b9ba7c,NotLinked,0, G R M L G G R M L G R M M L G L M R G G G L M R G R M M M M L G L M M M M R G R M M M L G L M M M R G W W G R M R G G L M R GgRgMgMgMgMgR,\r\n");
			fn.WaitTime(2000);
			AssertMessageVisible(false);
			fn.Select();
			AssertMessageVisible(true);
			AssertMessageContains("the end of this demo");
			fn.Select();
		}

	}
}
