/*
 * Wraps whichever candidate command from the subclass is valid when a step is entered forward.
 * Enter, Lerp, Exit and RespondsToForward are passed on to that command. Each forward choice is
 * pushed onto a history list in Exit, and a backward Enter pops the latest entry, so backward
 * steps replay the same commands in reverse order. Forward and backward steps must therefore pair
 * up. The timeline icon shows the definition of the object that was bumped against.
 */
using System.Collections.Generic;
using System.Linq;
using CookGame.Scripts.Cook;
using CookGame.Scripts.Misc;
using CookGame.Scripts.UI;
using GameCore.Core;
using GameCore.Models.PowerBar;
using UnityEngine;
using UnityEngine.UI;

namespace GameCore.Commands
{
    public abstract class GenericCookCommand : CookCommand
    {
        private CookCommand wrapped;
        private List<CookCommand> previouslyWrapped = new List<CookCommand>();
        public CookObject BumpedAgainst;

        protected abstract CookCommand[] PossibleCookCommands();

        protected GenericCookCommand(CookObject bumpedAgainst)
        {
            BumpedAgainst = bumpedAgainst;
        }

        public override void Enter(CookObject cookObject, bool forward, RotationOverride rotationOverride = null)
        {
            if (forward)
            {
                // The first candidate whose IsValidNow passes is chosen, so array order in
                // PossibleCookCommands sets priority. If none is valid, wrapped stays null and
                // every delegated call does nothing.
                wrapped = PossibleCookCommands().FirstOrDefault(x => x.IsValidNow(cookObject));
            }
            else
            {
                // Last() throws on an empty list, so a backward Enter needs an earlier forward
                // Exit. An entry pushed as null comes back as null and is skipped by the
                // null-conditional calls.
                wrapped = previouslyWrapped.Last();
                previouslyWrapped.RemoveAt(previouslyWrapped.Count - 1);
            }
            wrapped?.Enter(cookObject, forward);
        }

        public override void Lerp(CookObject cookObject, float lerp)
        {
            wrapped?.Lerp(cookObject, lerp);
        }

        public override void Exit(CookObject cookObject, bool forward)
        {
            base.Exit(cookObject, forward);
            wrapped?.Exit(cookObject, forward);
            // Pushed even when null, so the history depth always matches the number of forward
            // Exits.
            if (forward) previouslyWrapped.Add(wrapped);
            wrapped = null;
        }

        /// <summary>
        /// Only the current choice is cleared; the history used for backward steps is kept.
        /// </summary>
        public override void Reset()
        {
            wrapped = null;
        }

        public override void AdjustTimelineItem(GameObject icon)
        {
            base.AdjustTimelineItem(icon);
            var image = icon.transform.Find("NoTintStationImage").GetComponent<RawImage>();
            var shouldShow = image != null && BumpedAgainst != null;
            if (shouldShow)
            {
                // ExtraCookDef, when set, takes precedence over CookDef for both texture and tint.
                var def = BumpedAgainst.ExtraCookDef ?? BumpedAgainst.CookDef;
                image.texture = def.Icon;
                image.color = def.IconTint;
            }
            // The station image is hidden whenever there is no bumped-against object.
            image.enabled = shouldShow;
        }

        public override GameObject GetTimelineIconPrefab(Settings settings)
        {
            return Settings.Instance.ActionIconGenericPrefab;
        }

        public override Texture GetTimelineIcon(Settings settings)
        {
            return settings.TimelineIcons.TimelineIconGeneric;
        }

        public override bool RespondsToForward() => wrapped?.RespondsToForward() ?? false;
    }
}
