/*
 * Holds the privacy policy page address as a string constant.
 */
using UnityEngine;

public class MiscDefines  {
  public const string PRIVACY_URL = "http://studio.example/legal/privacy.html";

}
