/*
 * Tag names. Each must match a tag defined in the project.
 */
using UnityEngine;

public class TagDefines  {
  public const string UNTAGGED = "Untagged";
  public const string DEATH = "Death";
  public const string DEATH_SQUASH = "DeathSquash";
  public const string CULL = "Cull";
  public const string GRAB = "Grab";
  public const string PLAYER = "Player";
}
