/*
 * One row of menu items. The two-argument constructor wraps each child of the view in an
 * ExtraCookDefMenuItem, and the row starts out inactive.
 */
using System.Linq;
using CookGame.Scripts.Misc;
using GameCore.Extensions;
using GameCore.Models;
using UnityEngine;

namespace GameCore.Menu
{
	public class MenuLine : GameModel
	{
		readonly ExtraCookMenuType menuType;

		public MenuLine(GameObject view) : base(true)
		{
			View = view;
			Active = false;
		}
		
		public MenuLine(GameObject view, ExtraCookMenuType menuType) : base(true)
		{
			View = view;
			this.menuType = menuType;

			View.transform.Children()
				.EachWithIndex((t, i) => Add(new ExtraCookDefMenuItem(menuType, View.transform.GetChild(i).gameObject)));
			Active = false;
		}

		/// <summary>
		/// Stays inactive when asked to activate while no child is active.
		/// </summary>
		public void SetActiveIfAnyChildrenActive(bool active)
		{
			Active = active && Children.Any(x => x.Active);
		}

		public bool AnyChildActive()
		{
			return Children.Any(x => x.Active);
		}

		public CookMenuItem FirstActiveChild()
		{
			return Children.First(x => x.Active) as CookMenuItem;
		}

		/// <summary>
		/// Clones the first child view until count exist and never removes extras; items at index
		/// count and beyond are only deactivated. At least one child view must exist to copy.
		/// </summary>
		public void EnsureViewChildren(int count)
		{
			int startCount = View.transform.childCount;
			Transform template = View.transform.GetChild(0);
			for (int i = startCount; i < count; i++)
			{
				GameObject newGo = UnityEngine.Object.Instantiate(template, View.transform).gameObject;
				Add(new ExtraCookDefMenuItem(menuType, newGo));
			}

			Children.EachWithIndex((child, i) => child.Active = i < count);
		}
	}
}
