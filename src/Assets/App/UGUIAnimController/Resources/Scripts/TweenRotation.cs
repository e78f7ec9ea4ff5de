/*
 * Eases the Euler angles component by component, then builds localRotation with Quaternion.Euler.
 * So From 0 and To 360 on y turns a full circle instead of treating both as the same orientation.
 */
using UnityEngine;
using UnityEngine.Assertions;

//-------------------------------------------------------------------
[AddComponentMenu("UITween/Rotation")]
public class TweenRotation : UITween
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
			mTransform.localRotation = Quaternion.Euler(From);
		}
	}

	//-------------------------------------------------------------------
	protected override void updateImpl()
	{
		float t = mTime / Duration;

		mTransform.localRotation = Quaternion.Euler(TweenVector3(TweenType, ref From, ref To, t));
	}
}
