/*
 * Plays one chosen sound group whenever an object tagged "Player" enters this object's 2D trigger
 * or hits its 2D collider.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class SoundOnKillPlayer : MonoBehaviour
{
    /// <summary>
    /// Picked from the MasterAudio groups in the inspector; when left empty, Sound.Play plays
    /// nothing.
    /// </summary>
    [SoundGroup]
    [SerializeField]
    private string m_soundDeath;

    // Shapes
    public void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.CompareTag("Player"))
        {
            Sound.Play(this.m_soundDeath);
        }
    }

    // Terrain
    public void OnCollisionEnter2D(Collision2D coll)
    {
        // Here the collider is the other body in the collision, so the tag check is on what hit
        // this object.
        if (coll.collider.CompareTag("Player"))
        {
            Sound.Play(this.m_soundDeath);
        }
    }
}
