/*
 * Tweens localScale only on flagged axes and reads the current scale for the rest, in the same way
 * TweenPositionAxis treats position.
 */
using UnityEngine;
using UnityEngine.Assertions;

//-------------------------------------------------------------------
[AddComponentMenu("UITween/ScaleAxis")]
public class TweenScaleAxis : UITween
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
		// With ReadyOnAwake, reset moves only the flagged axes to From.
		if(ReadyOnAwake==true) {
			mTransform.localScale = new Vector3(XAxis?From.x:mTransform.localScale.x,
												  YAxis?From.y:mTransform.localScale.y,
												  ZAxis?From.z:mTransform.localScale.z
												  );
		}
	}

	//-------------------------------------------------------------------
	protected override void updateImpl()
	{
		// Example: YAxis only, InQuad, From.y 1, To.y 2 and t 0.5 give y 1.25. Nothing snaps to To
		// when t reaches 1.
		float t = mTime/Duration;
		mTransform.localScale = new Vector3(XAxis?TweenFloat(TweenType, From.x, To.x, t):mTransform.localScale.x,
											  YAxis?TweenFloat(TweenType, From.y, To.y, t):mTransform.localScale.y,
											  ZAxis?TweenFloat(TweenType, From.z, To.z, t):mTransform.localScale.z);
	}
}
