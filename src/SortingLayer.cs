/*
 * On Start, copies the serialized sorting layer name onto this object's Renderer, if it has one.
 */
using UnityEngine;

public class SortingLayer : MonoBehaviour {
	[SerializeField] string m_layer = "Default";
	
	void Start () {
		if (GetComponent<Renderer>() != null) {
			GetComponent<Renderer>().sortingLayerName = m_layer;
		}
	}
}
