/*
 * Shows each object in SpriteList in turn: each Image is held opaque for Interval, then crossfaded
 * into the next one over FadeSpeed, and the last wraps back to the first. It ignores Duration.
 */
using SELLEZO;
using UnityEngine;

namespace SELLEZO
{
	public class SELLEZOAnimSpriteList : SELLEZOAnimator
	{
		protected override void setupImpl()
		{
			mAnimType = EAnimType.SpriteList;
			mImageList = new UnityEngine.UI.Image[SpriteList.Length];
			for (int i = 0; i < SpriteList.Length; i++)
			{
				mImageList[i] = SpriteList[i].GetComponent<UnityEngine.UI.Image>();
				// Every image starts fully transparent. update only writes the current and next
				// image, so the others keep their last alpha.
				mImageList[i].color = new Color(1f, 1f, 1f, 0f);
			}
		}

		public override void update(float time)
		{
			time -= WaitTime;

			int length = SpriteList.Length;
			float cycle = (FadeSpeed + Interval) * (float)length;
			// With three sprites, FadeSpeed 1 and Interval 1, the cycle is 6 s. A phase of 2.5
			// skips the first 2 s slot and shows sprite 1 opaque.
			float phase = time % cycle;
			for (int i = 0; i < length; i++)
			{
				int next = ((i >= length - 1) ? 0 : (i + 1));
				if (phase < Interval)
				{
					mImageList[i].color = Color.white;
					break;
				}
				if (phase < FadeSpeed + Interval)
				{
					float t = (phase - Interval) / FadeSpeed;
					mImageList[i].color = new Color(1f, 1f, 1f, Mathf.Lerp(1f, 0f, t));
					mImageList[next].color = new Color(1f, 1f, 1f, Mathf.Lerp(0f, 1f, t));
					break;
				}

				phase -= FadeSpeed + Interval;
			}
		}

		public SELLEZOAnimSpriteList()
		{
		}

		public GameObject[] SpriteList;

		private UnityEngine.UI.Image[] mImageList;

		public float FadeSpeed = 1f;

		public float Interval = 1f;
	}
}
