/*
 * Menu entry that pairs a view with the BotDirection it stands for.
 */
using GameCore.Extensions;
using UnityEngine;

namespace GameCore.Menu
{
	public class RotateCookMenuItem : CookMenuItem
	{
		public BotDirection Direction;

		public RotateCookMenuItem(BotDirection direction, GameObject view)
		{
			Direction = direction;
			View = view;
		}
	}
}
