/*
 * Tweens localPosition only on the axes whose flag is set, and leaves the other components as they
 * are each frame.
 */
using UnityEngine;
using UnityEngine.Assertions;

//-------------------------------------------------------------------
//! 軸を指定した位置のトゥイーン
[AddComponentMenu("UITween/PositionAxis")]
public class TweenPositionAxis : UITween
{
	//-------------------------------------------------------------------
	public Vector3 From;
	public Vector3 To;
	public bool XAxis;
	public bool YAxis;
	public bool ZAxis;

	//-------------------------------------------------------------------
	protected override void initImpl()
	{
	}

	//-------------------------------------------------------------------
	protected override void resetImpl()
	{
		if(ReadyOnAwake==true) {
			// Unflagged axes reuse the current position, so other code can move them freely.
			mTransform.localPosition = new Vector3(XAxis?From.x:mTransform.localPosition.x,
												  YAxis?From.y:mTransform.localPosition.y,
												  ZAxis?From.z:mTransform.localPosition.z
												  );
		}
	}

	//-------------------------------------------------------------------
	protected override void updateImpl()
	{
		// Example: XAxis only, Linear, From.x 0, To.x 100 and t 0.5 set x to 50 and keep y and z.
		// Nothing snaps to To at the end.
		float t = mTime/Duration;
		mTransform.localPosition = new Vector3(XAxis?TweenFloat(TweenType, From.x, To.x, t):mTransform.localPosition.x,
											  YAxis?TweenFloat(TweenType, From.y, To.y, t):mTransform.localPosition.y,
											  ZAxis?TweenFloat(TweenType, From.z, To.z, t):mTransform.localPosition.z);
	}
}
