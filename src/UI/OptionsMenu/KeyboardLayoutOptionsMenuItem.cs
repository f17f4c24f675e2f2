/*
 * Maps keyboard layouts to Rewired map categories and key labels, and provides the options entry
 * that cycles through them. Choosing a layout turns off every keyboard map of player 0, turns on
 * that layout's category, saves the layout in Prefs and publishes KeyboardLayoutChangedEvent.
 */
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using GameCore.Events;
using GameCore.Misc;
using static CookGame.Scripts.Misc.StringExtensions;

namespace GameCore.UI.OptionsMenu {
	public class KeyboardLayout {
		public KeyboardLayoutEnum Layout;
		public string Name;

		public int RewiredCategoryId;

		//QWERASDFZXCV
		public const string QWERASDFZXCV = "QWERASDFZXCV";

		readonly string qwerasdfzxcvMap;

		public KeyboardLayout(KeyboardLayoutEnum layout, int rewiredCategoryId, string qwerasdfzxcvMap = QWERASDFZXCV) {
			Layout = layout;
			Name = layout.ToString();
			RewiredCategoryId = rewiredCategoryId;
			this.qwerasdfzxcvMap = qwerasdfzxcvMap;
		}

		/// <summary>
		/// Returns the key this layout shows at the position the given key holds in the
		/// QWERASDFZXCV string; for the AZERTY entry, "Q" sits at index 0 and gives "A", and "W" at
		/// index 1 gives "Z". Keys not found in that string are returned unchanged.
		/// </summary>
		public string KeyLabel(string key) {
			if (key.IsNullOrEmpty()) return key;
			var index = QWERASDFZXCV.IndexOf(key);
			return index < 0
					? key
					: qwerasdfzxcvMap.Substring(index, 1);
		}
	}

	public class KeyboardLayoutOptionsMenuItem : LeftRightOptionsMenuItem {
		int index;

		public KeyboardLayoutOptionsMenuItem(GameObject view) : base(view) {
		}

		protected override void Init() {
			base.Init();
			// Reads the saved layout as its enum value, where 0 is the default, and finds that
			// layout's position in the list.
			var currentLayout = Prefs.GetInt(KeyboardLayoutKey, 0);
			index = layouts.FindIndex(x => (int)x.Layout == currentLayout);
			OnIndexChanged();
		}

		void OnIndexChanged() {
			var layout = layouts[index];
			UpdateText(layout.Name);
			ReInput.players.GetPlayer(0).controllers.maps.SetAllMapsEnabled(false, ControllerType.Keyboard);
			ReInput.players.GetPlayer(0).controllers.maps.SetMapsEnabled(true, ControllerType.Keyboard, layout.RewiredCategoryId);
			Prefs.SetInt(KeyboardLayoutKey, (int)layout.Layout, true);
			this.Publish(new KeyboardLayoutChangedEvent(layout));
		}

		public override void ProcessLeft() {
			base.ProcessLeft();
			// Adding Count - 1 before the modulo steps back one place without going negative; with
			// 6 layouts, index 0 becomes 5.
			index += layouts.Count - 1;
			index %= layouts.Count; 
			OnIndexChanged();
		}

		public override void ProcessRight() {
			base.ProcessRight();
			index++;
			index %= layouts.Count;
			OnIndexChanged();
		}

		/// <summary>
		/// Shared by every instance; list order sets the left/right cycling order, and the second
		/// argument is the Rewired map category that gets enabled.
		/// </summary>
		static List<KeyboardLayout> layouts = new List<KeyboardLayout> {
			new KeyboardLayout(KeyboardLayoutEnum.QWERTY, 0, qwerasdfzxcvMap: "QWERASDFZXCV"),
			new KeyboardLayout(KeyboardLayoutEnum.QWERTZ, 3, qwerasdfzxcvMap: "QWERASDFYXCVG"),
			new KeyboardLayout(KeyboardLayoutEnum.AZERTY, 2, qwerasdfzxcvMap: "AZERQSDFWXCVG"),
			new KeyboardLayout(KeyboardLayoutEnum.Dvorak, 4, qwerasdfzxcvMap: "',.PAOEU;QJKI"),
			new KeyboardLayout(KeyboardLayoutEnum.Colemak, 5, qwerasdfzxcvMap: "QWFPARSTZXCVD"),
			new KeyboardLayout(KeyboardLayoutEnum.Workman, 6, qwerasdfzxcvMap: "QDRWASHTZXMCG"),
		};
	}
}
