/*
 * Turns a bot a quarter turn left or right about the vertical axis as a reversible step. Enter
 * derives the start and end rotations from the bot's current rotation. Lerp blends between them,
 * or snaps when WithLerp is off. Duplicate mirrors the turn when the link flips left and right,
 * and Generate builds a command whose rotations are preset from a BotDirection.
 */
using CookGame.Scripts.Misc;
using GameCore.Core;
using GameCore.Extensions;
using GameCore.Models.Audio;
using GameCore.System2;
using UnityEngine;
using UnityEngine.UI;

namespace GameCore.Commands
{
	public class CookRotateCommand : CookCommand
	{
		/// <summary>
		/// These are multiplied on the right of the current rotation, so each turn is about the
		/// bot's own vertical axis.
		/// </summary>
		private static readonly Quaternion RotateLeft = Quaternion.Euler(new Vector3(0f, -90f, 0f));
		private static readonly Quaternion RotateRight = Quaternion.Euler(new Vector3(0f, 90f, 0f));

		public bool Left;
		public bool WithLerp;

		private Quaternion start;
		private Quaternion end;

		public CookRotateCommand(bool left, bool withLerp = true)
		{
			Left = left;
			WithLerp = withLerp;
		}

		public override CookCommand Duplicate(LinkInfo linkInfo)
		{
			var command = base.Duplicate(linkInfo);
			if (linkInfo.FlipLeftRight)
				((CookRotateCommand) command).Left = !Left;
			return command;
		}

		public override bool RespondsToForward()
		{
			return true;
		}

		public static CookRotateCommand Generate(bool left, BotDirection start)
		{
			BotDirection end = left ? start.RotateLeft() : start.RotateRight();
			// The preset rotations hold until Enter runs, and a forward Enter overwrites them from
			// the bot's actual rotation.
			return new CookRotateCommand(left) { Generated = true, start = start.ToQuaternion(), end = end.ToQuaternion() };
		}

		public override string ToString()
		{
			return Left ? "Left" : "Right";
		}
		
		public override EasingFunction.Ease Easing()
		{
			return Settings.Instance.RotateEasing;
		}

		public override void AdjustTimelineItem(GameObject icon)
		{
			RawImage image = icon.GetComponentInChildren<RawImage>();
			// Left turns mirror the icon horizontally, so one rotate icon serves both directions.
			image.rectTransform.localScale = image.rectTransform.localScale.WithX(Left ? -1 : 1);
		}

		public override void Enter(CookObject cookObject, bool forward, RotationOverride rotationOverride = null)
		{
			if ( forward )
			{
				start = cookObject.rotation;
				end = start * (Left ? RotateLeft : RotateRight);
				Sounds.Play(Left ? CynerioSfx.TurnLeft : CynerioSfx.TurnRight, cookObject);
			}
			else
			{
				// On undo the current rotation is the turned one. Applying the opposite quarter
				// turn to it recovers the rotation from before the step.
				end = cookObject.rotation;
				start = end * (Left ? RotateRight : RotateLeft);
			}
		}

		public override void Lerp(CookObject cookObject, float lerp)
		{
			// With WithLerp off, values strictly between 0 and 1 are ignored, so the bot snaps.
			// For example, 0.5 changes nothing, while 0 sets the start rotation and 1 sets the end
			// rotation.
			if ((lerp < 1f && !WithLerp) && lerp > 0f)
				return;
			cookObject.rotation = Quaternion.Lerp(start, end, lerp);
		}

		public override GameObject GetTimelineIconPrefab(Settings settings)
		{
			return settings.ActionIconRotatePrefab;
		}

		public override Texture GetTimelineIcon(Settings settings)
		{
			return settings.TimelineIcons.TimelineIconRotate;
		}
	}
}
