using UnityEngine;

public class Main : MonoBehaviour
{
    public Game m_game;

    /// <summary>
    /// Creates the Game only when none exists, so reloading a scene holding this object never makes
    /// a second one; this object is always removed.
    /// </summary>
    private void Awake()
    {
        if (Game.Instance == null)
        {
            GameObject.Instantiate(m_game);
        }

        Destroy(this.gameObject);
    }   
}
