/*
 * Does nothing but play the wait sound and show the wait icon on the timeline. Lerp has nothing to
 * animate.
 */
using CookGame.Scripts.Misc;
using GameCore.Core;
using GameCore.Models.Audio;
using UnityEngine;

namespace GameCore.Commands
{
    public class CookWaitCommand : CookCommand
    {
        public override string ToString()
        {
            return "Wait";
        }

        public override void Enter(CookObject cookObject, bool forward, RotationOverride rotationOverride = null)
        {
            // Enter ignores forward, so undoing a wait plays the sound as well.
            Sounds.Play(CynerioSfx.Wait, cookObject);
        }

        public override void Lerp(CookObject cookObject, float lerp)
        {
        }

        public override GameObject GetTimelineIconPrefab(Settings settings)
        {
            return settings.ActionIconWaitPrefab;
        }
    }
}
