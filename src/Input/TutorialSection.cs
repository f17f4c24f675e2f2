/*
 * Runs a tutorial as a sequence of steps polled through PerformCheck. Each step carries two texts,
 * allowed and blocked input lists, a completion check, and Before/After callbacks that receive
 * true when moving forward and false when stepping back. A section advances one step for each
 * passing check, and falls back a step when the previous reversible step's check fails again.
 * Every index change is reported through the constructor callback. PerformCleanup fires the finish
 * callbacks, hides named tooltips and the floor indicator, and rewinds to the first step.
 */
using System;
using GameCore.Extensions;
using GameCore.Models;
using GameCore.UI;

namespace GameCore.Input
{
	public class TutorialSection
	{
		public string Text;
		public TutorialStep[] Steps;
		public int stepIndex;
		public int levelIndex;
		private bool firstBeforeRan;
		private readonly Action onIndexChanged;
		private Action<bool> onFinish;

		public TutorialSection(Action onIndexChanged, int levelIndex)
		{
			this.onIndexChanged = onIndexChanged;
			this.levelIndex = levelIndex;
		}

		public TutorialSection WithSteps(params TutorialStep[] steps)
		{
			Steps = steps;
			return this;
		}

		public void Reset()
		{
			stepIndex = 0;
			firstBeforeRan = false;
		}

		public void PerformCleanup()
		{
			onFinish?.Invoke(true);
			Tooltip.Instance.HideAllNamed();
			FloorIndicator.Instance.Disable();
			Reset();
		}

		public TutorialSection OnSectionFinish(params Action<bool>[] onFinish)
		{
			this.onFinish = this.onFinish.Compound(onFinish);
			return this;
		}

		public int[] AllowedInputs
		{
			get
			{
				// Null when Steps is unset or the section is finished, whereas a step built with
				// NoInputs yields an empty array.
				if (Steps != null && stepIndex < Steps.Length && stepIndex >= 0)
					return Steps[stepIndex].AllowedInputs;
				return null;
			}
		}

		public int[] BlockedInputs
		{
			get
			{
				if (Steps != null && stepIndex < Steps.Length && stepIndex >= 0)
					return Steps[stepIndex].BlockedInputs;
				return null;
			}
		}

		/// <summary>
		/// Returns true once every step has passed. The current step's BeforeFunc runs with true on
		/// the first call after construction or Reset; after that, the advance that reaches a step
		/// runs it.
		/// </summary>
		public bool PerformCheck()
		{
			if (stepIndex >= Steps.Length) return true;

			if (!firstBeforeRan)
			{
				firstBeforeRan = true;
				Steps[stepIndex].BeforeFunc?.Invoke(true);
			}

			var tutorialStep = Steps[stepIndex];
			if (tutorialStep.PerformCheck())
			{
				tutorialStep.AfterFunc?.Invoke(true);
				stepIndex++;

				if (stepIndex < Steps.Length)
				{
					var nextStep = Steps[stepIndex];
					nextStep.BeforeFunc?.Invoke(true);
				}

				onIndexChanged();
			}
			else
			{
				// To step back, the current step's BeforeFunc(false) undoes its setup and then the
				// previous step's AfterFunc(false) undoes its completion, so that step becomes
				// current again. Its BeforeFunc is not rerun.
				if (stepIndex > 0)
				{
					var backStep = Steps[stepIndex - 1];
					if (backStep.Reversible && !backStep.PerformCheck())
					{
						if (stepIndex < Steps.Length)
						{
							Steps[stepIndex].BeforeFunc?.Invoke(false);
						}
						stepIndex--;
						backStep.AfterFunc?.Invoke(false);
						onIndexChanged();
					}
				}
			}

			return stepIndex >= Steps.Length;
		}
	}


