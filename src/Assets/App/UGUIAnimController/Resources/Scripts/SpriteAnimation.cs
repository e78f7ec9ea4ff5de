/*
 * Flips this object's Image through the Sprites array on its own WaitSec timer, moving at most one
 * sprite per update. It runs only while UITween.Update calls updateImpl, so after Duration it
 * stops with the tween unless TweenTask is Loop. When IsLoop is false, mCurrent becomes -1 after
 * the last sprite, and updates do nothing until reset.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

//-------------------------------------------------------------------
//! スプライトアニメーション
[AddComponentMenu("UITween/SpriteAnimation")]
public class SpriteAnimation : UITween
{
	//-------------------------------------------------------------------
	public Sprite[] Sprites;
	public float WaitSec = 0.2f;
	public bool IsLoop = true;

	//-------------------------------------------------------------------
	Image mImage;
	int mCurrent = 0;
	float mWait = 0;

	//-------------------------------------------------------------------
	protected override void initImpl()
    {
        mImage = GetComponent<Image>();
    }

	//-------------------------------------------------------------------
	protected override void resetImpl()
	{
		mCurrent = 0;
		mWait = 0;

		if (ReadyOnAwake==true) {
			// Sprites needs at least one entry whenever ReadyOnAwake is set.
			mImage.sprite = Sprites[mCurrent];
		}
	}

	//-------------------------------------------------------------------
	protected override void updateImpl()
	{
		if(mCurrent<0) {
			return;
		}

		//時間を進める
		mWait += Time.deltaTime;
		if(mWait >= WaitSec) {
			// The remainder carries over to keep the timing steady: with WaitSec 0.2, a 0.25 s
			// frame leaves 0.05 s toward the next step.
			mWait -= WaitSec;

			mCurrent++;
			if(mCurrent>=Sprites.Length) {
				if(IsLoop==true) {
					mCurrent=0;
				} else {
					mCurrent=-1;
					return;
				}
			}
		}

		mImage.sprite = Sprites[mCurrent];
	}
}
