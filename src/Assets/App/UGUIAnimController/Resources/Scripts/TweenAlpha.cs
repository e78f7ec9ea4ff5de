/*
 * Fades a Text, or an Image if there is no Text, by tweening only the alpha of a cached colour
 * from From to To on the UITween clock. The RGB comes from the graphic's colour at init.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

//-------------------------------------------------------------------
[AddComponentMenu("UITween/Alpha")]
public class TweenAlpha : UITween
{
	//-------------------------------------------------------------------
	public float From;
	public float To = 1.0f;

	//-------------------------------------------------------------------
	protected Color mColor;

	//-------------------------------------------------------------------
	Graphic mMaterial;
	bool mIsText = true;

	//-------------------------------------------------------------------
	public bool isText()
	{
		return mIsText;
	}

	//-------------------------------------------------------------------
	protected override void initImpl()
	{
        mMaterial = GetComponent<Text>();
		if(mMaterial==null) {
			mMaterial = GetComponent<Image>();
			if(mMaterial!=null) {
				mIsText = false;
			}
		}
		// Only alpha is written later, so the RGB read here stays fixed for the life of the
		// component.
		mColor = mMaterial.color;
		mColor.a = From;

	}

	//-------------------------------------------------------------------
	protected override void resetImpl()
	{
		if(ReadyOnAwake==true) {
			mColor.a = From;
			mMaterial.color = mColor;
		}
	}

	//-------------------------------------------------------------------
	protected override void updateImpl()
	{
		// Example: Linear, From 0, To 1, mTime 0.5 and Duration 2 give t 0.25 and alpha 0.25.
		float t = mTime / Duration;

		mColor.a = TweenFloat(TweenType, From, To, t);
		mMaterial.color = mColor;
	}
}
