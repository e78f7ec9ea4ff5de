/*
 * Toggles an optional MeshRenderer and Image on and off every Interval seconds, after an initial
 * Wait. The timing uses Time.time, not the tween clock; mTime only decides when both are forced
 * hidden after Duration.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

//-------------------------------------------------------------------
[AddComponentMenu("UITween/Blink")]
public class TweenBlink : UITween
{
	//-------------------------------------------------------------------
	public float Wait;
	public float Interval = 1.0f;

	//-------------------------------------------------------------------
	MeshRenderer mRenderer;
	Image mImage;
	float mNext;
	bool mIsEnabled = true;

	//-------------------------------------------------------------------
	protected override void initImpl()
	{
        mRenderer = GetComponent<MeshRenderer>();
        mImage = GetComponent<Image>();
	}

	//-------------------------------------------------------------------
	protected override void resetImpl()
	{
		if(mRenderer) {
			mRenderer.enabled = true;
		}
		if(mImage) {
			mImage.enabled = true;
		}
		// The schedule is absolute. With a reset at time 10, Wait 0.5 and Interval 1, the object
		// hides at 10.5, shows at 11.5, and so on.
		mNext = Time.time + Wait;
		mIsEnabled = true;
	}

	//-------------------------------------------------------------------
	protected override void updateImpl()
	{
		bool flip = true;

		if(Time.time >= mNext) {
			mNext = Time.time + Interval;
			// XOR with true inverts mIsEnabled on each due step.
			mIsEnabled ^= flip;
			if(mRenderer) {
				mRenderer.enabled = mIsEnabled;
			}
			if(mImage) {
				mImage.enabled = mIsEnabled;
			}
		}

		if(mTime>Duration) {
			if(mRenderer) {
				mRenderer.enabled = false;
			}
			if(mImage) {
				mImage.enabled = false;
			}
		}
	}
}
