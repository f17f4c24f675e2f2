/*
 * Base for menu entries laid out as a grid: an item's parent is a row and that row's parent holds
 * the rows. Navigation moves among active entries only and wraps at the edges. LowlightActive
 * toggles an optional LowlightPanel child of the view.
 */
using System.Linq;
using CookGame.Scripts.Misc;
using GameCore.Core;
using GameCore.Extensions;
using GameCore.Models;
using UnityEngine;
using UnityEngine.UI;

namespace GameCore.Menu
{
	public abstract class CookMenuItem : GameModel
	{
		private bool lowlightActive;
		public Vector3 ViewPosition => View.transform.position;

		public bool LowlightActive
		{
			get => lowlightActive;
			set
			{
				lowlightActive = value;
				UpdateLowlight();
			}
		}


		private Transform lowlightPanel;

		public bool ShouldKeepMenuVisible;

		protected void UpdateLowlight()
		{
			if (lowlightPanel == null) lowlightPanel = View.transform.Find("LowlightPanel");
			if (lowlightPanel != null) lowlightPanel.gameObject.SetActive(LowlightActive);
		}

		/// <summary>
		/// Moves delta rows, wrapping once below zero and by modulo above, and keeps the column,
		/// clamped to the target row's last active item. For example, with three rows, row 0 and
		/// delta -1, y = -1 + 3 = 2; column 4 in a two-item row becomes 1.
		/// </summary>
		public CookMenuItem VerticalSibling(int delta)
		{
			var activeChildren = Parent.Children.Where(m => m.Active).ToList();
			if (activeChildren.Empty()) return null;

			var activeGrandChildren = Parent.Parent.Children.Where(m => m.Active).ToList();
			if (activeGrandChildren.Empty()) return null;

			var x = activeChildren.IndexOf(this);
			var origY = activeGrandChildren.IndexOf(Parent);
			var y = origY + delta;
			if (y < 0) y += activeGrandChildren.Count;
			y %= activeGrandChildren.Count;

			var item = activeGrandChildren[y];
			var everythingInsideY = item.Children.Where(child => child.Active).ToList();
			if (x >= everythingInsideY.Count) x = everythingInsideY.Count - 1;
			return everythingInsideY[x] as CookMenuItem;
		}

		public TilePosition PositionInMenu()
		{
			return new TilePosition(IndexInParent(), Parent.IndexInParent());
		}

		public CookMenuItem HorizontalSibling(int delta)
		{
			var siblings = Parent.Children.Where(m => m.Active).ToList();
			if (siblings.Empty()) return null;
			var x = siblings.IndexOf(this);
			x += delta;
			// A single addition covers deltas down to -Count; for example, 4 siblings, index 0 and
			// delta -1 give 3.
			if (x < 0) x += siblings.Count;
			x %= siblings.Count;
			return siblings[x] as CookMenuItem;
		}
	}

	public class ExtraActionCookMenuItem : CookMenuItem
	{
		public ExtraActionMenu ExtraAction;

		public ExtraActionCookMenuItem(ExtraActionMenu extraAction, GameObject view)
		{
			ExtraAction = extraAction;
			View = view;
		}
	}
}
