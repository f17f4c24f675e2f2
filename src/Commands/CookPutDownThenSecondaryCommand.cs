using GameCore.Core;
using GameCore.Models.Audio;
using UnityEngine;

namespace GameCore.Commands
{
    /// <summary>
    /// A put-down that tries a secondary action at the drop spot right away.
    /// </summary>
    public class CookPutDownThenSecondaryCommand : CookPutDownCommand
    {
        private CookCommand wrapped;

        /// <summary>
        /// On undo, the recorded secondary action is reverted before the put-down itself reverses,
        /// the opposite order to forward.
        /// </summary>
        public override void Enter(CookObject cookObject, bool forward, RotationOverride rotationOverride = null)
        {
            if (!forward)
            {
                wrapped?.Enter(cookObject, false);
                wrapped?.Exit(cookObject, false);
            }

            base.Enter(cookObject, forward, rotationOverride);
        }

        public override void Exit(CookObject cookObject, bool forward)
        {
            base.Exit(cookObject, forward);

            // The follow-up runs only when valid, and only then is it recorded, so undo skips it
            // when it never happened. A redo reuses the recorded follow-up, which swaps back the
            // ingredients it made before instead of building new ones.
            if (forward)
            {
                var follow = wrapped ?? new CookSecondaryActionCommand {OperatesOnSameTile = OperatesOnSameTile};
                wrapped = null;
                if (follow.IsValidNow(cookObject))
                {
                    wrapped = follow;
                    follow.Enter(cookObject, true);
                    follow.Exit(cookObject, true);
                }
            }
        }
    }
}
