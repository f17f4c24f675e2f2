/*
 * Hands the ready item the bot holds to a consumer that wants that kind of item, as a reversible
 * step. Enter looks up the consumer and its wanted definition on every pass. On undo it first
 * brings the item back from the graveyard. Lerp slides the item toward the consumer. Exit removes
 * the item or returns it to the bot, and publishes a sell event whose flag tells a sale from its
 * undo.
 */
using System.Linq;
using CookGame.Scripts.Cook;
using CookGame.Scripts.Misc;
using GameCore.Core;
using GameCore.Events;
using GameCore.Models.Audio;
using UnityEngine;

namespace GameCore.Commands
{
    public class CookSellCommand : CookCommand
    {
        private CookDef cookDef;
        private CookObject child;

        private Vector3 start;
        private Vector3 end;

        /// <summary>
        /// The consumer is reassigned by every Enter call. The local of the same name in IsValidNow
        /// is a separate variable.
        /// </summary>
        public CookObject consumer;

        public override string ToString()
        {
            return "Sell";
        }

        public override bool IsValidNow(CookObject cookObject, RotationOverride rotationOverride = null)
        {
            var list = ApplicableCookObjects(cookObject, rotationOverride);

            // Only the first applicable consumer is considered. Its ExtraCookDef is the kind of
            // item it accepts.
            var consumer = list.FirstOrDefault(x => x.CookDef.IsConsumer);
            if (consumer == null)
                return false;
            var cookDef = consumer.ExtraCookDef;

            // The bot must hold an item that has no cycles left to run.
            if (cookObject.Child == null || cookObject.Child.CyclesUntilReady > 0)
                return false;

            var childDef = cookObject.Child.CookDef;

            return cookDef == childDef;
        }

        public override void Enter(CookObject cookObject, bool forward, RotationOverride rotationOverride = null)
        {
            var list = ApplicableCookObjects(cookObject, rotationOverride);

            // Looked up again in both directions, so the event reports the consumer's current
            // wanted definition.
            consumer = list.FirstOrDefault(x => x.CookDef.IsConsumer);
            cookDef = consumer.ExtraCookDef;

            if (forward)
            {
                Sounds.Play(CynerioSfx.Sell, cookObject);

                // Cached once, so a redo sells the same item.
                if (child == null)
                    child = cookObject.Child;

                consumer.UsedThisTurn = true;
            }
            else
            {
                // Undo restores the sold item before animating it back from the consumer to the
                // bot.
                child.FromGraveyard();
            }

            start = cookObject.PositionForChild();
            end = consumer.PositionForChild();
        }

        public override void Exit(CookObject cookObject, bool forward)
        {
            base.Exit(cookObject, forward);

            if (forward)
            {
                child.ToGraveyard();
                // The true flag marks a sale. The undo path publishes false for the same
                // definition.
                RedBus.DirectPublish(new CookItemSellEvent(cookDef, true));
            }
            else
            {
                child.Parent = cookObject;
                RedBus.DirectPublish(new CookItemSellEvent(cookDef, false));
            }
        }

        public override GameObject GetTimelineIconPrefab(Settings settings)
        {
            return settings.ActionIconSellPrefab;
        }

        public override void Lerp(CookObject cookObject, float lerp)
        {
            child.position = Vector3.Lerp(start, end, lerp);
        }
    }
}
