/*
 * Hides UI particles while this object is enabled and shows them again when disabled.
 */
using UnityEngine;

public class UIWaitingForStore : MonoBehaviour 
{
    void OnEnable()
    {
	    Game.UI.ShowParticles(false);
    }

    void OnDisable()
    {
	    Game.UI.ShowParticles();
	}
}
