/*
 * Runs a row of LevelDefines.NUM_PRIZE_SLOTS grab nodes, each of which can show a prize character.
 * Awake calls Init, which hides the rack and subscribes UpdatePrizes to Game.Offers.OnNewPrizes.
 * InitSession shows the rack, spawns evenly spaced nodes and fills them. Hide despawns the nodes
 * and their characters and clears the slots. Slots are filled only by InitSession and cleared only
 * by Hide, and the game object's active flag tracks which of these ran last. UpdatePrizes checks
 * that flag before it reads the slots. WinPrizeSlot, StartSession and OnStartPachinko work on the
 * slots that InitSession spawned.
 */
using UnityEngine;

public class CharacterPrizeRack : MonoBehaviour {

  const float DISTANCE_TO_SIDE = 100;

  [SerializeField]
  Camera m_renderCam;

  [SerializeField]
  float SPACING = 2;

  /// <summary>
  /// Filled by InitSession and set back to null by Hide.
  /// </summary>
  GrabNode[] m_slots = new GrabNode[LevelDefines.NUM_PRIZE_SLOTS];

  /// <summary>
  /// Prize name each slot showed on the last UpdatePrizes pass. A new name is compared against it
  /// so that the appear effect plays only when a slot's prize changes.
  /// </summary>
  string[] m_prizes = new string[LevelDefines.NUM_PRIZE_SLOTS];

  [SerializeField]
  string m_particleAppear = "newPrizeEffect";

  [SerializeField]
  string m_appearSound = "characterRollover";

  void Awake() {
    Init();
  }

  /// <summary>
  /// Turns the render camera on or off and puts every slot node, and any character attached to it,
  /// into the same mode. Node objects are deactivated while render mode is on. The mode is also
  /// stored so that characters spawned later by UpdatePrizes match it.
  /// </summary>
  public void EnableRenderMode(bool enable, bool force = false) {

    m_renderCam.gameObject.SetActive(enable);
    m_renderMode = enable;

    for (int i=0; i<m_slots.Length; ++i) {

      m_slots[i].SetRenderMode(enable);
      m_slots[i].gameObject.SetActive(!enable);

      if (m_slots[i].Grabber != null) {
        m_slots[i].Grabber.SetRenderMode(enable);
      }

    }

  }

  /// <summary>
  /// Starts true, so prizes spawned before any EnableRenderMode call are in render mode and play no
  /// appear effect.
  /// </summary>
  bool m_renderMode = true;

  public void UpdatePrizes() {

    // Does nothing while the rack is hidden, because the slots are null then.
    if (gameObject.activeSelf && Game.Session.CanChangePrizes()) {

      // Every previous prize character is despawned and detached first, so each slot ends up
      // holding only the character spawned on this pass.
      for (int i=0; i<m_slots.Length; ++i) {
  
        if (m_slots[i].Grabber != null) {
          m_slots[i].Grabber.Despawn();
          m_slots[i].Detach();
        }  
      }



      bool no_prizes_left = Game.Offers.NumPrizesAvailable == 0;
        
      bool spawned_new = false;

      for (int i=0; i<m_slots.Length; ++i) {

        if (!no_prizes_left) {
          // When prizes remain, slots 0, 2 and 4 are lit and 1 and 3 are dark, and all of them
          // flash at PRIZE_FLASH_TIME, which gives an alternating pattern. When no prizes remain,
          // every slot is dark and still.
          if (i%2 == 0) {
            m_slots[i].IsLit = true;
          } else {
            m_slots[i].IsLit = false;
          }
          m_slots[i].FlashInterval = GrabNode.PRIZE_FLASH_TIME;
        } else {
          m_slots[i].FlashInterval = 0;
          m_slots[i].IsLit = false;
        }

        string char_name = Game.Offers.GetPrize(i);

        // On the first pass m_prizes holds nulls, so any non-empty name counts as new.
        bool new_spawn = m_prizes[i] != char_name;

        // A null or empty name leaves the slot empty, but the name is still recorded below.
        if (char_name.NotNullOrEmpty()) {
          // The character spawns one unit below its node before it is attached to it.
          Character a_character = Game.Entities.Spawn(EntityDefines.CHARACTER, char_name, m_slots[i].Transform.position + new Vector3(0, -1), null) as Character;
          if(a_character) {

            a_character.ForceAttach(m_slots[i]);
            a_character.SetRenderMode(m_renderMode);

            // The effect is shown per changed slot. The sound plays at most once per pass, after
            // the loop, however many slots changed.
            if (!m_renderMode && new_spawn) {
              Game.Entities.SpawnParticle(m_particleAppear, a_character.Position, null);
              spawned_new = true;
            }

            // Parented to the rack so that it follows the rack's transform.
            a_character.Transform.SetParent(this.transform);
          }
        }

        m_prizes[i] = char_name;

      }

      if (spawned_new) {
        Sound.Play(m_appearSound);
      }
    }
  }

