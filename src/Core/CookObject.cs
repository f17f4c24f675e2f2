/*
 * Models one object on the grid and its place in a vertical stack, where each object has at most
 * one parent beneath it and one child on top. Moving or rotating an object carries its child
 * along. The Parent setter keeps both ends of that link in step, rebases the rotation and
 * reparents the view transform. Show, Hide and OnDestroy add the object to the CookObjects
 * registry or remove it. Recipe cycles, freshness and battery counters update the view, and some
 * changes publish events on RedBus.
 */
using System;
using System.Linq;
using CookGame.Scripts.Cook;
using CookGame.Scripts.Misc;
using GameCore.Commands;
using GameCore.Events;
using GameCore.Extensions;
using GameCore.Models.Audio;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace GameCore.Core
{
    public class CookObject
    {
        /// <summary>
        /// May be null; BatteryLevel, ExpireFood, the cycle counters, UpdateBotNumber and Entity
        /// creation use it without a check, so they need a view.
        /// </summary>
        readonly ICookObjectView View;
        /// <summary>
        /// Links saved by ToGraveyard so that FromGraveyard can rebuild the stack; each ToGraveyard
        /// call overwrites them.
        /// </summary>
        CookObject graveyardParent, graveyardChild;

        /// <summary>
        /// Rotation relative to the parent; rotationIncludingParent multiplies in the whole parent
        /// chain.
        /// </summary>
        Quaternion internalRotation = Quaternion.identity;

        public int CyclesDoneThisTurn, Freshness;
        public CookDef ExtraCookDef;
        public bool CyclesFromManual, CyclesFromAuto;
        CookEntity cookEntity;
        bool usedThisTurn;
        CookObject parent, child;
        int batteryLevel;
        Vector3 internalPosition;
        public string Name;
        int cyclesUntilReady;
        bool isFixed;

        /// <summary>
        /// BatteryLevel is left at 0 when the definition has no battery, and Freshness starts full.
        /// </summary>
        public CookObject(CookDef cookDef, ICookObjectView view)
        {
            CookDef = cookDef;
            View = view;
            if (CookDef.MaxBatteryLevel > 0)
                BatteryLevel = CookDef.MaxBatteryLevel;
            Freshness = CookDef.MaxFreshness;
        }

        public CookDef CookDef { get; private set; }

        public bool IsFixed
        {
            get => isFixed;
            set
            {
                // The icon is added only when the flag turns on, not when it is cleared or set again.
                if (value && !isFixed)
                    AddFixedIcon();
                isFixed = value;
            }
        }

        /// <summary>
        /// The child goes first: its own detach clears this object's child slot. Only then does
        /// this object hide and leave its parent.
        /// </summary>
        public void ToGraveyard()
        {
            graveyardParent = Parent;
            graveyardChild = Child;
            graveyardChild?.ToGraveyard();

            Hide();
            Parent = null;
        }

        /// <summary>
        /// Runs in reverse order: this object rejoins its saved parent first, then the child
        /// reattaches to it through the child's own saved link.
        /// </summary>
        public void FromGraveyard()
        {
            Show();
            Parent = graveyardParent;
            graveyardChild?.FromGraveyard();
        }

        /// <summary>
        /// Nothing is added when the view has no Canvas below it or the object is a bot.
        /// </summary>
        void AddFixedIcon()
        {
            var canvas = View.GetGameObject().transform.GetComponentInChildren<Canvas>();
            if (canvas != null && !CookDef.IsBot)
                Object.Instantiate(Settings.Instance.NonMovableIndicator, canvas.transform);
        }

        public int CyclesUntilReady
        {
            get => cyclesUntilReady;
            // Every assignment plays a sound, undo steps included: the finish sound at 0 and the
            // other sound for any other value.
            set
            {
                cyclesUntilReady = value;
                if (cyclesUntilReady == 0)
                    Sounds.Play(CynerioSfx.RecipeFinishAll, this);
                else
                    Sounds.Play(CynerioSfx.RecipeManualSecondary, this);
            }
        }

        public override string ToString()
        {
            return Name;
        }

        public bool IsProgrammable => Entity != null && Entity.IsProgrammable();

        /// <summary>
        /// Uses the rotation including parents, so a bot on a rotated base faces the combined way.
        /// </summary>
        public BotDirection Direction => rotationIncludingParent.GetDirection();

        public string NameForUndo()
        {
            return CookDef.NameForUndo(ExtraCookDef);
        }

        /// <summary>
        /// Visibility and registry membership change together; Register appends without a duplicate
        /// check, so Show and Hide are expected to alternate.
        /// </summary>
        public void Hide()
        {
            CookObjects.UnRegister(this);
            View?.Hide();
        }

        public void Show()
        {
            View?.Show();
            CookObjects.Register(this);
        }

        public void DestroyView()
        {
            View?.DestroyView();
        }

        public Vector3 PositionForChild()
        {
            // Without a view, a child sits at this object's own position.
            return View?.PositionForChild() ?? position;
        }

        public void SetViewActive(bool active)
        {
            // After OnDestroy the view is left untouched.
            if (!IsDestroyed)
                View.TransformForTilePosition().gameObject.SetActive(active);
        }

        public Vector3 position
        {
            get => internalPosition;
            // Moves the child by the same delta, and the child's setter passes it on, so the whole
            // stack shifts. Example: moving from (0,0,0) to (1,0,0) takes a child at (0,1,0) to
            // (1,1,0).
            set
            {
                if (child != null) child.position += value - internalPosition;
                internalPosition = value;
            }
        }

        public CookEntity Entity
        {
            get
            {
                // Built on first read and cached; an object whose definition has no entity returns
                // null every time.
                if (cookEntity == null && CookDef.HasCookEntity)
                {
                    cookEntity = CreateCookEntity();
                    cookEntity.CookObject = this;
                }

                return cookEntity;
            }
        }

        public CookEntity AsProgrammable()
        {
            return Entity != null && Entity.IsProgrammable() ? Entity : null;
        }

        private CookEntity CreateCookEntity()
        {
            return new CookEntityFactory().Build(CookDef.CookEntityType, View.GetGameObject());
        }

        /// <summary>
        /// False with nothing on top. Without an entity, the answer passes down the parent chain
        /// and a root allows it; otherwise the entity decides.
        /// </summary>
        public bool AllowsChildPickup()
        {
            if (Child == null)
                return false;

            if (Entity == null)
                return Parent == null || Parent.AllowsChildPickup();

            return Entity.AllowsChildPickup();
        }

        public RawImage[] GetRawImagesForIcon()
        {
            return View.GetRawImagesForIcon();
        }

        public Quaternion rotationIncludingParent =>
            parent != null ? parent.rotationIncludingParent * internalRotation : internalRotation;

        public Quaternion rotation
        {
            get => internalRotation;
            set
            {
                // Turns the child's offset around this object by undoing the old rotation and
                // applying the new one. Example: offset (1,0,0), going from identity to 90° about
                // Y, becomes (0,0,-1).
                if (child != null)
                {
                    var diff = child.position - position;
                    var inverseRot = Quaternion.Inverse(internalRotation);
                    var updatedRelativeDiff = value * (inverseRot * diff);
                    child.position = position + updatedRelativeDiff;
                }

                internalRotation = value;
                if (View != null) View.UpdateFromModel();
            }
        }

        public Vector3 forward => rotation * Vector3.forward;

        public int BatteryLevel
        {
            get => batteryLevel;
            set
            {
                // Capped at the maximum but not floored: with a maximum of 5, setting 7 stores 5.
                // Every set to a negative value publishes BatteryDepletedEvent.
                batteryLevel = Math.Min(value, CookDef.MaxBatteryLevel);
                View.UpdateBatteryDisplay();
                if (batteryLevel < 0)
                    RedBus.DirectPublish(new BatteryDepletedEvent());
            }
        }

        public void UpdateBotNumber(int botIndex)
        {
            if (!CookDef.IsBot) return;
            // The display is one-based: index 0 shows 1.
            View.UpdateBotNumber(botIndex + 1);
        }

        /// <summary>
        /// An object without a view counts as active.
        /// </summary>
        public bool Active => View?.ActiveInHierarchy() ?? true;

        public TilePosition TilePositionCurrent => new TilePosition(this, false);
        public TilePosition TilePositionForward => new TilePosition(this, true);

        public TilePosition TilePositionWithRotation(RotationOverride rotationOverride)
        {
            // With an override, the direction comes from this object's own rotation times the
            // override, without the parent rotation.
            if (rotationOverride == null)
                return TilePositionForward;

            var direction = (rotation * rotationOverride.rotation).GetDirection();
            return new TilePosition(TilePositionCurrent, direction);
        }

        /// <summary>
        /// Detaching first clears the parent's child slot, but this object keeps its own child
        /// link, so the cascade reaches the rest of the stack.
        /// </summary>
        public void OnDestroy()
        {
            IsDestroyed = true;
            Parent = null;
            CookObjects.UnRegister(this);
            child?.OnDestroy();
        }

        public bool IsDestroyed { get; private set; }

        public void ExpireFood()
        {
            // Items without a freshness limit never expire.
            if (CookDef.MaxFreshness <= 0)
                return;

            Freshness--;

            // Example: freshness 3 on a base with OvercookFactor 2 loses 1, then 2, and reaches 0.
            if (Parent != null)
            {
                Freshness -= Parent.CookDef.OvercookFactor;
            }

            View.UpdateCyclesAndFreshnessDisplay();

            // Reaching zero or below turns the item into garbage, so a step from 1 to -1 does too.
            if (Freshness <= 0)
            {
                // The definition is swapped for the garbage one and the icon images are redrawn;
                // Freshness keeps its value.
                var cookDef = Settings.Instance.GarbageCookDef;
                CookDef = cookDef;
                cookDef.PopulateIcon(View.GetRawImagesForIcon());
            }
        }

        /// <summary>
        /// Forward steps count only while ReadyForRecipeAdvance holds; backward steps skip that
        /// check, so a rewind always restores the count.
        /// </summary>
        public void IncrementCyclesDoneThisTurn(bool forward)
        {
            if (forward)
            {
                if (ReadyForRecipeAdvance())
                    CyclesDoneThisTurn++;
            }
            else
            {
                CyclesDoneThisTurn--;
            }
        }

        /// <summary>
        /// Same rule as IncrementCyclesDoneThisTurn: only a forward step depends on
        /// ReadyForRecipeAdvance.
        /// </summary>
        public void DecrementCyclesUntilReady(bool forward)
        {
            if (forward)
            {
                if (ReadyForRecipeAdvance())
                {
                    CyclesUntilReady--;
                    View.UpdateCyclesAndFreshnessDisplay();
                }
            }
            else
            {
                CyclesUntilReady++;
                View.UpdateCyclesAndFreshnessDisplay();
            }
        }

        public bool ReadyForRecipeAdvance()
        {
            // Advances only with cycles left, nothing stacked on top and something underneath.
            return CyclesUntilReady > 0 && Child == null && Parent != null;
        }

        public bool IsObstacle()
        {
            // Holders that are not bots, producers, consumers and chargers block a tile.
            return (CookDef.CanHoldObject && !CookDef.IsBot || CookDef.IsProducer || CookDef.IsConsumer) ||
                   CookDef.IsCharger;
        }

        public bool CanBePickedUpNow()
        {
            // Pickable only when the definition allows it, nothing is on top, the base is neither
            // consumer nor producer, and no cycles remain.
            return CookDef.CanBePickedUp && Child == null && ParentIsNotConsumerOrProducer() &&
                   !(CyclesUntilReady > 0);
        }

        public bool ParentIsNotConsumerOrProducer()
        {
            return parent == null || !parent.CookDef.IsConsumer && !parent.CookDef.IsProducer;
        }

        /// <summary>
        /// Counts this object and the pickable objects under it, stopping before the root, which is
        /// never counted. Example: table, A, B stacked; from B the count is 2.
        /// </summary>
        public int IngredientStackSize()
        {
            if (Child != null || !CookDef.CanBePickedUp)
                return 0;

            var ingredientStackSize = 0;
            var current = this;
            do
            {
                ingredientStackSize++;
                current = current.Parent;
            } while (current != null && current.Parent != null && current.CookDef.CanBePickedUp);

            return ingredientStackSize;
        }

        /// <summary>
        /// The nearest object from this one downward with a positive hold limit, or null.
        /// </summary>
        private CookObject ParentThatCanHold()
        {
            var parentOrSelf = this;
            while (parentOrSelf != null && !(parentOrSelf.CookDef.MaxObjectHold > 0))
                parentOrSelf = parentOrSelf.Parent;

            return parentOrSelf;
        }

        public bool CanAcceptChild()
        {
            if (Child != null)
                return false;

            var stackSize = IngredientStackSize();

            var parentThatCanHold = ParentThatCanHold();

            // Example: holder limit 2 with stack size 1 accepts, and size 2 refuses. With no
            // holder in the chain, nothing is accepted.
            return parentThatCanHold != null && stackSize < parentThatCanHold.CookDef.MaxObjectHold;
        }

        public bool UsedThisTurn
        {
            // Setting true while already true publishes DoubleUseEvent; the value then flows down
            // the parent chain, where each parent applies the same check.
            set
            {
                if (usedThisTurn && value) RedBus.DirectPublish(new DoubleUseEvent(this));
                usedThisTurn = value;
                if (Parent != null) Parent.UsedThisTurn = value;
            }
        }

        public CookObject Parent
        {
            get => parent;
            set
            {
                // Frees the old parent's child slot before the new link is made.
                if (parent != null)
                    parent.child = null;

                if (value != null && this != value.Child)
                    value.child = this;

                if (value != null)
                {
                    // Snaps onto the parent's child anchor, or onto its position when this object
                    // has no view; the move also carries this object's own child.
                    position = View == null ? value.position : value.PositionForChild();

                    // Keeps the rotation relative to the new parent by folding in the old parent's
                    // rotation and dividing out the new one. Example: local 0° under a 90° parent,
                    // moved onto another 90° parent, stays 0°.
                    if (parent != null)
                        internalRotation = Quaternion.Inverse(value.rotation) * parent.rotation * internalRotation;
                    else
                        internalRotation = Quaternion.Inverse(value.rotation) * internalRotation;

                    // Reparenting the view transform needs the new parent to have a view as well.
                    if (View != null)
                        View.TransformForTilePosition().parent = value.View.TransformForTilePosition();
                }

                // Setting null leaves position, rotation and the view transform as they were.
                parent = value;
                if (View != null) View.UpdateFromModel();
            }
        }

        public CookObject Child => child;

        public void UpdateCyclesAndFreshnessDisplay()
        {
            View?.UpdateCyclesAndFreshnessDisplay();
        }
    }
}
