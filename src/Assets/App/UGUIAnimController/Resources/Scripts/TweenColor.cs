/*
 * Tweens the full RGBA colour of a Text, or an Image if there is no Text, from From to To, easing
 * each channel separately with the same curve and t.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

//-------------------------------------------------------------------
[AddComponentMenu("UITween/Color")]
public class TweenColor : UITween
{
	//-------------------------------------------------------------------
	public Color From = Color.white;
	public Color To = Color.white;

	//-------------------------------------------------------------------
	protected Color mColor;

	//-------------------------------------------------------------------
	Graphic mMaterial;
	bool mIsText = true;

	//-------------------------------------------------------------------
	public bool isText()
	{
		// False only when no Text was found and the Image fallback was used.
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
		// Unlike resetImpl, init applies From whether or not ReadyOnAwake is set, so the graphic
		// shows From as soon as the component wakes.
		mMaterial.color = From;
		
	}

	//-------------------------------------------------------------------
	protected override void resetImpl()
	{
		if(ReadyOnAwake==true) {
			mMaterial.color = From;
		}
	}

	//-------------------------------------------------------------------
	protected override void updateImpl()
	{
		// Example: Linear from white to red (1,0,0,1) at v 0.5 gives (1, 0.5, 0.5, 1).
		float v = mTime / Duration;
		mMaterial.color = new Color(
             TweenFloat(TweenType, From.r, To.r, v),
             TweenFloat(TweenType, From.g, To.g, v),
             TweenFloat(TweenType, From.b, To.b, v),
             TweenFloat(TweenType, From.a, To.a, v));
	}
}
