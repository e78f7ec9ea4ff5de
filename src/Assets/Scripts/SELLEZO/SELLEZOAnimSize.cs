/*
 * Tweens the sizeDelta of this object's RectTransform from From to To. The Vector3 result is
 * converted to a Vector2, so the z component is dropped.
 */
using SELLEZO;
using UnityEngine;

namespace SELLEZO
{
	public class SELLEZOAnimSize : SELLEZOAnimator
	{
		protected override void setupImpl()
		{
			mAnimType = EAnimType.Size;

			if (!mTransform)
			{
				mTransform = GetComponent<RectTransform>();
			}

		    mTransform.sizeDelta = From;
		}

		protected override void updateImpl(float time_ratio)
		{
		    mTransform.sizeDelta = TweenVector3(ref From, ref To, time_ratio);
		}

		private void Reset()
		{
			if (!mTransform)
			{
				mTransform = GetComponent<RectTransform>();
			}

		    // Copies the current size into both ends and leaves z at 0.
		    From = To = mTransform.sizeDelta;
		}

		public SELLEZOAnimSize()
		{
		}

		private RectTransform mTransform;

		public Vector3 From = new Vector3(0f, 0f);

		public Vector3 To = new Vector3(0f, 0f);
	}
}
