/*
 * A command whose Enter and Lerp do nothing, standing for an empty step; its icon prefab is read
 * from Settings.Instance, not the passed settings.
 */
using CookGame.Scripts.Cook;
using CookGame.Scripts.Misc;
using GameCore.Commands;
using GameCore.Core;
using UnityEngine;

namespace GameCore.Commands
{
    public class NopCommand : CookCommand
    {
        public override void Enter(CookObject cookObject, bool forward, RotationOverride rotationOverride = null) { }
        public override void Lerp(CookObject cookObject, float lerp) { }

        public override GameObject GetTimelineIconPrefab(Settings settings)
        {
            return Settings.Instance.ActionIconEmptyPrefab;
        }
    }
}
