/*
 * Tweens a RectTransform's anchoredPosition from From to To, snapping to To once t reaches 1.
 */
using UnityEngine;
using UnityEngine.Assertions;

//-------------------------------------------------------------------
[AddComponentMenu("UITween/PositionAnchored")]
public class TweenPositionAnchored : UITween
{
	//-------------------------------------------------------------------
	public Vector3 From;
	public Vector3 To;

	//-------------------------------------------------------------------
	RectTransform mRectT;


	//-------------------------------------------------------------------
	protected override void initImpl()
	{
		// Only the RectTransform is read, so this belongs on a UI object.
		mRectT = base.gameObject.GetComponent<RectTransform>();
	}

	//-------------------------------------------------------------------
	protected override void resetImpl()
	{
		if(ReadyOnAwake==true) {
			// anchoredPosition is a Vector2, so the implicit conversion drops the z of From and
			// To.
			mRectT.anchoredPosition = From;
		}
	}

	//-------------------------------------------------------------------
	protected override void updateImpl()
	{
		float t = mTime / Duration;
		if(t>=1.0f) {
			mRectT.anchoredPosition = To;
		} else {
			mRectT.anchoredPosition = TweenVector3(TweenType, ref From, ref To, t);
		}
	}
}
