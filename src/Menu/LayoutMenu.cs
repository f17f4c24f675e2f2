/*
 * Grid menu whose IsEmpty is true unless some active row holds an active item.
 */
using System.Linq;
using GameCore.Extensions;
using GameCore.Models;
using TMPro;

namespace GameCore.Menu
{
	public class LayoutMenu : GameModel
	{
		public bool IsEmpty()
		{
			var hasActiveItem = Children.Any(x => x.Active && x.Children.Any(y => y.Active));
			return !hasActiveItem;
		}

		public LayoutMenu() : base()
		{
		}
	}
}
