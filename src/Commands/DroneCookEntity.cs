/*
 * Drone entity that decides from height whether the drone is lifted, and converts an object's
 * entity to this type.
 */
using CookGame.Scripts.Misc;
using GameCore.Core;
using GameCore.Events;
using GameCore.Extensions;
using UnityEngine;

namespace GameCore.Commands
{
	public class DroneCookEntity : CookEntity
	{
		public bool IsLifted()
		{
			// The drone counts as lifted when its height is nearer the high level than the low
			// one. With high 2, low 0 and y 1.2, the distances are 0.8 and 1.2, so it is lifted;
			// exactly midway counts as not lifted.
			return Mathf.Abs(CookObject.position.y - Settings.Instance.DroneHeightHigh) < Mathf.Abs(CookObject.position.y - Settings.Instance.DroneHeightLow);
		}

		public static DroneCookEntity AsDroneBot(CookObject cookObject)
		{
			// Gives null when the entity is not a drone.
			return cookObject.Entity as DroneCookEntity;
		}
	}
}
