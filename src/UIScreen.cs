/*
 * Base screen that shows, hides and reports visibility by toggling its GameObject's active state;
 * subclasses can override each method.
 */
using UnityEngine;

public class UIScreen : MonoBehaviour 
{
	//// PUBLIC METHODS ////
	
	public virtual void Show()
	{
		gameObject.SetActive(true);
	}
	
	public virtual void Hide()
	{
		gameObject.SetActive(false);
	}
	
	public virtual bool IsShowing()
	{
		return gameObject.activeSelf;
	}
}
