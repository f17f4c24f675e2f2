/*
 * Shows a scrolling list of tutorial objectives in seven text slots. Texts come from one of two
 * lists, chosen by whether the last input came from a controller. Setting ActiveItem or receiving
 * an InputMethodChangedEvent redraws the slots. Numbering restarts at each level start taken from
 * levelStartingIndexes, and empty entries are neither shown nor counted.
 */
using System.Collections.Generic;
using System.Linq;
using CookGame.Scripts.Misc;
using GameCore.Events;
using GameCore.Models;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameCore.Input
{
	public class TutorialObjectives : WindowedGameModel
	{
		private readonly List<string> controllerTextValues;
		private readonly List<string> mouseTextValues;
		private bool wasController;
		private readonly Dictionary<int, int> levelStartingIndexes;
		private const int MaxItems = 7;
		private List<TextMeshProUGUI> uiItems = new List<TextMeshProUGUI>();

		private List<string> textValues
		{
			get { return wasController ? controllerTextValues : mouseTextValues; }
		}


		private int activeItem;

		public int ActiveItem
		{
			set
			{
				activeItem = value;
				UpdateTexts();
			}
		}


		/// <summary>
		/// Fills the slots bottom-up. The last slot gets entry activeItem + 1, or the nearest
		/// non-empty entry below it, in white. Each slot above takes the next earlier non-empty
		/// entry, tinted 40% toward green. Slots whose index runs past the list keep their previous
		/// text, and slots are blanked once the index drops below the current level's start.
		/// </summary>
		private void UpdateTexts()
		{
			var i = activeItem + 1;
			var startValue = LowestValue();
			for (var c = uiItems.Count - 1; c >= 0; c--)
			{
				if (i >= textValues.Count)
				{
					i--;
					continue;
				}

				var item = uiItems[c];
				while (i >= startValue && textValues[i].IsNullOrEmpty()) i--;
				item.text = i < startValue
					? ""
					: $"{DisplayCounter(startValue, i)}. {textValues[i]}";
				item.color = Color.Lerp(Color.white, Color.green, c == uiItems.Count - 1 ? 0 : 0.4f);
				item.fontSize = 30f;
				i--;
			}
		}

		public int RelativeActiveItem => DisplayCounter(LowestValue(), activeItem);

		/// <summary>
		/// Returns the largest level start index that is not above activeItem, or -1 when none
		/// qualifies.
		/// </summary>
		private int LowestValue()
		{
			return levelStartingIndexes
				.Where(x => x.Value <= activeItem)
				.Select(x => x.Value)
				.DefaultIfEmpty(-1)
				.Max();
		}

		/// <summary>
		/// Numbers from 1 at lowestValue and counts only the non-empty texts before index. For
		/// example, start 3 and index 6 with texts "a", "", "b" at 3..5 gives 3.
		/// </summary>
		private int DisplayCounter(int lowestValue, int index)
		{
			int result = 1;
			for (int i = lowestValue; i < index; i++)
				if (!textValues[i].IsNullOrEmpty()) result++;
			return result;
		}

		public TutorialObjectives(List<string> controllerTextValues,
			List<string> mouseTextValues,
			Dictionary<int, int> levelStartingIndexes) : base(true, false)
		{
			this.controllerTextValues = controllerTextValues;
			this.mouseTextValues = mouseTextValues;
			this.levelStartingIndexes = levelStartingIndexes;
		}

		protected override void Init()
		{
			base.Init();
			for (var i = 0; i < MaxItems; i++)
				uiItems.Add(Object.Instantiate(Settings.TutorialObjectiveListItem, View.transform)
					.GetComponentInChildren<TextMeshProUGUI>());

			this.Subscribe<InputMethodChangedEvent>(InputMethodChanged);
		}

		private void InputMethodChanged(InputMethodChangedEvent imce)
		{
			wasController = imce.WasController;
			UpdateTexts();
		}
	}
}
