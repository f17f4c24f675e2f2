/*
 * NUnit checks that undoing and redoing level-building steps still leaves levels 6 and 7 playable
 * to the histogram screen. Each test builds the same layout and program that ProgressionTests
 * uses. It then either undoes a number of steps and rebuilds everything, or undoes and redoes the
 * same number before playback. The Full variants pass 25 and 35, and the Partial ones pass 12 and
 * 17, roughly half of each.
 */
using NUnit.Framework;

namespace GameCore.Tests
{
	[TestFixture]
	public class UndoRedoTests : Misc.NNTest
	{
		/// <summary>
		/// Calls fn.Undo count times in a row; a count of 0 does nothing.
		/// </summary>
		void UndoWithWait(int count)
		{
			for (int a = 0; a < count; a++)
				fn.Undo();
		}

		void RedoWithWait(int count)
		{
			for (int a = 0; a < count; a++)
				fn.Redo();
		}

		[Test]
		public void TestLevel06MapleBeansWithUndo()
		{
			DemoOrFullLevel(6, demo: false, null, skipMessage: true);
			fn.RemoveAllObjects();
			fn
			.CursorAt(-5, -3).SelectMenuItem(0, 1)
			.CursorAt(-4, -2).SelectMenuItem(0, 2)
			.CursorAt(-3, -3).SelectMenuItem(1, 1)
			.CursorAt(-4, -4).SelectMenuItem(0, 3)
			.CursorAt(-4, -3).SelectMenuItem(0, 0)
			.ProgramBot("LLUURRUUWWWUDDDE", 0)
			;
			// After 25 undos the identical build is repeated and played. The test passes only if
			// that rebuild still completes the level.
			UndoWithWait(25);
			fn
			.CursorAt(-5, -3).SelectMenuItem(0, 1)
			.CursorAt(-4, -2).SelectMenuItem(0, 2)
			.CursorAt(-3, -3).SelectMenuItem(1, 1)
			.CursorAt(-4, -4).SelectMenuItem(0, 3)
			.CursorAt(-4, -3).SelectMenuItem(0, 0)
			.ProgramBot("LLUURRUUWWWUDDDE", 0)
			.Playback().Faster(3).WaitForHistogramScreen()
			;
		}

		[Test]
		public void TestLevel06MapleBeansWithUndoRedoFull()
		{
			TestLevel06MapleBeansWithUndoRedo(25);
		}

		[Test]
		public void TestLevel06MapleBeansWithUndoRedoPartial()
		{
			TestLevel06MapleBeansWithUndoRedo(12);
		}

		void TestLevel06MapleBeansWithUndoRedo(int count)
		{
			DemoOrFullLevel(6, demo: false, null, skipMessage: true);
			fn.RemoveAllObjects();
			fn
			.CursorAt(-5, -3).SelectMenuItem(0, 1)
			.CursorAt(-4, -2).SelectMenuItem(0, 2)
			.CursorAt(-3, -3).SelectMenuItem(1, 1)
			.CursorAt(-4, -4).SelectMenuItem(0, 3)
			.CursorAt(-4, -3).SelectMenuItem(0, 0)
			.ProgramBot("LLUURRUUWWWUDDDE", 0)
			;
			// Undo and redo use the same count, so history should return to the finished build.
			// The Partial count of 12 out of 25 turns back only part of the way.
			UndoWithWait(count);
			RedoWithWait(count);
			fn.Playback().Faster(3).WaitForHistogramScreen()
			;
		}

		[Test]
		public void TestLevel07NigiriWithUndo()
		{
			DemoOrFullLevel(7, demo: false, null, skipMessage: true);
			fn.RemoveAllObjects()
				.DefineMenuRow("bot")
				.DefineMenuRow("fish", "rice")
				.DefineMenuRow("roll", "cut", "boil")
				.DefineMenuRow("nigiri");
			fn
			.PlaceGrid(1, 1, 4, "", "fish", "rice", "", "cut", "bot", "", "boil", "", "nigiri", "roll")
			.ProgramBot("ULLLRRRDDUUURRWRDDDDLLDDE", 0)
			;
			// Unlike the level 6 test, the rebuild calls RemoveAllObjects and defines the menu
			// rows again before placing anything.
			UndoWithWait(35);
			fn.RemoveAllObjects()
				.DefineMenuRow("bot")
				.DefineMenuRow("fish", "rice")
				.DefineMenuRow("roll", "cut", "boil")
				.DefineMenuRow("nigiri");
			fn
			.PlaceGrid(1, 1, 4, "", "fish", "rice", "", "cut", "bot", "", "boil", "", "nigiri", "roll")
			.ProgramBot("ULLLRRRDDUUURRWRDDDDLLDDE", 0)
			.Playback().Faster(4).WaitForHistogramScreen()
			;
		}

		[Test]
		public void TestLevel07NigiriWithUndoRedoFull()
		{
			TestLevel07NigiriWithUndoRedo(35);
		}

		[Test]
		public void TestLevel07NigiriWithUndoRedoPartial()
		{
			TestLevel07NigiriWithUndoRedo(17);
		}

		void TestLevel07NigiriWithUndoRedo(int count)
		{
			DemoOrFullLevel(7, demo: false, null, skipMessage: true);
			fn.RemoveAllObjects()
				.DefineMenuRow("bot")
				.DefineMenuRow("fish", "rice")
				.DefineMenuRow("roll", "cut", "boil")
				.DefineMenuRow("nigiri");
			fn
			.PlaceGrid(1, 1, 4, "", "fish", "rice", "", "cut", "bot", "", "boil", "", "nigiri", "roll")
			.ProgramBot("ULLLRRRDDUUURRWRDDDDLLDDE", 0)
			;
			UndoWithWait(count);
			RedoWithWait(count);
			fn.Playback().Faster(4).WaitForHistogramScreen()
			;
		}
	}
}
