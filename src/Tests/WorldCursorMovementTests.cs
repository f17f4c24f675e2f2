/*
 * Checks that the world cursor moves one tile per direction press on level 8 with an empty save,
 * and that a press past an edge of the playable area leaves it where it was. Each bounds test
 * first places the cursor on a corner, presses outward to show nothing changes, then presses
 * inward to show movement still works.
 */
using CookGame.Scripts.Misc;
using GameCore.Tests.Misc;
using NUnit.Framework;

namespace GameCore.Tests {
	[TestFixture]
	public class WorldCursorMovementTests : NNTest {
		/// <summary>
		/// NUnit runs the base class SetUp first, so the test input is installed before this level
		/// load.
		/// </summary>
		[SetUp]
		public void LoadProperLevel() {
			LoadFor(8, false, "");
		}


		[Test]
		public void World_Cursor_Should_Move() {
			fn.CursorAt(-2, -2);
			NNAssert.AssertWorldCursorAt(-2,-2);
			
			fn.Up(1);
			NNAssert.AssertWorldCursorAt(-2,-1);

			fn.Right(1);
			NNAssert.AssertWorldCursorAt(-1,-1);
			
			fn.Down(1);
			NNAssert.AssertWorldCursorAt(-1,-2);
			
			fn.Left(1);
			NNAssert.AssertWorldCursorAt(-2,-2);
		}

		// Crossing bounds should be cancelled

		[Test]
		public void World_Cursor_Should_Not_Cross_Bounds_Bottom() {
			
			// (-5,-4) is treated as the bottom-left corner of this level, so both Down and Left
			// must be rejected here.
			fn.CursorAt(-5, -4);
			NNAssert.AssertWorldCursorAt(-5, -4);

			fn.Down(1);
			NNAssert.AssertWorldCursorAt(-5, -4);

			fn.Up(1);
			NNAssert.AssertWorldCursorAt(-5,-3);
		}

		[Test]
		public void World_Cursor_Should_Not_Cross_Bounds_Left() {
			fn.CursorAt(-5, -4);
			NNAssert.AssertWorldCursorAt(-5, -4);

			fn.Left(1);
			NNAssert.AssertWorldCursorAt(-5, -4);
			fn.Right(1);
			NNAssert.AssertWorldCursorAt(-4,-4);
		}
		[Test]
		public void World_Cursor_Should_Not_Cross_Bounds_Up() {
			
			// (4,1) is treated as the top-right corner of this level, so both Up and Right must be
			// rejected here.
			fn.CursorAt(4, 1);
			NNAssert.AssertWorldCursorAt(4, 1);

			fn.Up(1);
			NNAssert.AssertWorldCursorAt(4, 1);

			fn.Down(1);
			NNAssert.AssertWorldCursorAt(4,0);
		}

		[Test]
		public void World_Cursor_Should_Not_Cross_Bounds_Right() {
			fn.CursorAt(4, 1);
			NNAssert.AssertWorldCursorAt(4, 1);

			fn.Right(1);
			NNAssert.AssertWorldCursorAt(4, 1);
			fn.Left(1);
			NNAssert.AssertWorldCursorAt(3,1);
		}
	}
}
