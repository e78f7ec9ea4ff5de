/*
 * Tweens fillAmount on this object's Image from From to To. The change shows only when the Image
 * is drawn with the filled type.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

//-------------------------------------------------------------------
[AddComponentMenu("UITween/Fill")]
public class TweenFill : UITween
{
	//-------------------------------------------------------------------
	public float From;
	public float To = 1.0f;

	//-------------------------------------------------------------------
	Image mMaterial;

	//-------------------------------------------------------------------
	protected override void initImpl()
	{
        mMaterial = this.GetComponent<Image>();
	}

	//-------------------------------------------------------------------
	protected override void resetImpl()
	{
		if(ReadyOnAwake==true) {
			mMaterial.fillAmount = From;
		}
	}

	//-------------------------------------------------------------------
	protected override void updateImpl()
	{
		// Example: OutQuad, From 0, To 1 and t 0.5 give fill 0.75.
		float t = mTime / Duration;

		mMaterial.fillAmount = TweenFloat(TweenType, From, To, t);
	}
}
