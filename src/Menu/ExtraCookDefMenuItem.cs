/*
 * Menu entry showing a CookDef: assigning ExtraCookDef fills the view's RawImages with its icon
 * and updates the MaxAllowedText child found at construction.
 */
using CookGame.Scripts.Cook;
using GameCore.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameCore.Menu
{
	public class ExtraCookDefMenuItem : CookMenuItem
	{
		private CookDef cookDef;
		public readonly ExtraCookMenuType MenuType;
		private readonly RawImage[] rawImages;
		private readonly TextMeshProUGUI maxAllowedText;

		public CookDef ExtraCookDef
		{
			get { return cookDef; }
			// The count text is visible only for constrained defs and switches to the zero colour
			// when none remain.
			set
			{
				cookDef = value;
				cookDef.PopulateIcon(rawImages);
				maxAllowedText.gameObject.SetActive(cookDef.IsConstrained());
				maxAllowedText.text = cookDef.RemainingAllowed().ToString();
				maxAllowedText.color = cookDef.RemainingAllowed() > 0 ? Settings.MenuItemConstrainedOk : Settings.MenuItemConstrainedZero;
			}
		}

		public ExtraCookDefMenuItem(ExtraCookMenuType menuType, GameObject view)
		{
			MenuType = menuType;
			View = view;
			rawImages = View.gameObject.GetComponentsInChildren<RawImage>();
			maxAllowedText = View.transform.Find("MaxAllowedText").GetComponent<TextMeshProUGUI>();
		}
	}
}
