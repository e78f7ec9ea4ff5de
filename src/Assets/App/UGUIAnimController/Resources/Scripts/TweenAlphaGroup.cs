/*
 * Tweens the alpha of the required CanvasGroup between From and To, which fades this object and
 * its UI children together.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

//-------------------------------------------------------------------
[AddComponentMenu("UITween/AlphaGroup")]
[RequireComponent(typeof(CanvasGroup))]
public class TweenAlphaGroup : UITween
{
	//-------------------------------------------------------------------
	public float From;
	public float To = 1.0f;

	//-------------------------------------------------------------------
	CanvasGroup mGroup;

	//-------------------------------------------------------------------
	protected override void initImpl()
	{
        mGroup = GetComponent<CanvasGroup>();
	}

	//-------------------------------------------------------------------
	protected override void resetImpl()
	{
		// From is written only with ReadyOnAwake; otherwise the group keeps its current alpha
		// until the first update.
		if(ReadyOnAwake==true) {
			mGroup.alpha = From;
		}
	}

	//-------------------------------------------------------------------
	protected override void updateImpl()
	{
		float t = mTime / Duration;
		mGroup.alpha = TweenFloat(TweenType, From, To, t);
	}
}
