/*
 * NUnit checks of showing and hiding the layout menu and of moving its cursor on level 12. Input
 * goes through the inherited fn helper and is checked through Misc.NNAssert. SetUp reloads the
 * level before every test, so each test starts with the menu hidden and expects the cursor at
 * column 0, row 0 once the menu is shown.
 */
using NUnit.Framework;

namespace GameCore.Tests
{
	[TestFixture]
	public class LayoutMenuMovementTests : Misc.NNTest
	{
		[SetUp]
		public void LoadProperLevel() => LoadFor(12, usePreview: false, "");

		[Test]
		public void Menu_Should_Display_And_Hide()
		{
			Misc.NNAssert.AssertMenuVisible(false);
			fn.ShowMenu();
			Misc.NNAssert.AssertMenuVisible(true);
			fn.HideMenu();
			Misc.NNAssert.AssertMenuVisible(false);
		}

		[Test]
		public void Menu_Cursor_Should_Move()
		{
			// Arrange
			fn.ShowMenu();
			// AssertMenuIndex takes the column first and the row second: after Down only the
			// second value changes, from 0 to 1.
			Misc.NNAssert.AssertMenuIndex(0, 0);

			// Act
			fn.Down();

			// Assert
			Misc.NNAssert.AssertMenuIndex(0, 1);

			// Act
			fn.Right();

			// Assert
			Misc.NNAssert.AssertMenuIndex(1, 1);

			// Act
			fn.Left();

			// Assert
			Misc.NNAssert.AssertMenuIndex(0, 1);

			// Act
			fn.Up();

			// Assert
			Misc.NNAssert.AssertMenuIndex(0, 0);
			fn.HideMenu();
		}

		/// <summary>
		/// Up from row 0 lands on row 3, so the menu has four rows. The rows have different widths:
		/// Left from column 0 reaches column 2 on row 1 but column 4 on row 2, and Right from there
		/// returns to column 0.
		/// </summary>
		[Test]
		public void Menu_Cursor_Should_Wrap_Around()
		{
			// Arrange
			fn.ShowMenu();
			Misc.NNAssert.AssertMenuIndex(0, 0);

			// Act
			fn.Up();

			// Assert
			Misc.NNAssert.AssertMenuIndex(0, 3);

			// Act
			fn.Down();

			// Assert
			Misc.NNAssert.AssertMenuIndex(0, 0);

			// Act
			fn.Down();

			// Assert
			Misc.NNAssert.AssertMenuIndex(0, 1);

			// Act
			fn.Left();

			// Assert
			Misc.NNAssert.AssertMenuIndex(2, 1);

			// Act
			fn.Right();

			// Assert
			Misc.NNAssert.AssertMenuIndex(0, 1);

			// Act
			fn.Down();

			// Assert
			Misc.NNAssert.AssertMenuIndex(0, 2);

			// Act
			fn.Left();

			// Assert
			Misc.NNAssert.AssertMenuIndex(4, 2);

			// Act
			fn.Right();

			// Assert
			Misc.NNAssert.AssertMenuIndex(0, 2);
			fn.HideMenu();
		}
	}
}
