/*
 * Static helpers that read game state on Unity's main thread through NNTestRunner and compare it
 * with NUnit assertions. Callers on the test thread use FromMainThread and OnMainThread to reach
 * game objects, and the cursor and bot queries return values that FluentNoodles and NNTest use to
 * plan input moves.
 */
using System.Linq;
using CookGame.Scripts.Misc;
using GameCore.Core;
using GameCore.Phases;
using GameCore.UI;
using NUnit.Framework;
using UnityEngine;
using Assert = NUnit.Framework.Assert;

namespace GameCore.Tests.Misc {
  public static class NNAssert {

    // Input
    
    public static T FromMainThread<T>(System.Func<T> toExecute) {
      return NNTestRunner.Instance.FromMainThread(toExecute);
    }

    public static void OnMainThread(System.Action toExecute) {
      NNTestRunner.Instance.OnMainThread(toExecute);
    }

    // Assertions
    
    public static void AssertMenuVisible(bool visible) {
      Assert.AreEqual(visible,
        FromMainThread(() => GameMain.Find<LayoutPhase>().MenuVisible));
    }

    public static void AssertMenuIndex(int x, int y) {
      Assert.AreEqual(new TilePosition(x, y),
        FromMainThread(() => GameMain.Find<LayoutPhase>().MenuCursorPosition));
    }

    /// <summary>
    /// Compares against the world cursor tile, taken from the LayoutPhase view marker position.
    /// </summary>
    public static void AssertWorldCursorAt(int cursorX, int cursorZ) {
      Assert.AreEqual(new TilePosition(cursorX, cursorZ),
        CursorTilePosition());
    }

    public static int DisplayedStatsCycles() {
      return FromMainThread(() => GameMain.Find<DisplayStats>().DisplayedCycles).AsInt();
    }

    public static int DisplayedStatsProgramSize() {
      return FromMainThread(() => GameMain.Find<DisplayStats>().DisplayedProgramSize).AsInt();
    }

    public static TilePosition CursorTilePosition() {
      return new TilePosition(CurrentCursorPosition());
    }

    /// <summary>
    /// The marker position is in world units; callers round x and z to get tile coordinates.
    /// </summary>
    public static Vector3 CurrentCursorPosition() {
      return NNTestRunner.Instance.FromMainThread(() => GameMain.Instance.ViewMarkerFor("LayoutPhase")
        .transform.position
      );
    }
    
    /// <summary>
    /// botIndex counts from zero into AllProgrammablesOrdered; an index past the end makes First
    /// throw inside the main-thread call.
    /// </summary>
    public static TilePosition CookObjectTilePositionCurrent(int botIndex) {
      return FromMainThread(() => {
        var cookObjects = CookObjects.AllProgrammablesOrdered();
        return cookObjects.Skip(botIndex).First().CookObject.TilePositionCurrent;
      });
    }
  }
}