  /// <summary>
  /// Determines whether this instance is active.
  /// </summary>
  /// <returns><c>true</c> if this instance is active; otherwise, <c>false</c>.</returns>
  public bool IsActive() {
    return gameObject.activeSelf;
  }

  public void InitSession() {
    gameObject.SetActive(true);

    // For example, 5 slots with spacing 2 give full_width 8, so the x offsets are -4, -2, 0, 2 and
    // 4, centred on the rack.
    float full_width = SPACING * ( m_slots.Length - 1 );

    Vector2 pos = transform.position;

    for (int i=0; i<m_slots.Length; ++i) {

      m_slots[i] = Game.Entities.Spawn(EntityDefines.GRAB_NODE,
                                       "tplPrize",
                                       new Vector2(pos.x -( full_width * 0.5f ) + ( i * SPACING ), pos.y),
                                       null) as GrabNode;

      m_slots[i].transform.SetParent(this.transform);

      m_slots[i].IsLit = false;
      // Neighbouring slots get alternating odd and even sorting.
      m_slots[i].SetSorting(i.IsOdd()? GrabNode.SetSortingType.ODD : GrabNode.SetSortingType.EVEN);
    }

    // m_prizes is not cleared by Hide, so a prize that is unchanged since the last session does
    // not replay the appear effect.
    UpdatePrizes();
  }


  /// <summary>
  /// The activeSelf check makes a second call do nothing. Characters are despawned before their
  /// nodes.
  /// </summary>
  public void Hide() {
    if (gameObject.activeSelf) {
      gameObject.SetActive(false);
      for (int i=0; i<m_slots.Length; ++i) {
        if (m_slots[i].Grabber) {
          m_slots[i].Grabber.Despawn();
        }
        m_slots[i].Despawn();
        m_slots[i] = null;
      }
    }
  }

  public void Init() {
    gameObject.SetActive(false);

    Game.Offers.OnNewPrizes += UpdatePrizes;

  }

  /// <summary>
  /// Wins the prize slot.
  /// </summary>
  /// <returns>The name of the associated character.</returns>
  /// <param name="node">The grab node of the prize slot that won</param>
  internal string WinPrizeSlot(GrabNode node) {

    // Finds the node by reference. Returns null if the node is not one of this rack's slots.
    for (int i=0; i<m_slots.Length; ++i) {
      
      if (m_slots[i] == node) {
        
        OnPrizeWon(i);

        // Analytics is reported only when the number of available prizes equals the slot count.
        if (Game.Offers.NumPrizesAvailable == LevelDefines.NUM_PRIZE_SLOTS) {
          ProtoAnalytics.ReportPachinkoSlot(i);
        }
               
        // Returns the name recorded on the last UpdatePrizes pass, which may be empty.
        return m_prizes[i];
      }

    }

    return null;
  }

  /// <summary>
  /// Every other slot that holds a character gets the not-won stimulus. The winning slot is
  /// skipped.
  /// </summary>
  void OnPrizeWon(int prizeSlot) {
    for (int i=0; i<m_slots.Length; ++i) {
      if (m_slots[i].NotNull() && m_slots[i].Grabber != null && prizeSlot != i) {
        m_slots[i].Grabber.TriggerExpressionStimulus(CharacterDisposition.StimulusType.EXTERNAL_NOT_WON_IN_PACHINKO, -1f);
      }
    }
  }

  /// <summary>
  /// Stops all flashing. Empty slots are used up, and occupied slots stay lit.
  /// </summary>
  internal void StartSession() {

    for (int i=0; i<m_slots.Length; ++i) {
      m_slots[i].FlashInterval = 0;
      if (m_slots[i].Grabber == null) {
        m_slots[i].UseNode();
      } else {
        m_slots[i].TurnOnLight();
      }
    }
  }


  internal void OnStartPachinko() {

    for (int i=0; i<m_slots.Length; ++i) {
    
      // Each character currently attached to a slot gets the pachinko stimulus with the value 12.
      if (m_slots[i].Grabber.NotNull()) {
        
        m_slots[i].Grabber.TriggerExpressionStimulus(CharacterDisposition.StimulusType.EXTERNAL_PACHINKO_EVENT,
                                                     12f );

      }
    }

  }
}
