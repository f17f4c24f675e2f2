/*
 * Entity that the player cannot program or move. At construction it takes the material of the
 * ConveyorBeltIcon child and builds one ConveyorBeltMove around it. That same command instance is
 * returned for every timeline index.
 */
using System;
using CookGame.Scripts.Cook;
using CookGame.Scripts.Misc;
using GameCore.Core;
using UnityEngine;

namespace GameCore.Commands {
  public class ConveyorBelt : CookEntity {
    private CookCommand command;
    private Material material;

    public override bool IsProgrammable() {
      return false;
    }

    public override bool IsMovable() {
      return false;
    }

    public static ConveyorBelt Build(CookEntityType type, GameObject gameObject) {
      switch (type) {
        case CookEntityType.ConveyorBelt:
          return new ConveyorBelt(gameObject);

        default:
          throw new ArgumentException(type.ToString());
      }
    }

    private ConveyorBelt(GameObject gameObject) {
      // The gameObject is required here. It must have a child named ConveyorBeltIcon that carries
      // a Renderer, or this lookup and the GetComponent call fail.
      var transform = gameObject.transform.Find("ConveyorBeltIcon");
      material = transform.GetComponent<Renderer>().material;
      command = new ConveyorBeltMove(material);
    }

    public override CookCommand CommandFor(int cmdIndex) {
      return command;
    }
  }
}
