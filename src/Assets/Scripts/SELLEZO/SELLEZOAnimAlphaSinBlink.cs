/*
 * Swings the CanvasGroup alpha between AlphaA and AlphaB along a cosine at Speed cycles per
 * second, from WaitTime onward with no end.
 */
using SELLEZO;
using UnityEngine;

namespace SELLEZO
{
	[RequireComponent(typeof(CanvasGroup))]
	public class SELLEZOAnimAlphaSinBlink : SELLEZOAnimator
	{
		protected override void setupImpl()
		{
			mAnimType = EAnimType.Alpha;

			mGroup = mpActor.GetComponent<CanvasGroup>();
			mGroup.alpha = AlphaA;
		}

		public override void update(float time)
		{
			time -= WaitTime;
			// The cosine is 1 at time 0, so the larger alpha comes first. The defaults give 1 at 0
			// s and 0 at 0.5 s.
			mGroup.alpha = (AlphaA + AlphaB) / 2f + Mathf.Abs(AlphaB - AlphaA) / 2f * Mathf.Cos(time * Speed * 2f * Mathf.PI);
		}

		public SELLEZOAnimAlphaSinBlink()
		{
		}

		private CanvasGroup mGroup;

		public float AlphaA;

		public float AlphaB = 1f;

		public float Speed = 1f;
	}
}
