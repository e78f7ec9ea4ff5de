/*
 * Scrolls the _MainTex offset continuously, wrapping each axis within the width of cScrollMin to
 * cScrollMax and then shifting it by cScrollMin. The speeds are scaled by deltaTime*50, so they
 * are units per fiftieth of a second.
 */
using UnityEngine;

public class UVScroller : MonoBehaviour {

	public Vector2		cScrollMin = Vector2.zero;
	public Vector2		cScrollMax = Vector2.one;
	public float		cScrollSpeedX = 0.25f;
	public float		cScrollSpeedY = 0.25f;

	private Material	mMaterial;
	
	private Vector2	mCurrentUVScroll = Vector2.zero;
	
	// Use this for initialization
	void Awake () {
		mMaterial = gameObject.GetComponent<Renderer>().material;
	}
	
	// Update is called once per frame
	void Update () {
		// If min equals max on an axis, that axis is pinned to 0, so the offset there stays at
		// cScrollMin.
		mCurrentUVScroll.x = ( cScrollMax.x == cScrollMin.x)? 0:Mathf.Repeat(  ( mCurrentUVScroll.x + cScrollSpeedX*Time.deltaTime*50.0f ) , cScrollMax.x - cScrollMin.x );
		mCurrentUVScroll.y = ( cScrollMax.y == cScrollMin.y)? 0:Mathf.Repeat(  ( mCurrentUVScroll.y + cScrollSpeedY*Time.deltaTime*50.0f ) , cScrollMax.y - cScrollMin.y );
		
		
		mMaterial.SetTextureOffset( "_MainTex", mCurrentUVScroll+cScrollMin);
		
	}
}
