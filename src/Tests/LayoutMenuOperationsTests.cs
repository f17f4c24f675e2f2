/*
 * NUnit checks that layout menu commands change the level's cook objects and that Undo and Redo
 * restore each change. The commands covered are move, delete, delete all, station change, rotate,
 * placement limits and loop start. Tests replace the menu rows through fn's chained
 * ClearMenuDefinition and DefineMenuRow calls before picking items by name. They switch
 * definitions between steps, for example placing an egg station with one set of rows and deleting
 * it with another. Each UndoRedo test first runs its base test and then walks history back and
 * forward, so it relies on the base test's exact edits.
 */
using NUnit.Framework;
using System.Linq;

namespace GameCore.Tests
{
	[TestFixture]
	public class LayoutMenuOperationsTests : Misc.NNTest
	{
		/// <summary>
		/// Two rows: bot on its own, then egg and flour.
		/// </summary>
		void MenuDefEmpty()
		{
			fn.ClearMenuDefinition()
				.DefineMenuRow("bot")
				.DefineMenuRow("egg", "flour");
		}
		void MenuDefOverBot()
		{
			fn.ClearMenuDefinition()
				.DefineMenuRow("program", "link", "move", "delete", "delete_all");
		}
		void MenuDefOverStation()
		{
			fn.ClearMenuDefinition()
				.DefineMenuRow("move", "delete", "delete_all")
				.DefineMenuRow("egg", "flour");
		}

		[Test]
		public void TestLayoutMenuMoveBot()
		{
			LoadFor(8, usePreview: false, "");
			MenuDefOverBot();

			// A bot is placed at (-2, -1). Move is picked, the cursor goes to (-1, -2) and Select
			// confirms, so the single cook object ends up there.
			fn.BotAt(-2, -1, 0)
				.SelectMenuItem("move").CursorAt(-1, -2).Select()
				;

			AssertCookObjectsCount(1);
			AssertFirstCookObjectPosition(-1, -2);
		}

		[Test]
		public void TestLayoutMenuMoveBotUndoRedo()
		{
			// One Undo returns the bot to (-2, -1), so the whole move is a single history entry.
			TestLayoutMenuMoveBot();
			fn.Undo();
			AssertFirstCookObjectPosition(-2, -1);
			fn.Redo();
			AssertFirstCookObjectPosition(-1, -2);
		}

		static void AssertCookObjectsCount(int count)
		{
			Assert.AreEqual(count, AllCookObjects().Length);
		}

		static void AssertFirstCookObjectName(string name)
		{
			// The name is read inside the delegate given to FromMainThread. First throws if no
			// cook objects exist.
			Assert.AreEqual(name, Misc.NNAssert.FromMainThread(() => Core.CookObjects.All().First().ExtraCookDef.name));
		}

		[Test]
		public void TestLayoutMenuMoveStation()
		{
			LoadFor(8, usePreview: false, "");
			MenuDefOverStation();

			// SelectMenuItem(0, 1) picks column 0 of row 1 in the current definition, which here
			// is egg. This places the station that is then moved.
			fn.CursorAt(-2, -1).SelectMenuItem(0, 1)
				.SelectMenuItem("move").CursorAt(-3, 0).Select()
				;

			AssertCookObjectsCount(1);
			AssertFirstCookObjectPosition(-3, 0);
		}

		[Test]
		public void TestLayoutMenuMoveStationUndoRedo()
		{
			TestLayoutMenuMoveStation();
			fn.Undo();
			AssertFirstCookObjectPosition(-2, -1);
			fn.Redo();
			AssertFirstCookObjectPosition(-3, 0);
		}

		[Test]
		public void TestLayoutMenuDeleteBot()
		{
			LoadFor(8, usePreview: false, "");
			MenuDefOverBot();

			// Delete takes effect on selection, with no cursor confirmation.
			fn.BotAt(-2, -1, 0)
				.SelectMenuItem("delete");

			AssertCookObjectsCount(0);
		}

		[Test]
		public void TestLayoutMenuDeleteBotUndoRedo()
		{
			TestLayoutMenuDeleteBot();
			fn.Undo();
			AssertCookObjectsCount(1);
			fn.Redo();
			AssertCookObjectsCount(0);
		}

		[Test]
		public void TestLayoutMenuDeleteStation()
		{
			LoadFor(8, usePreview: false, "");

			fn.CursorAt(-2, -1);
			// The egg station is placed with the empty-cell rows. The definition is then swapped
			// so that delete can be found by name.
			MenuDefEmpty();
			fn.SelectMenuItem("egg");
			MenuDefOverStation();
			fn.SelectMenuItem("delete");

			AssertCookObjectsCount(0);
		}

		[Test]
		public void TestLayoutMenuDeleteStationUndoRedo()
		{
			TestLayoutMenuDeleteStation();
			fn.Undo();
			AssertCookObjectsCount(1);
			fn.Redo();
			AssertCookObjectsCount(0);
		}

		[Test]
		public void TestLayoutMenuDeleteAll()
		{
			LoadFor(8, usePreview: false, "");
			MenuDefEmpty();

			// An egg station plus a bot gives two objects, which the UndoRedo test expects after
			// one Undo.
			fn.CursorAt(-2, -1).SelectMenuItem("egg")
				.BotAt(-2, -2, 0);
			MenuDefOverBot();
			fn.SelectMenuItem("delete_all");

			AssertCookObjectsCount(0);
		}

