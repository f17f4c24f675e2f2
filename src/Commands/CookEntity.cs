/*
 * Entity that owns a program of commands for one cook object. It maps an ever-growing step index
 * onto the program, so steps past the end repeat from LoopStart onward. An entity can link to a
 * source entity. Adds, inserts, removals and loop-start changes on the source are then mirrored
 * into its link targets as generated copies. Version is incremented on most edits. The entity also
 * records a start pose to reset to, pads every program with generated waits to a common length,
 * and plays bump tweens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CookGame.Scripts.Cook;
using CookGame.Scripts.Misc;
using DG.Tweening;
using GameCore.Core;
using GameCore.Extensions;
using UnityEngine;
using IEnumerableExtensions = CookGame.Scripts.Misc.IEnumerableExtensions;
using ListExtensions = CookGame.Scripts.Misc.ListExtensions;

namespace GameCore.Commands {
  public class CookEntity {
    /// <summary>
    /// Raw loop start. The LoopStart getter clamps it into the command range and stores the result.
    /// </summary>
    private int loopStart;
    public string Id { get; set; }
    public CookObject CookObject { get; set; }
    public int Version { get; set; }
    public LinkInfo LinkInfo = new LinkInfo();

    private Vector3 StartPosition;
    private Quaternion StartRotation;

    /// <summary>
    /// Entities linked to this one. Their programs mirror ours index for index.
    /// </summary>
    private List<CookEntity> LinkTargets = new List<CookEntity>();
    private CookEntity linkedTo;

    /// <summary>
    /// The kind of bot is read from the def's name string.
    /// </summary>
    public bool IsRailBot => CookObject.CookDef.name == "BotRail";
    public bool IsDroneBot => CookObject.CookDef.name == "BotDrone";
    public bool IsRegularBot => CookObject.CookDef.name == "BotRegular";

    protected List<CookCommand> InternalCommands = new List<CookCommand>();
    private Tween bumpTween;

    public CookEntity() {
      Id = Guid.NewGuid().ToString();
    }

    public CookEntity LinkedTo {
      get => linkedTo;
      // Setting a new link first unregisters from the old source, then replaces our commands with
      // generated copies of the source's and adopts its loop start, and relinks our own link
      // targets so they mirror the new commands; clearing the link keeps the copies but marks them
      // as user-owned again.
      set {
        if (linkedTo != null) linkedTo.UnregisterLinkTarget(this);
        linkedTo = value;

        if (linkedTo != null) {
          linkedTo.RegisterLinkTarget(this);

          InternalCommands.Clear();
          LinkedTo.Commands.Each(x => AddCommand(x, true));

          loopStart = LinkedTo.loopStart;
          // Reassigning each target to this entity rebuilds its copies from our new commands.
          // ToList snapshots the list, because that setter unregisters and re-registers the target
          // and so changes LinkTargets. Commands that the targets received during the copy above
          // are cleared by that rebuild.
          LinkTargets.ToList().Each(x => x.LinkedTo = this);
        } else {
          InternalCommands.Each(x => x.Generated = false);
        }

        Version++;
      }
    }

    private void AdjustToLength(int length) {
      // Length is counted from LoopStart. Example: 6 commands with loop start 2 have length 4. A
      // target length of 6 appends two generated waits, and a target length of 3 trims at index 5.
      int ourActualLength = InternalCommands.Count - LoopStart;
      if (length < ourActualLength) InternalCommands.RemoveFrom(LoopStart + length);
      else {
        for (int i = 0; i < length - ourActualLength; i++)
          InternalCommands.Add(new CookWaitCommand().MakeGenerated(true));
      }

      Version++;
    }

    public int PureProgramLength() {
      // Trailing generated waits count as padding and are excluded, as is the prefix before
      // LoopStart. Example: [M, L, gW, gW] with loop start 1 gives 4 - 2 - 1 = 1.
      int generatedWaits = 0;
      for (int i = InternalCommands.Count - 1; i >= 0; i--) {
        if (InternalCommands[i].IsGeneratedWait) {
          generatedWaits++;
        } else {
          break;
        }
      }

      return InternalCommands.Count - generatedWaits - LoopStart;
    }

    public void RegisterLinkTarget(CookEntity target) {
      LinkTargets.Add(target);
    }

    public void UnregisterLinkTarget(CookEntity target) {
      LinkTargets.Remove(target);
    }

    public bool IsLinked => LinkedTo != null;

    public virtual bool IsProgrammable() {
      return true;
    }

    public virtual bool IsMovable() {
      return true;
    }

    public bool ShowOnTimeline() {
      return IsProgrammable() && CookObject.CookDef.IsBot;
    }

    public bool AllowsChildPickup() {
      return true;
    }

    /// <summary>
    /// Linked entities store a duplicate rather than the source's instance, so per-command playback
    /// state is not shared; the same command is then forwarded, marked generated, to our own link
    /// targets.
    /// </summary>
    public void AddCommand(CookCommand command, bool forceGenerated = false) {
      if (LinkedTo != null)
        command = command.Duplicate(LinkInfo);

      if (forceGenerated) command.Generated = true;
      InternalCommands.Add(command);

      LinkTargets.Each(x => x.AddCommand(command, true));
      Version++;
    }

    public void InsertCommand(CookCommand command, int index, bool forceGenerated = false) {
      if (LinkedTo != null)
        command = command.Duplicate(LinkInfo);

      if (forceGenerated) command.Generated = true;
      InternalCommands.Insert(index, command);

      // Targets insert at the same index, which only stays correct while their programs match ours
      // position for position.
      LinkTargets.Each(x => x.InsertCommand(command, index, true));
      Version++;
    }

    public void RemoveAt(int index) {
      InternalCommands.RemoveAt(index);

      LinkTargets.Each(x => x.RemoveAt(index));
      Version++;
    }

    public CookCommand SafeCommandAt(int index) {
      // Only the upper bound is checked; a negative index still throws.
      return index < InternalCommands.Count ? InternalCommands[index] : null;
    }

    public CookCommand CommandAt(int index) {
      return InternalCommands[index];
    }

    public bool AnyCommands() => InternalCommands.Any();
    public CookCommand LastOrDefault() => InternalCommands.LastOrDefault();

    public int CommandCount => InternalCommands.Count;
    public IEnumerable<CookCommand> Commands => InternalCommands;

    /// <summary>
    /// The number is the current count of bot objects, padded to five digits. Example: 3 bots and
    /// suffix "A" give Bot_00003_A.
    /// </summary>
    public static string NextProgrammableName(string suffix) =>
        $"Bot_{CookObjects.Count(x => x.CookDef.IsBot):D5}_{suffix}";

    public static string NextTeleportName() =>
        $"Teleport_{CookObjects.Count(x => x.CookDef.IsTeleport):D5}";

    public int LoopStart {
      get {
        // Clamping on every read means a loop start beyond a shortened program snaps to the last
        // command, and an empty program reads 0.
        loopStart = InternalCommands.Empty() ? 0 : Mathf.Clamp(loopStart, 0, InternalCommands.Count - 1);
        return loopStart;
      }
      set {
        loopStart = value;
        // Targets receive the value read back through the getter, which is the clamped value
        // rather than the raw one.
        LinkTargets.Each(x => x.LoopStart = LoopStart);
      }
    }

    public PathNode GetStartNode() {
      return new PathNode(Mathf.RoundToInt(StartPosition.x),
          Mathf.RoundToInt(StartPosition.z),
          StartRotation.GetDirection());
    }

    public PathNode GetEndNode() {
      return new PathNode(Mathf.RoundToInt(CookObject.position.x),
          Mathf.RoundToInt(CookObject.position.z),
          CookObject.rotationIncludingParent.GetDirection());
    }

    /// <summary>
    /// Indices below the total map to themselves, and later indices wrap over the looped tail only.
    /// Example: with total 5 and loop start 2, indices 0 to 4 stay as they are, 5 maps to (5-2)%3+2
    /// = 2, 6 maps to 3, and 8 maps to 2. A loop start of 0, or one equal to the total, gives plain
    /// modulo.
    /// </summary>
    public static int ShiftIndex(int cmdIndex, int shiftCount, int totalCount) {
      return (int) ShiftIndex((float) cmdIndex, shiftCount, totalCount);
    }

    private static float ShiftIndex(float cmdIndex, int shiftCount, int totalCount) {
      if (totalCount <= 0) return 0;
      if (shiftCount == 0 || cmdIndex < totalCount || totalCount == shiftCount) return cmdIndex % totalCount;
      return ((cmdIndex - shiftCount) % (totalCount - shiftCount)) + shiftCount;
    }

    public virtual CookCommand CommandFor(int cmdIndex) {
      if (InternalCommands.Empty()) return null;

      int shiftedIndex = ShiftIndex(cmdIndex, LoopStart, InternalCommands.Count);
      // A negative cmdIndex leaves a negative remainder and ends up here.
      if (shiftedIndex < 0 || shiftedIndex >= InternalCommands.Count) {
        Debug.LogError($"Invalid shift index: {shiftedIndex}/{cmdIndex}/{InternalCommands.Count} for {LoopStart}");
        return null;
      }

      return InternalCommands[shiftedIndex];
    }

    public float IndexFor(float cmdIndex) {
      float shiftedIndex = ShiftIndex(cmdIndex, LoopStart, InternalCommands.Count);
      // An index exactly at the end stays at Count instead of wrapping to LoopStart; for example,
      // 5 with 5 commands stays 5.
      if (cmdIndex == InternalCommands.Count) shiftedIndex = InternalCommands.Count;
      return shiftedIndex;
    }

    public void RecordStartInfo() {
      if (CookObject == null) return;
      StartPosition = CookObject.position;
      StartRotation = CookObject.rotation;
    }

    public void Bump() {
      // Completing any running bump first puts the object back where that bump started, so the new
      // bump starts from the resting position.
      FinalizeBump();

      // The object moves out along its facing by the amplitude and back again (two yoyo loops),
      // and the handle is cleared when it finishes.
      bumpTween = DOTween.To(() => CookObject.position, x => CookObject.position = x,
          CookObject.position + CookObject.Direction.ToVector3() * Settings.Instance.BumpTweenAmplitude,
          Settings.Instance.BumpTweenDuration)
        .SetEase(Settings.Instance.BumpTweenEase).SetLoops(2, LoopType.Yoyo)
        .OnComplete(() => bumpTween = null);
    }

    public void FinalizeBump() {
      bumpTween?.Kill(true);
      bumpTween = null;
    }

    public void ResetToStart() {
      if (CookObject == null || CookObject.IsDestroyed) return;

      // The bump is finished before the pose is restored, so the tween cannot write a position
      // after the reset.
      FinalizeBump();
      CookObject.position = StartPosition;
      CookObject.rotation = StartRotation;
      InternalCommands.Each(x => x.Reset());
      CookObject.BatteryLevel = CookObject.CookDef.MaxBatteryLevel;
      if (CookObject.CookDef.DependsOn != null) {
        // The position is saved and reapplied around the re-parenting. The new parent is the
        // object on the same tile whose def is DependsOn, or null if there is none.
        Vector3 pos = CookObject.position;
        CookObject.Parent = CookObjects.OnSameTile(CookObject).FirstOrDefault(x => x.CookDef == CookObject.CookDef.DependsOn);
        CookObject.position = pos;
      }
    }

    public static void UpdateBotNumbers() {
      CookObjects.OrderedProgrammables().EachWithIndex((x, i) => x.CookObject.UpdateBotNumber(i));
    }

    public void PopulateIconsForGenericActions() {
      // The current pose becomes the start info. Each command is then dry-run in order from there:
      // generic commands first learn the obstacle they would bump (on the same tile for drone
      // generics, in front otherwise), and forward-responding commands are applied. Finally the
      // pose, the command state and the battery are restored.
      RecordStartInfo();

      foreach (CookCommand x in InternalCommands) {
        if (x is DroneGenericCommand)
          ((GenericCookCommand) x).BumpedAgainst = CookObjects.ObstacleOnSameTile(CookObject);
        else if (x is GenericCookCommand)
          ((GenericCookCommand) x).BumpedAgainst = CookObjects.ObstacleInFrontOf(CookObject);
        if (x.RespondsToForward()) x.Forward(CookObject);
      }

      ResetToStart();
    }

    public void ReplaceCommands(IEnumerable<CookCommand> newCommands) {
      // This is not mirrored to link targets. LoopStart is re-clamped on its next read.
      InternalCommands.Clear();
      InternalCommands.AddRange(newCommands);
      Version++;
    }

    //this is our hacky solution for solutions where the last command in the program
    //is a large move.  The easiest fix by far is to not have the last command be
    //a big move, so every program is padded with waits to the same length.
    public static void AutoPadWithWaits() {
      // Each programmable is adjusted to the longest pure length, measured from its own loop
      // start. Trailing padding is excluded from that length, so repeated calls neither grow
      // programs nor trim real commands.
      if (CookObjects.Programmables().Empty()) return;

      int desiredLength = CookObjects.Programmables().Max(x => x.PureProgramLength());
      CookObjects.Programmables().Each(x => x.AdjustToLength(desiredLength));
    }
  }
}
