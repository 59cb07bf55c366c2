/*
 * Passes mouse drags and releases on this collider to the assigned Character, drags as world-space
 * pointer positions. Input is ignored while the debug panel is up or the UI blocks the game.
 * SetRadius resizes the hit circle.
 */
using UnityEngine;

public class GrabHandle : MonoBehaviour
{
	[SerializeField]
	private Character m_player;
	private CircleCollider2D m_collider;
	void Awake()
	{
		m_collider = GetComponent<CircleCollider2D>();
	}

	public void SetActive(bool active)
	{
		gameObject.SetActive(active);
	}

	public void OnMouseDrag()
	{
		if(DebugOptions.IsPanelUp()) { return; }

		if (!Game.UI.IsBlockingGame)
		{
			m_player.OnGrabber(Camera.main.ScreenToWorldPoint(Input.mousePosition));
		}
	}

	public void OnMouseUp()
	{
		if(DebugOptions.IsPanelUp()) { return; }
		if (!Game.UI.IsBlockingGame)
		{
			m_player.OnGrabberRelease();
		}
	}

	internal void SetRadius(float radius)
	{
		m_collider.radius = radius;
	}
}
