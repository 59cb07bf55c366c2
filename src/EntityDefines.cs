/*
 * Entity type keys passed to Game.Entities.Spawn. This code uses GRAB_NODE and CHARACTER, for
 * example, to pick what to spawn.
 */
using UnityEngine;

public class EntityDefines {
  public const string GRAB_NODE = "grabNode";
  public const string COLLECTIBLE = "collectible";
  public const string OBSTACLE = "obstacle";
  public const string CHARACTER = "character";
  public const string TRACK_LINEAR = "trackLinear";
  public const string TRACK_CIRCULAR = "trackCircular";
  public const string PROJECTILE = "projectile";

  public const string GIB = "gib";
}
