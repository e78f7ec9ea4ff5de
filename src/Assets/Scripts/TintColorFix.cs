/*
 * At start, sets the renderer's _TintColor, either on the shared material, seen by every user, or
 * on this renderer's own instance.
 */
using UnityEngine;

public class TintColorFix : MonoBehaviour {
	public Color color = new Color();
	public bool UseSharedMaterial;

	void Start () {
		if(UseSharedMaterial)
		{
			gameObject.GetComponent<Renderer>().sharedMaterial.SetColor( "_TintColor", color );
		}
		else
		{
			gameObject.GetComponent<Renderer>().material.SetColor( "_TintColor", color );
		}
	}
}
