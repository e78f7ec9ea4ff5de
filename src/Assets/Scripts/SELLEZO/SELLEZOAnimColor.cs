/*
 * Tweens the color of the UI Image on the actor's object from FromColor to ToColor over the
 * animator's window. setup writes FromColor at once.
 */
using SELLEZO;
using UnityEngine;

namespace SELLEZO
{
	public class SELLEZOAnimColor : SELLEZOAnimator
	{
		protected override void setupImpl()
		{
			mAnimType = EAnimType.Color;

			mImage = mpActor.GetComponent<UnityEngine.UI.Image>();
			mImage.color = FromColor;
		}

		protected override void updateImpl(float time_ratio)
		{
			if (UseAlpha)
			{
				mImage.color = new Color(TweenFloat(FromColor.r, ToColor.r, time_ratio), TweenFloat(FromColor.g, ToColor.g, time_ratio), TweenFloat(FromColor.b, ToColor.b, time_ratio), TweenFloat(FromColor.a, ToColor.a, time_ratio));
			}
			else
			{
				// The three-argument Color constructor sets alpha to 1, so with UseAlpha off the
				// image stays fully opaque whatever alpha FromColor and ToColor hold.
				mImage.color = new Color(TweenFloat(FromColor.r, ToColor.r, time_ratio), TweenFloat(FromColor.g, ToColor.g, time_ratio), TweenFloat(FromColor.b, ToColor.b, time_ratio));
			}
		}

		public SELLEZOAnimColor()
		{
		}

		private UnityEngine.UI.Image mImage;

		public Color FromColor = Color.white;

		public Color ToColor = Color.white;

		public bool UseAlpha = true;
	}
}
