/*
 * Tweens the local scale of this object from From to To. The editor Reset callback copies the
 * current scale into both, so a new component changes nothing until edited.
 */
using SELLEZO;
using UnityEngine;

namespace SELLEZO
{
	public class SELLEZOAnimScale : SELLEZOAnimator
	{
		protected override void setupImpl()
		{
			mAnimType = EAnimType.Scale;

			if (!mTransform)
			{
				mTransform = transform;
			}

			mTransform.localScale = From;
		}

		protected override void updateImpl(float time_ratio)
		{
		    mTransform.localScale = TweenVector3(ref From, ref To, time_ratio);
		}

		private void Reset()
		{
			if (!mTransform)
			{
				mTransform = transform;
			}

			From = To = mTransform.localScale;
		}

		public SELLEZOAnimScale()
		{
		}

		private Transform mTransform;

		public Vector3 From = new Vector3(0f, 0f, 0f);

		public Vector3 To = new Vector3(0f, 0f, 0f);
	}
}
