/*
 * Replays the TweenPosition path by wrapping mTime here: Duration 1 and mTime 1.2 give t 0.2. On a
 * non-Loop tween's final frame, mTime equals Duration and wraps to t 0.
 */
using UnityEngine;
using UnityEngine.Assertions;


//-------------------------------------------------------------------
//! ループタイプの移動
[AddComponentMenu("UITween/PositionLoop")]
public class TweenPositionLoop : TweenPosition
{
	//-------------------------------------------------------------------
	protected override void updateImpl()
	{
		if(mTime>=Duration) {
			mTime -= Duration;
		}

		float t = mTime / Duration;
		mTransform.localPosition = TweenVector3(TweenType, ref From, ref To, t);
	}
}
