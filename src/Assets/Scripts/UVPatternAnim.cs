/*
 * Plays a sprite-sheet animation by stepping the _MainTex offset across a grid of tiles. Frames
 * run from cBegin to cEnd inclusive, and each advances after cWait fixed steps. The animation
 * either loops or stops on cEnd. Subclasses hook setupImpl, which runs once the material is set.
 */
using UnityEngine;

public class UVPatternAnim : MonoBehaviour {

	public int		cHorizonTiles = 4;
	public int		cVerticalTiles= 4;	

	public int		cWait = 3;
	public int		cBegin= 0;
	public int		cEnd = 16;
	public bool		isOneShot = false;
	public bool		useSharedMaterial = false;

	protected Material	mMaterial;
	protected int		mCurrent;
	protected int		mWaitFrame;
	
	protected Vector2	mCurrentUVScroll	= Vector2.zero;

	float	cHorizonCut;
	float	cVerticalCut;
	
	// Use this for initialization
	void Start () {
		if(useSharedMaterial)
		{
			mMaterial = gameObject.GetComponent<Renderer>().sharedMaterial;
		}
		else
		{
			mMaterial = gameObject.GetComponent<Renderer>().material;
		}
		reset();

		// The cuts must be computed before setUV, otherwise every offset would be zero.
		cHorizonCut = 1.0f / cHorizonTiles;
		cVerticalCut= 1.0f / cVerticalTiles;
		setUV();

		setupImpl();
	}

	protected virtual void setupImpl() {
	}
	
	public void reset() {
		mCurrent = cBegin;
		mWaitFrame = cWait;
	}

	public bool isDone() {
		return mCurrent >= cEnd;
	}
	
	void FixedUpdate () {
		if ( isOneShot && mCurrent >= cEnd ) {
			return;
		}
		if ( --mWaitFrame <= 0 ) {
			mWaitFrame = cWait;
			mCurrent ++;
			// The frame index passes cEnd only here. A looping animation restarts at cBegin, while
			// a one-shot one is held at cEnd, which also makes isDone true.
			if ( mCurrent > cEnd ) {
				if ( ! isOneShot) {
					mCurrent = cBegin;
				}
				else {
					mCurrent = cEnd;
				}
			}
			setUV();
		}
	}
	
	void setUV() {
		// Integer division picks the row. With a 4x4 grid, frame 5 gives x=0.25 and y=-0.25, the
		// second tile of the second row.
		mCurrentUVScroll.x =       cHorizonCut * ((mCurrent                ) % cHorizonTiles);
		mCurrentUVScroll.y = - cVerticalCut * (mCurrent / cHorizonTiles);

		mMaterial.SetTextureOffset( "_MainTex", mCurrentUVScroll);
	}
}
