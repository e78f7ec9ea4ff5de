/*
 * Tweens the local position of this object from From to To over the animator's window.
 */
using SELLEZO;
using UnityEngine;

namespace SELLEZO
{
	public class SELLEZOAnimPosition : SELLEZOAnimator
	{
		protected override void setupImpl()
		{
			mAnimType = EAnimType.Position;

			if (!mTransform)
			{
				mTransform = transform;
			}

			mTransform.localPosition = From;
		}

		protected override void updateImpl(float time_ratio)
		{
			mTransform.localPosition = TweenVector3(ref From, ref To, time_ratio);
		}

		/// <summary>
		/// The editor Reset callback copies the current local position into both From and To, so a
		/// new component starts as a tween that changes nothing.
		/// </summary>
		private void Reset()
		{
			if (!mTransform)
			{
				mTransform = transform;
			}

			From = To = mTransform.localPosition;
		}

		public SELLEZOAnimPosition()
		{
		}

		private Transform mTransform;

		public Vector3 From = new Vector3(0f, 0f);

		public Vector3 To = new Vector3(0f, 0f);
	}
}
