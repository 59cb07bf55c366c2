/*
 * Inspector data for a collectible: sprite, currency, coin value added on pickup, and collect
 * particle and sound names.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class CollectibleTemplate : EntityTemplateBase {

  public Sprite m_sprite;
  public Collectible.Currency m_currency;
  public string m_collectParticle = "explosion";
  public int m_value = 1;


  [DarkTonic.MasterAudio.SoundGroup]
  public string m_soundCollect = "gameCoinCollect";

}
