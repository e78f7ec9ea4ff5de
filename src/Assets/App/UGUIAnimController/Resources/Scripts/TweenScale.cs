/*
 * Tweens localScale from From to To on the UITween clock.
 */
using UnityEngine;
using UnityEngine.Assertions;

//-------------------------------------------------------------------
//! スケールトゥイーン
[AddComponentMenu("UITween/Scale")]
public class TweenScale : UITween
{
	//-------------------------------------------------------------------
	public Vector3 From;
	public Vector3 To;

	//-------------------------------------------------------------------
	protected override void initImpl()
	{
	}

	//-------------------------------------------------------------------
	protected override void resetImpl()
	{
		if(ReadyOnAwake==true) {
			mTransform.localScale = From;
		}
	}

	//-------------------------------------------------------------------
	protected override void updateImpl()
	{
		float t = mTime / Duration;
		mTransform.localScale = TweenVector3(TweenType, ref From, ref To, t);
		// Overwrites the eased value once t reaches 1, so the final scale is exactly To, even for
		// curves such as SinCurve that end back at From.
		if(t >= 1.0f) {
			mTransform.localScale = To;
		}
	}
}
