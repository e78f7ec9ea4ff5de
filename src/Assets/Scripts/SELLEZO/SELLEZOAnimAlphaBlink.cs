/*
 * Blinks the CanvasGroup alpha between AlphaA and AlphaB for as long as it is updated, ignoring
 * Duration. Each cycle fades to AlphaB, holds it, fades back, and holds AlphaA.
 */
using SELLEZO;
using UnityEngine;

namespace SELLEZO
{
	[RequireComponent(typeof(CanvasGroup))]
	public class SELLEZOAnimAlphaBlink : SELLEZOAnimator
	{
		protected override void setupImpl()
		{
			mAnimType = EAnimType.Alpha;

			mGroup = mpActor.GetComponent<CanvasGroup>();
			mGroup.alpha = AlphaA;
			mCycle = (Speed + Interval) * 2f;
		}

		public override void update(float time)
		{
			time -= WaitTime;

			// Speed 0.2 with Interval 1 gives a 2.4 s cycle: fade from 0 to 0.2, hold AlphaB until
			// 1.2, fade back until 1.4, then hold AlphaA until 2.4.
			time = time % mCycle;

			if (time < Speed)
			{
				mGroup.alpha = TweenFloat(AlphaA, AlphaB, time / Speed);
			}
			else if (time < Speed + Interval)
			{
				mGroup.alpha = AlphaB;
			}
			else if (time < Speed * 2f + Interval)
			{
				mGroup.alpha = TweenFloat(AlphaB, AlphaA, (time - (Speed + Interval)) / Speed);
			}
			else
			{
				mGroup.alpha = AlphaA;
			}
		}

		public SELLEZOAnimAlphaBlink()
		{
		}

		private CanvasGroup mGroup;

		public float AlphaA;

		public float AlphaB = 1f;

		public float Speed = 0.2f;

		public float Interval = 1f;

		private float mCycle;
	}
}
