/*
 * Creates entities from their type and converts commands to and from the single characters used in
 * saved programs. Digits 0 to 3 encode rail moves and 4 to 7 encode drone moves by direction.
 * Letters encode the other kinds, and the letter's case separates rotations with lerp (upper) from
 * instant ones (lower). Decoding falls back to a wait, with a logged error, for any letter it does
 * not recognise.
 */
using CookGame.Scripts.Cook;
using CookGame.Scripts.Misc;
using GameCore.Commands;
using GameCore.Core;
using GameCore.Extensions;
using UnityEngine;

namespace GameCore.Commands {
  public class CookEntityFactory {
    public CookEntity Build(CookEntityType cookEntityType, GameObject gameObject = null) {
      switch (cookEntityType) {
        case CookEntityType.Program:
        // These four types all share the base entity class.
        case CookEntityType.Enemy:
        case CookEntityType.Bot:
        case CookEntityType.Rail:
          return new CookEntity();

        case CookEntityType.Drone:
          return new DroneCookEntity();

        case CookEntityType.Teleport:
          return new Teleport();

        case CookEntityType.ConveyorBelt:
          // This branch needs a real gameObject; the default null fails inside the ConveyorBelt
          // constructor.
          return ConveyorBelt.Build(cookEntityType, gameObject);

        case CookEntityType.RecipeAutoMake:
        case CookEntityType.RecipeMaker:
          return new RecipeAutoMake();

        case CookEntityType.None:
          return null;

        default:
          return null;
      }
    }



    public char LetterForCommand(CookCommand cookCommand) {
      if (cookCommand is CookMoveOnRailCommand)
        return ((int) (cookCommand as CookMoveOnRailCommand).Direction).ToString()[0];

      // Type tests run in order, so any subtype must be tested before its base type to get its own
      // letter.
      if (cookCommand is DroneLiftCommand)
        return 'F';

      if (cookCommand is DroneGenericCommand)
        return 'D';

      if (cookCommand is DroneMoveCommand)
        return ((int) (cookCommand as DroneMoveCommand).Direction + 4).ToString()[0];

      if (cookCommand is CookMoveCommand) return 'M';
      if (cookCommand is CookRotateCommand) {
        CookRotateCommand rotateCommand = cookCommand as CookRotateCommand;
        if (rotateCommand.WithLerp) return rotateCommand.Left ? 'L' : 'R';
        return rotateCommand.Left ? 'l' : 'r';
      }

      if (cookCommand is RegularBotGenericCommand) return 'G';
      if (cookCommand is CookWaitCommand) return 'W';
      // CommandForLetter has no case for 'C', 'T' or '?', so those letters load back as waits
      // after logging an error.
      if (cookCommand is ConveyorBeltMove) return 'C';
      if (cookCommand is TeleportCommand) return 'T';

      return '?';
    }

    public CookCommand CommandForLetter(char letter, bool isRail = false) {
      switch (letter) {
        case '0':
          return new CookMoveOnRailCommand(BotDirection.Up);
        case '1':
          return new CookMoveOnRailCommand(BotDirection.Right);
        case '2':
          return new CookMoveOnRailCommand(BotDirection.Down);
        case '3':
          return new CookMoveOnRailCommand(BotDirection.Left);
        case '4':
          return new DroneMoveCommand(BotDirection.Up);
        case '5':
          return new DroneMoveCommand(BotDirection.Right);
        case '6':
          return new DroneMoveCommand(BotDirection.Down);
        case '7':
          return new DroneMoveCommand(BotDirection.Left);
        case 'D':
          return new DroneGenericCommand(null);
        case 'F':
          return new DroneLiftCommand();
        case 'M':
          return new CookMoveCommand();
        case 'L':
          // With isRail set, every rotation letter loads as a wait, which keeps the step count
          // without turning.
          return isRail ? (CookCommand) new CookWaitCommand() : new CookRotateCommand(true, true);
        case 'R':
          return isRail ? (CookCommand) new CookWaitCommand() : new CookRotateCommand(false, true);
        case 'l':
          return isRail ? (CookCommand) new CookWaitCommand() : new CookRotateCommand(true, false);
        case 'r':
          return isRail ? (CookCommand) new CookWaitCommand() : new CookRotateCommand(false, false);
        case 'G':
          return new RegularBotGenericCommand(null);
        case 'W':
          return new CookWaitCommand();
      }

      Debug.LogError("Unknown command:" + letter);
      return new CookWaitCommand();
    }
  }
}
