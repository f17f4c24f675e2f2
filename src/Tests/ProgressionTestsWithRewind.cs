/*
 * Plays each listed level, pauses about four fifths of the way to a given step count, rewinds by
 * that count, then lets the level run to the end at speed and waits for the histogram screen. The
 * Category attribute lets these long runs be selected or excluded as a group.
 */
using NUnit.Framework;
using GameCore.Tests.Misc;
using UnityEngine.SceneManagement;

namespace GameCore.Tests
{
	[TestFixture]
	[Category("ProgressionTestsWithRewind")]
	public class ProgressionTestsWithRewind : NNTest
	{
		private void TestBackwardForward(int levelIndex, int stopAtThenRewind)
		{
			// Every level test goes through this single-pass variant.
			TestBackwardForwardSingle(levelIndex, stopAtThenRewind);
		}

		private void TestBackwardForwardSingle(int levelIndex, int stopAtThenRewind)
		{
			// The multiplication comes first, so integer division truncates only once: for level
			// 10, 247 * 4 / 5 = 988 / 5 = 197.
			TestPlaybackPauseForwardBackward(levelIndex, stopAtThenRewind * 4 / 5);
			// The rewind uses the full step count, not the shorter pause point, so level 10 goes
			// back 247 steps after pausing near 197.
			fn.WaitTime(1000)
					.PlaybackBackward(stopAtThenRewind)
					.WaitTime(1000)
					.Playback()
					.Faster(6);
			// Select is issued once the histogram screen appears, which ends the run.
			fn.WaitForHistogramScreen().Select();
		}

		private void TestBackwardForwardDouble(int levelIndex, int stopAtThenRewind)
		{
			TestPlaybackPauseForwardBackward(levelIndex, stopAtThenRewind * 4 / 5);
			fn.WaitTime(1000)
					.PlaybackBackward(stopAtThenRewind)
					.WaitTime(1000);
			TestPlaybackPauseForwardBackwardNoLoad(stopAtThenRewind * 4 / 5);
			fn.WaitTime(1000)
					.PlaybackBackward(stopAtThenRewind)
					.WaitTime(1000)
					.Playback()
					.Faster(6);
			fn.WaitForHistogramScreen().Select();
		}


		[Test]// level 10
		public void TestLevel10Rewind()
		{
			// Each test passes a level index and a step count specific to that level.
			TestBackwardForward(10, 247);
		}

		[Test]
		public void TestLevel11Rewind()
		{
			TestBackwardForward(11, 423);
		}

		[Test]
		public void TestLevel12Rewind()
		{
			TestBackwardForward(12, 283);
		}

		[Test] // level 13
		public void TestLevel13Rewind()
		{
			TestBackwardForward(13, 312);
		}

		[Test]
		public void TestLevel14Rewind()
		{
			TestBackwardForward(14, 440);
		}

		[Test]
		public void TestLevel15Rewind()
		{
			TestBackwardForward(15, 152);
		}

		[Test]
		public void TestLevel16Rewind()
		{
			TestBackwardForward(16, 116);
		}

		[Test]
		public void TestLevel17Rewind()
		{
			TestBackwardForward(17, 300);
		}

		[Test] // level 18
		[Ignore("Railbot changes")]
		public void TestLevel18Rewind()
		{
			TestBackwardForward(18, 198);
		}

		[Test]
		public void TestLevel19Rewind()
		{
			TestBackwardForward(19, 213);
		}

		[Test] // level 20
		public void TestLevel20Rewind()
		{
			TestBackwardForward(20, 240);
		}

		[Test]
		[Ignore("Railbot changes")]
		public void TestLevel21Rewind()
		{
			TestBackwardForward(21, 294);
		}

		[Test] // level 22
		[Ignore("Railbot changes")]
		public void TestLevel22Rewind()
		{
			TestBackwardForward(22, 272);
		}

		[Test]
		public void TestLevel23Rewind()
		{
			TestBackwardForward(23, 744);
		}

		[Test] // level 24
		[Ignore("Railbot changes")]
		public void TestLevel24Rewind()
		{
			TestBackwardForward(24, 226);
		}

		[Test]
		public void TestLevel25Rewind()
		{
			TestBackwardForward(25, 458);
		}

		[Test] // level 26
		[Ignore("Railbot changes")]
		public void TestLevel26Rewind()
		{
			TestBackwardForward(26, 476);
		}

		[Test]
		public void TestLevel27Rewind()
		{
			TestBackwardForward(27, 284);
		}

		[Test]
		[Ignore("Railbot changes")]
		public void TestLevel28Rewind()
		{
			TestBackwardForward(28, 387);
		}
	}
}
