/*
 * Holds the data for one thing as a Unity asset: its identity and display fields, numeric limits,
 * a set of independent role flags, and three read-only properties derived from them.
 */
using CookGame.Scripts.Misc;
using UnityEngine;

namespace CookGame.Scripts.Cook
{
    /// <summary>
    /// Definition of a placeable or holdable thing; its name is the key in saves.
    /// </summary>
    public class CookDef : ScriptableObject
    {
        public string DisplayName;
        public Texture Icon;
        public Color IconTint = Color.white;
        public GameObject Prefab;
        public int Index;
        public CookEntityType CookEntityType;
        public SpecialCookDefType SpecialType;
        public CookDef DependsOn;

        public int MaxBatteryLevel;
        public int MaxFreshness;
        public int OvercookFactor;
        public int MaxObjectHold;

        public bool CanBePickedUp;
        public bool CanRotate;
        public bool IsBot;
        public bool IsProducer;
        public bool IsConsumer;
        public bool IsTable;
        public bool IsFixedTable;
        public bool IsConveyorBelt;
        public bool IsCharger;
        public bool IsTeleport;
        public bool IsDemakeStation;
        public bool IsFridge;
        public bool IsSwap;
        public bool IsGarbageStation;
        public bool IsPushStation;
        public bool IsFurniture;

        /// <summary>
        /// These properties are computed on each read, so a change to CookEntityType, the flags or
        /// MaxObjectHold shows at once. For example, MaxObjectHold of 0 or less makes CanHoldObject
        /// false, and IsProducer alone makes HasExtraCookDef true.
        /// </summary>
        public bool HasCookEntity => CookEntityType != CookEntityType.None;
        public bool HasExtraCookDef => IsProducer || IsConsumer;
        public bool CanHoldObject => MaxObjectHold > 0;
    }
}
