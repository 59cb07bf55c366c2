/*
 * Keeps a peg hidden and without collision until the player is more than two units above it. Then
 * it extends with a flash. Later hits by the player flash and play a sound, but no more than once
 * per 0.1 seconds.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class ObstaclePachinkoPeg : LevelEntity
{
    [SerializeField]
    private GameObject m_front = null;

    private Collider2D m_collider;
    private float m_timer;
    /// <summary>
    /// Init resets this to true, and Extend clears it.
    /// </summary>
    private bool m_retracted = true;

    [SerializeField, SoundGroup]
    private string m_soundHit = "uiPachinkoHit";
    private float m_minFlashInterval = 0.1f;
    
    private void Awake()
    {
        m_collider = GetComponent<Collider2D>();
    }

    public override bool Init(GameObject template, Vector3 pos, Quaternion rot)
    {
        base.Init(template, pos, rot);
        m_front.SetActive(false);
        m_retracted = true;
        m_collider.enabled = false;
        return (true);
    }

    public void Update()
    {
        UpdateLevelEntity(LevelEntity.MoveOption.NORMAL, true);
        if (Game.Player.NotNull() && m_retracted)
        {
            // A peg at y 10 extends once the player is above y 12.
            if (Transform.position.y + 2.0f < Game.Player.transform.position.y)
            {
                Extend();
            }
        }
        // Time since the last hit flash. It keeps growing until OnCollisionEnter2D resets it.
        m_timer += Time.deltaTime;
    }

    private void Extend()
    {
        m_retracted = false;
        m_front.SetActive(true);
        m_collider.enabled = true;
        Game.Entities.SpawnParticle("pachinkoFlash", transform.position);
    }

    public void OnCollisionEnter2D(Collision2D coll)
    {
        if (coll.gameObject.CompareTag("Player"))
        {
            // Player hits within 0.1 seconds of the previous flash give no flash and no sound.
            if (m_timer > m_minFlashInterval)
            {
                Game.Entities.SpawnParticle("pachinkoFlash", transform.position);
                m_timer = 0.0f;

                Sound.Play(m_soundHit);
            }
        }
    }
}