		[Test]
		public void TestLayoutMenuDeleteAllUndoRedo()
		{
			TestLayoutMenuDeleteAll();
			// A single Undo restores both objects, so delete_all is recorded as one history entry.
			fn.Undo();
			AssertCookObjectsCount(2);
			fn.Redo();
			AssertCookObjectsCount(0);
		}

		[Test]
		public void TestLayoutMenuChangeStation()
		{
			LoadFor(8, usePreview: false, "");
			fn.CursorAt(-2, -1);
			MenuDefEmpty();
			// Choosing egg and then flour on the same cell changes the first object's definition
			// name from Egg to Flour.
			fn.SelectMenuItem("egg");
			AssertFirstCookObjectName("Egg");
			MenuDefOverStation();
			fn.SelectMenuItem("flour");
			AssertFirstCookObjectName("Flour");
		}

		[Test]
		public void TestLayoutMenuChangeStationUndoRedo()
		{
			TestLayoutMenuChangeStation();
			fn.Undo();
			AssertFirstCookObjectName("Egg");
			fn.Redo();
			AssertFirstCookObjectName("Flour");
		}

		[Test]
		public void TestLayoutMenuRotateBot()
		{
			LoadFor(8, usePreview: false, "");
			// Appends a row holding one empty item and then a row of the four rotate items,
			// without clearing the level's existing rows first.
			fn.DefineMenuRow("")
				.DefineMenuRow("rotate_left", "rotate_up", "rotate_right", "rotate_down");
			fn.BotAt(1, 1, 0);

			// A new bot faces Up, so "rotate_up" is a real change from Left and gets
			// its own history entry.
			AssertFirstCookObjectOrientation(Extensions.BotDirection.Up);
			fn.SelectMenuItem("rotate_left");
			AssertFirstCookObjectOrientation(Extensions.BotDirection.Left);
			fn.SelectMenuItem("rotate_up");
			AssertFirstCookObjectOrientation(Extensions.BotDirection.Up);
			fn.SelectMenuItem("rotate_right");
			AssertFirstCookObjectOrientation(Extensions.BotDirection.Right);
			fn.SelectMenuItem("rotate_down");
			AssertFirstCookObjectOrientation(Extensions.BotDirection.Down);
		}

		[Test]
		public void TestLayoutMenuRotateBotUndoRedo()
		{
			TestLayoutMenuRotateBot();

			// Each Undo steps back one rotation: Down to Right, Right to Up, Up to Left, then Left
			// to the new bot's Up.
			fn.Undo();
			AssertFirstCookObjectOrientation(Extensions.BotDirection.Right);
			fn.Undo();
			AssertFirstCookObjectOrientation(Extensions.BotDirection.Up);
			fn.Undo();
			AssertFirstCookObjectOrientation(Extensions.BotDirection.Left);
			fn.Undo();
			AssertFirstCookObjectOrientation(Extensions.BotDirection.Up);
			fn.Redo();
			AssertFirstCookObjectOrientation(Extensions.BotDirection.Left);
			fn.Redo();
			AssertFirstCookObjectOrientation(Extensions.BotDirection.Up);
			fn.Redo();
			AssertFirstCookObjectOrientation(Extensions.BotDirection.Right);
			fn.Redo();
			AssertFirstCookObjectOrientation(Extensions.BotDirection.Down);
		}

		[Test]
		public void TestLayoutMenuLimitationsOnNumbers()
		{
			LoadFor(10, usePreview: false, "");
			fn.DefineMenuRow("bot")
				.DefineMenuRow("chicken_limit_1")
				.DefineMenuRow("")
				.DefineMenuRow("fried_rice_limit_1");
			// Placing the two limited stations here uses them up, so the later placements at (-2,
			// -2) must each report an error.
			fn.PlaceGrid(-1, -1, 2, "chicken_limit_1", "fried_rice_limit_1");

			fn.PlaceAt("chicken_limit_1", -2, -2);
			Misc.NNTest.AssertErrorMessageContains("No Chicken left");

			fn.PlaceAt("fried_rice_limit_1", -2, -2);
			Misc.NNTest.AssertErrorMessageContains("No FriedRice left");
		}

		/// <summary>
		/// Selects loop_left count times, calling Cancel after each selection.
		/// </summary>
		void LoopStartLeft(int count = 1)
		{
			for (int a = 0; a < count; a++) fn.SelectMenuItem("loop_left").Cancel();
		}
		void LoopStartRight(int count = 1)
		{
			for (int a = 0; a < count; a++) fn.SelectMenuItem("loop_right").Cancel();
		}

		[Test]
		public void TestLoopStartUndoRedo()
		{
			LoadFor(9, usePreview: false, "");
			fn.DefineMenuRow("program", "loop_left", "loop_right");
			fn.BotAt(-1, -3, 0)
				.ProgramBot("UURR", 0);

			// The program UURR has four instructions, so the loop start ranges from 0 to 3. Five
			// right presses from 0 stop at 3, and two left presses from 1 stop at 0.
			AssertFirstCookObjectLoopStart(0);
			LoopStartRight(2);
			AssertFirstCookObjectLoopStart(2);
			LoopStartLeft();
			AssertFirstCookObjectLoopStart(1);
			LoopStartLeft(2);
			AssertFirstCookObjectLoopStart(0);
			LoopStartRight(5);
			AssertFirstCookObjectLoopStart(3);

			// One Undo goes from 3 straight back to 0, so the five right presses do not each leave
			// their own history entry.
			fn.Undo();
			AssertFirstCookObjectLoopStart(0);
			fn.Redo();
			AssertFirstCookObjectLoopStart(3);
		}
	}
}
