/*
 * Tweens the _TintColor property of this object's Renderer material from From to To, channel by
 * channel.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

//-------------------------------------------------------------------
//! マテリアルカラーのトゥイーン
[AddComponentMenu("UITween/ColorMaterial")]
public class TweenColorMaterial : UITween
{
	//-------------------------------------------------------------------
	public Color From = Color.white;
	public Color To = Color.white;

	//-------------------------------------------------------------------
	Material mMaterial;

	//-------------------------------------------------------------------
	protected override void initImpl()
	{
        // This needs a Renderer on the same object. Renderer.material gives the renderer its own
        // material instance, so the tint does not spread to other objects that share the original
        // material.
        mMaterial = this.GetComponent<Renderer>().material;
		mMaterial.SetColor("_TintColor", From);
	}

	//-------------------------------------------------------------------
	protected override void resetImpl()
	{
		if(ReadyOnAwake==true) {
			mMaterial.SetColor("_TintColor", From);
		}
	}

	//-------------------------------------------------------------------
	protected override void updateImpl()
	{
		// v runs from 0 to 1 over the pass, and each channel, alpha included, is eased on its own.
		float v = mTime / Duration;
		mMaterial.SetColor("_TintColor", new Color(
															TweenFloat(TweenType, From.r, To.r, v),
															TweenFloat(TweenType, From.g, To.g, v),
															TweenFloat(TweenType, From.b, To.b, v),
															TweenFloat(TweenType, From.a, To.a, v)));
	}
}
