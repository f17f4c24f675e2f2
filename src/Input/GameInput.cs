/*
 * Abstract input source shared through the static Instance: subclasses answer button, axis,
 * delta-time and last-device queries keyed by integer action ids, and MovementOnAxis2D builds on
 * GetAxis2D. The static names pick UI variants per device.
 */
using GameCore.Models;
using UnityEngine;

namespace GameCore.Input
{
	public abstract class GameInput : GameModel
	{
		public static string ControllerUIName = "C_UI";
		public static string KeyboardUIName = "K_UI";
		public static string SwitchUIName = "S_UI";
		public static string WindowsUIName = "W_UI";
		/// <summary>
		/// Picks the Switch name when the compile flag is set, otherwise the Windows name; it is
		/// evaluated once, at type initialisation.
		/// </summary>
		public static string ControllerUIOverrideName = DefaultNamespace.CompileFlags.UNITY_SWITCH ? SwitchUIName : WindowsUIName;

		public static GameInput Instance;

		protected GameInput() : base()
		{
		}

		public abstract bool GetButton(int actionId);
		public abstract bool GetButtonDown(int actionId);
		public abstract bool GetButtonRepeating(int actionId);
		public abstract Vector2 GetAxis2D(int xAxisActionId, int yAxisActionId);

		public bool MovementOnAxis2D(int xAxisActionId, int yAxisActionId)
		{
			return GetAxis2D(xAxisActionId, yAxisActionId).magnitude > 0;
		}

		public abstract float GetAxis(int axisActionId);
		public abstract float GetDeltaTime();
		public abstract bool WasController();
	}
}
