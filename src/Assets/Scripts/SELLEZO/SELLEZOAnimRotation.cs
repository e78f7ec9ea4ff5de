/*
 * Tweens local rotation by interpolating Euler angles from From to To and converting the result
 * with Quaternion.Euler.
 */
using SELLEZO;
using UnityEngine;

namespace SELLEZO
{
	public class SELLEZOAnimRotation : SELLEZOAnimator
	{
		protected override void setupImpl()
		{
			mAnimType = EAnimType.Rotation;

			if (!mTransform)
			{
				mTransform = transform;
			}

			mTransform.localRotation = Quaternion.Euler(From);
		}

		protected override void updateImpl(float time_ratio)
		{
			// Angles are tweened per axis, so a From of 0 and a To of 360 on z turn a full circle
			// instead of staying put.
			mTransform.localRotation = Quaternion.Euler(TweenVector3(ref From, ref To, time_ratio));
		}

		private void Reset()
		{
			if (!mTransform)
			{
				mTransform = transform;
			}

			From = To = mTransform.localRotation.eulerAngles;
		}

		public SELLEZOAnimRotation()
		{
		}

		private Transform mTransform;

		public Vector3 From = new Vector3(0f, 0f, 0f);

		public Vector3 To = new Vector3(0f, 0f, 0f);
	}
}