	public class TutorialStep
	{
		public string ControllerText { get; }
		public string MouseText { get; }
		public int[] AllowedInputs { get; private set; }
		public int[] BlockedInputs { get; private set; }
		public bool Reversible { get; }
		public Action<bool> BeforeFunc { get; private set; }
		public Action<bool> AfterFunc { get; private set; }

		public TutorialStep(string text, bool reversible = false) : this(text, text, reversible)
		{
		}

		public TutorialStep(string controllerText, string mouseText, bool reversible = false)
		{
			ControllerText = controllerText;
			MouseText = mouseText;
			Reversible = reversible;
		}

		public TutorialStep Before(params Action<bool>[] before)
		{
			BeforeFunc = BeforeFunc.Compound(before);
			return this;
		}

		public TutorialStep After(params Action<bool>[] after)
		{
			AfterFunc = AfterFunc.Compound(after);
			return this;
		}

		/// <summary>
		/// Before(true) shows the indicator at x, y and After(true) hides it. The false calls made
		/// on stepping back do the reverse: they hide it when leaving this step and show it again
		/// when returning to it.
		/// </summary>
		public TutorialStep FloorIndicatorAt(int x, int y)
		{
			return this.Before(ShowFloorIndicator(x, y, true))
				.After(ShowFloorIndicator(x, y, false));
		}

		private static Action<bool> ShowFloorIndicator(int x, int y, bool fwd)
		{
			return (bool f) =>
			{
				if (f == fwd) FloorIndicator.Instance.EnableAt(x, y);
				else FloorIndicator.Instance.Disable();
			};
		}

		public TutorialStep NoInputs()
		{
			AllowedInputs = new int[] { };
			return this;
		}

		public TutorialStep WithAllowedInputs(params int[] inputs)
		{
			AllowedInputs = inputs;
			return this;
		}

		public TutorialStep WithBlockedInputs(params int[] inputs)
		{
			BlockedInputs = inputs;
			return this;
		}

		public virtual bool PerformCheck()
		{
			return false;
		}
	}

	public class FunctionStep : TutorialStep
	{
		private Func<bool> Check;

		public FunctionStep(Func<bool> check, string text, bool reversible = false) : this(check, text, text, reversible)
		{

		}

		public FunctionStep(Func<bool> check, int textId, bool reversible = false) : this(check, GameModel.LocTut(textId), reversible)
		{

		}

		public FunctionStep(Func<bool> check, int controllerTextId, int mouseTextId, bool reversible = false) : this(check, GameModel.LocTut(controllerTextId), GameModel.LocTut(mouseTextId), reversible)
		{
		}

		public FunctionStep(Func<bool> check, string controllerText, string mouseText, bool reversible = false) : base(controllerText, mouseText, reversible)
		{
			Check = check;
		}

		public override bool PerformCheck()
		{
			return Check();
		}
	}

	public class MoveWorldCursorStep : TutorialStep
	{
		private int xDelta;
		private int yDelta;
		private int startX;
		private int startY;

		public MoveWorldCursorStep(string text, int xDelta, int yDelta) : base(text)
		{
			this.xDelta = xDelta;
			this.yDelta = yDelta;
		}

		/// <summary>
		/// Passes only when the cursor moved by exactly xDelta, yDelta since the previous call,
		/// because the start is reset on every call; the first call compares against 0, 0. For
		/// example, with xDelta 1, a cursor at 4 and then 5 on consecutive checks gives true.
		/// </summary>
		public override bool PerformCheck()
		{
			var result = Blackboard.LayoutCursorX - startX == xDelta && Blackboard.LayoutCursorY - startY == yDelta;
			startX = Blackboard.LayoutCursorX;
			startY = Blackboard.LayoutCursorY;
			return result;
		}
	}

	public class NopStep : TutorialStep
	{
		public NopStep() : base("")
		{
		}

		/// <summary>
		/// Always passes, so the section moves past this step on its next check.
		/// </summary>
		public override bool PerformCheck()
		{
			return true;
		}
	}

}
