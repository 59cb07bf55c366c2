/*
 * A coin pickup configured by a CollectibleTemplate. InitTemplate copies the sprite and makes it
 * visible. Update moves the coin as a level entity. A trigger contact with a visible coin adds
 * session coins, plays the collect particle and sound, and despawns the coin. When a
 * pachinko-style spawn is set, the sprite stays hidden until the coin is more than 2 units below
 * the player. While hidden, the coin cannot be collected.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class Collectible : EntityTemplated<CollectibleTemplate> {

  const float UNSPAWN_THRESHOLD = 5f;

  [SerializeField]
  private UnityEngine.SpriteRenderer m_spriteRender;

  public enum Currency {
    COIN,
  }

  public class Templates {
    public const string COIN = "tplCoin";
  }

  bool m_pachinkoStyleSpawn = false;

  private void Awake() {
    // does nothing, but we have it so it can be enabled/disabled in inspector
  }

  public override bool InitTemplate() {

    m_spriteRender.sprite = Template.m_sprite;

    Reset();

    return true;

  }

  private void Reset() {
    m_spriteRender.enabled = true;
  }

  private void Update() {
    UpdateLevelEntity(LevelEntity.MoveOption.NONE, Game.Session.PachinkoMode);

    if (m_pachinkoStyleSpawn && Game.Player.NotNull()) {
      // For example, with the player at y 10 and the coin at y 7.5, 7.5 + 2 = 9.5 is below 10, so
      // the coin is shown.
      if (Transform.position.y + 2 < Game.Player.transform.position.y) {
        m_spriteRender.enabled = true;
      }
    } 
  }

  public void OnTriggerEnter2D(Collider2D other) {
    // Sprite visibility also acts as the collectable flag, so a hidden pachinko coin is passed
    // through.
    if(Template.m_currency == Currency.COIN && m_spriteRender.enabled) {
      Game.Inventory.AddSessionCoins(Template.m_value);
      Collected();
    }
  }

  private void Collected() {
    Game.Entities.SpawnParticle(Template.m_collectParticle, m_transform.position);
    Sound.Play(Template.m_soundCollect);
    Despawn();
  }


  /// <summary>
  /// sets up if we are going to draw once entity is reused
  /// </summary>
  internal void SetSpawnStyle(bool pachinkoSpawn) {
    // Only hides the sprite. Update shows it again once the coin has fallen below the player.
    m_pachinkoStyleSpawn = pachinkoSpawn;
    if (m_pachinkoStyleSpawn) {
      m_spriteRender.enabled = false;
    }
  }
}
