/*
 * String identifiers of characters: the starting character and the two that the credits scene
 * spawns.
 */
using UnityEngine;

public class CharacterDefines {
	public const string STARTING_CHARACTER = "monkey";

  public const string DEAN = "tovin";
  public const string MATT = "jaspen";
}
