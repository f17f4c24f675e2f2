/*
 * Shows one command slot in a timeline row. At Init and on every Update, it rebuilds the icon
 * whenever the Command reference changes, and it tints the icon's raw images from the row's state.
 */
using System.Linq;
using UnityEngine;
using GameCore.Commands;
using GameCore.FSM;
using GameCore.Models;
using UnityEngine.UI;
using CookGame.Scripts.Misc;
using GameCore.Phases;

namespace GameCore.UI
{

	public class TimelineItem : GameModel
	{
		public CookCommand Command;

		/// <summary>
		/// Holds the last command built, so the icon is rebuilt only on a reference change.
		/// </summary>
		private CookCommand previousCommand;
		private GameObject icon;
		private RawImage[] rawImages;
		private RawImage[] tintedRawImages;
		private LayoutPhase layoutPhase;

		public TimelineItem(GameObject view) : base(true)
		{
			View = view;
		}

		protected override void Init()
		{
			base.Init();
			layoutPhase = GameMain.Find<LayoutPhase>();
			UpdateLoop();
		}

		protected override void Update()
		{
			base.Update();
			UpdateLoop();
		}

		private void UpdateLoop()
		{
			if (previousCommand != Command)
			{
				previousCommand = Command;
				DestroyChildIfExisting();
				// A null rawImages makes AdjustColor skip until an icon is built; when the prefab
				// is missing, the item stays untinted.
				rawImages = null;
				if (Command != null)
					BuildItem();
			}
			AdjustColor();
		}

		private void AdjustColor()
		{
			if (Command == null || rawImages == null)
				return;
			var isCopy = Command.Generated;
			// The item counts as selected when its parent TimelineRow's Bot is the selected
			// entity.
			var isSelected = (Parent as TimelineRow).Bot == Blackboard.SelectedCookEntity;
			var isPlayback = GameStateMachine.Instance.IsDuringPlayBack;
			var isEditing = layoutPhase.IsEditingCode;
			var color = TimelineRow.TimelineColor(isPlayback, isEditing, isSelected, isCopy);
			tintedRawImages.Each(x => x.color = color);
		}

		private void BuildItem()
		{
			var iconPrefab = Command.GetTimelineIconPrefab(Settings);
			if (iconPrefab != null)
			{
				icon = Object.Instantiate(iconPrefab, View.transform);
				icon.transform.localPosition = Vector3.zero;
				Command.AdjustTimelineItem(icon);
				rawImages = icon.GetComponentsInChildren<RawImage>();
				// Images whose name contains "NoTint" keep their prefab color.
				tintedRawImages = rawImages.Where(x => !x.name.Contains("NoTint")).ToArray();
			}
			else Debug.LogError($"Prefab null for: {Command}");
		}

		private void DestroyChildIfExisting()
		{
			// Only the first child is removed, because each build adds one icon under View.
			if (View.transform.childCount > 0)
				Object.Destroy(View.transform.GetChild(0).gameObject);
		}
	}
}
