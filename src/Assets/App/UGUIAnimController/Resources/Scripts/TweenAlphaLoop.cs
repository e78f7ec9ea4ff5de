/*
 * After each alpha update, sets mTime back to zero once it reaches Duration, so a later play()
 * starts again from From instead of from the end.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

//-------------------------------------------------------------------
[AddComponentMenu("UITween/AlphaLoop")]
public class TweenAlphaLoop : TweenAlpha
{
	//-------------------------------------------------------------------
	protected override void updateImpl()
	{
		base.updateImpl();

		//経過時間が発動時間を上回ったらリセット
		if(mTime >= Duration) {
			mTime = 0;
		}
	}
}
