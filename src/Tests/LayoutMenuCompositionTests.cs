/*
 * Checks which rows of the layout menu are shown and which icons they hold, for an empty cursor
 * position, a selected bot and a placed item, on levels 8, 13 and 15. The menu root is looked up
 * before each test, and every read of a Unity object goes through FromMainThread. The helpers
 * identify rows by child index and compare icon textures in order.
 */
using NUnit.Framework;
using GameCore.Tests.Misc;
using GameCore.Extensions;
using System.Linq;
using UnityEngine;

namespace GameCore.Tests
{
	using UnityEngine.UI;
	using static NNAssert;

	[TestFixture]
	public class LayoutMenuCompositionTests : NNTest
	{
		Transform layoutMenuRoot;

		[SetUp]
		public void LoadProperLevel()
		{
			// Runs before every test and only finds the MenuRoot child; it does not load a level,
			// which each test does itself.
			layoutMenuRoot = FromMainThread(() => GameMain.Instance.ViewMarkerFor("LayoutMenu").transform.Find("MenuRoot"));
		}

		private void AssertMenuLinesActive(params bool[] linesActive)
		{
			// Only as many rows as values given are checked, starting at child 0.
			for (int i = 0; i < linesActive.Length; i++)
				Assert.AreEqual(linesActive[i], FromMainThread(() => layoutMenuRoot.GetChild(i).gameObject.activeInHierarchy), $"Line {i} was expected active {linesActive[i]} but was not");
		}

		private void AssertMenuLineIcons(int lineIndex, params string[] textureNames)
		{
			AssertMenuLineIconsWithName("MainForeground", lineIndex, textureNames);
		}

		private void AssertMenuLineActionIcons(params string[] textureNames)
		{
			AssertMenuLineIconsWithName("ActionIcon", 0, textureNames);
		}

		private void AssertMenuLineRotateIcons()
		{
			AssertMenuLineIconsWithName("Image2", 1, new string[]{ "action_move", "action_move", "action_move", "action_move" });
		}

		private void AssertMenuLineIconsWithName(string iconObjectName, int lineIndex, params string[] textureNames)
		{
			var menuLine = FromMainThread(() => layoutMenuRoot.GetChild(lineIndex));
			// Inactive icon objects are filtered out, so a row's icon count reflects only what is
			// visible.
			var icons = FromMainThread(() => menuLine.FindAll(iconObjectName).Where(x => x.gameObject.activeInHierarchy).Select(x => x.GetComponent<RawImage>()).ToArray());

			// The counts must match exactly before the per-icon check, so an extra or a missing
			// icon fails here.
			Assert.AreEqual(textureNames.Length, icons.Length);
			for (int i = 0; i < textureNames.Length; i++) {
				var textureName = FromMainThread(() => icons[i].mainTexture.name);

				// A texture matches its expected name as is or with an icon_ or station_ prefix,
				// so bake passes for station_bake; the order of icons must also match.
				if (textureNames[i] != textureName && "icon_" + textureNames[i] != textureName && "station_" + textureNames[i] != textureName)
					Assert.Fail("Expected " + textureNames[i] + " (with prefix icon_ or station_) but found " + textureName);
			}
		}

		[Test]
		public void TestMenuCompositionLevel08()
		{
			LoadFor(8, false, "");

			fn.ShowMenu();

			AssertMenuLinesActive(false, false, true, true, true, false, true);
			AssertMenuLineIcons(2, "bot");
			AssertMenuLineIcons(3, "egg", "flour", "milk", "mushroom", "water");
			AssertMenuLineIcons(4, "bake", "cut", "roll", "table");
			AssertMenuLineIcons(6, "quiche");

			fn.HideMenu();
			fn.BotAt(1, 1, 0);

			fn.ShowMenu();

			// With the cursor on the bot, only the first two rows appear.
			AssertMenuLinesActive(true, true, false, false, false, false, false);
			AssertMenuLineActionIcons("EditSimple02", "link_icon", "CardinalsStems", "action_delete", "action_delete");
			AssertMenuLineRotateIcons();

			fn.DefineMenuRow("bot").DefineMenuRow("egg");

			fn.HideMenu();
			fn.PlaceAt("egg", 1, 0); ;

			fn.ShowMenu();
			// On the placed egg, rows 3, 4 and 6 return, and row 0 shows three action icons
			// instead of five.
			AssertMenuLinesActive(true, false, false, true, true, false, true);
			AssertMenuLineActionIcons("CardinalsStems", "action_delete", "action_delete");
		}

		// simple
		[Test]
		public void TestMenuCompositionLevel13()
		{
			LoadFor(13, false, "");

			fn.CursorAt(-2, -1).ShowMenu();

			AssertMenuLinesActive(false, false, true, true, true, false, false);
			AssertMenuLineIcons(2, "bot", "bot_drone");
			AssertMenuLineIcons(3, "cheese", "onion", "tomato", "tortilla", "vegetable");
			AssertMenuLineIcons(4, "bake", "cut", "grill", "plate", "table");
		}

		// simple
		[Test]
		public void TestMenuCompositionLevel15()
		{
			LoadFor(15, false, "");

			fn.ShowMenu();

			AssertMenuLinesActive(false, false, true, true, true, true, true);
			AssertMenuLineIcons(2, "bot");
			AssertMenuLineIcons(3, "dough", "bacon", "sausage", "egg");
			AssertMenuLineIcons(4, "plate", "toast", "cut", "bake", "fry", "roll");
			AssertMenuLineIcons(5, "conveyor_belt", "demake", "table");
			AssertMenuLineIcons(6, "englishbreakfast");
		}
	}
}
