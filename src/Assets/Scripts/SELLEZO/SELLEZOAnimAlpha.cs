/*
 * Fades the CanvasGroup alpha on the actor's object from From to To over the animator's window,
 * following its tween curve. setup writes From at once.
 */
using SELLEZO;
using UnityEngine;

namespace SELLEZO
{
	[RequireComponent(typeof(CanvasGroup))]
	public class SELLEZOAnimAlpha : SELLEZOAnimator
	{
		protected override void setupImpl()
		{
			mAnimType = EAnimType.Alpha;

			mGroup = mpActor.GetComponent<CanvasGroup>();
			mGroup.alpha = From;
		}

		protected override void updateImpl(float time_ratio)
		{
			mGroup.alpha = TweenFloat(From, To, time_ratio);
		}

		public SELLEZOAnimAlpha()
		{
		}

		private CanvasGroup mGroup;

		public float From;

		public float To = 1f;
	}
}
