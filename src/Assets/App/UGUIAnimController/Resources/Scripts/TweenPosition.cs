/*
 * Tweens localPosition from From to To on the UITween clock.
 */
using UnityEngine;
using UnityEngine.Assertions;

//-------------------------------------------------------------------
[AddComponentMenu("UITween/Position")]
public class TweenPosition : UITween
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
			mTransform.localPosition = From;
		}
	}

	//-------------------------------------------------------------------
	protected override void updateImpl()
	{
		float t = mTime / Duration;
		// The snap guarantees the end position. SinCurve, for example, returns From again at t 1.
		if(t>=1.0f) {
			mTransform.localPosition = To;
		} else {
			mTransform.localPosition = TweenVector3(TweenType, ref From, ref To, t);
		}
	}
}
