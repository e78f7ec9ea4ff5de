/*
 * Turns the first touch into a per-frame state machine of Touch, Press, Up and Released, and
 * exposes the result as flags, a press count and positions. Positions come in raw pixels, as a
 * ratio of half the screen, or in units of a 640x1136 base. Its owner must call updateInput once
 * per frame, and each getter reports only what the last call stored. Start fills the screen halves
 * and ratios, and clearInput blocks input until a fresh Touch arrives.
 */
using UnityEngine;

public class TouchInput : MonoBehaviour
{
	/// <summary>
	/// 0 when not held, 1 on the frame a touch starts, then counts up each held frame.
	/// </summary>
	int				mPressCount = 0;
	bool			mIsTouched = false;
	bool			mIsReleased = false;
	bool			mIsFlicked = false;
	bool			mIsSecondTouch = false;
	bool			mIsDoubleTapped = false;
	float			mLastTouchSec = 0f;
	/// <summary>
	/// Set by clearInput. While set, updateInput reports Released until a new Touch state arrives.
	/// </summary>
	bool			mIsDisableAll = false;
	
	public const float cDoubleTapSec = 0.2f;
	
	public const float cScreenWBase = 640f;
	public const float cScreenHBase = 1136f;

	/// <summary>
	/// The latest position, updated on Press and Up frames, while mTouchPosition keeps where the
	/// touch began.
	/// </summary>
	Vector2			mPressPosition = Vector2.zero;
	Vector2			mDeltaPosition = Vector2.zero;
	ETouchState		mLastTouchState = ETouchState.Released;
	Vector2			mTouchPosition = Vector2.zero;
	EDirec			mFlickVec = EDirec.invalid;
	
	/// <summary>
	/// These hold 1 until Start replaces them, so the ratio getters have a non-zero divisor before
	/// then.
	/// </summary>
	int				mScreenWHalf = 1;
	int				mScreenHHalf = 1;
	float			mScreenWRatio = 1f;
	float			mScreenHRatio = 1f;
	
	public TouchInput()
	{
	}
	
	// タッチしたか
	// ポーズの後はfalseになる
	public bool isTouched()
	{
		return mIsTouched;
	}	
	
	// タッチしていないか
	// ポーズの後はfalseのままだった
	public bool isReleased()
	{
		return mIsReleased;
	}
	
	// 現在のタッチ座標
	public Vector2 getTouchPosition()
	{
		return mTouchPosition;
	}
	
	// ( 現在のタッチ座標 / 画面半分 )
	public Vector2 getTouchPositionRatio()
	{
		// Example: on a 1080-wide screen a touch at x 810 gives 810 / 540 = 1.5.
		return new Vector2(mTouchPosition.x / mScreenWHalf, mTouchPosition.y / mScreenHHalf);
	}
	
	public Vector2 getTouchPositionBased()
	{
		// Scales to the 640x1136 base; on a 1280-wide screen the ratio is 0.5, so x 640 becomes
		// 320.
		return new Vector2(mTouchPosition.x * mScreenWRatio, mTouchPosition.y * mScreenHRatio);
	}
	
	// 押されているか
	public bool isPressed()
	{
		// True only on the frame the touch starts, when the count is exactly 1.
		return mPressCount == 1;
	}
	
	// 押されているか_押しっぱなしも含む
	public bool isPressing()
	{
		return mPressCount > 0;
	}
	
	// 押しているフレーム数
	public int getPressCount()
	{
		return mPressCount;
	}
	
	// 現在のタッチ座標
	public Vector2 getPressPosition()
	{
		return mPressPosition;
	}
	
	// ( 現在のタッチ座標 / 画面半分 )
	public Vector2 getPressPositionRatio()
	{
		return new Vector2(mPressPosition.x / mScreenWHalf, mPressPosition.y / mScreenHHalf);
	}
	
	// 現在のタッチ座標
	public Vector2 getPressPositionBased()
	{
		return new Vector2(mPressPosition.x * mScreenWRatio, mPressPosition.y * mScreenHRatio);
	}
	
	// パッドの動き
	public Vector2 getDeltaPosition()
	{
		return mDeltaPosition;
	}
	
	// パッド値に変換
	public Vector2 getDeltaPositionBased()
	{
		return new Vector2(mDeltaPosition.x * mScreenWRatio, mDeltaPosition.y * mScreenHRatio);
	}
	
	// フリック / 指が離れたタイミングで発火
	public bool isFlicked()
	{
		return mIsFlicked;
	}
	
	public bool isFlickedMulti()
	{
		// Flicked while a second finger was down on the last Press frame.
		return mIsFlicked && mIsSecondTouch;
	}
	
	// フリックの方法値
	public Vector2 getFlickVec()
	{
		// Release position minus start position, the same vector updateInput used to detect the
		// flick.
		return mPressPosition - mTouchPosition;
	}
	
	// フリック方向
	public EDirec getFlickDirec()
	{
		return mFlickVec;
	}
	
	// ダブルタップか
	public bool isDoubleTapped()
	{
		return mIsDoubleTapped;
	}
	
	// Press 状態にクリアする。使わない方がいいね
	public void clearInput()
	{
		// clear したタイミングで releace されているのはおかしいので、
		// pressing になるまで disable する
		mIsDisableAll = true;
		mPressCount = 0;
		mIsTouched = mIsReleased = mIsFlicked = mIsSecondTouch = mIsDoubleTapped = false;
	}
	
	public int getSWHalf()
	{
		return mScreenWHalf;
	}
	
	public int getSHHalf()
	{
		return mScreenHHalf;
	}
	
	public float getSWRatio()
	{
		return mScreenWRatio;
	}
	
	public float getSHRatio()
	{
		return mScreenHRatio;
	}
	
	public float getSWRatio(float value)
	{
		// Converts a base-unit value back to pixels; 320 with a ratio of 0.5 gives 640.
		return value / mScreenWRatio;
	}
	
	public float getSHRatio(float value)
	{
		return value / mScreenHRatio;
	}
	
	void Start()
	{
		mScreenWHalf = Screen.width / 2;
		mScreenHHalf = Screen.height / 2;
		// Example: a 1280x2272 screen gives halves 640 and 1136 and both ratios 0.5.
		mScreenWRatio = cScreenWBase / Screen.width;
		mScreenHRatio = cScreenHBase / Screen.height;
	}
	
	public void updateInput()
	{
		// Starts from last frame's state. The comparisons rely on the declared order of
		// ETouchState: states before Up are held, and Up and later are lifted.
		ETouchState state = mLastTouchState;
		
		Vector2 tmp;
		if (Input.touchCount == 0) {
			// With no finger down, a held state becomes Up for one frame and then Released on the
			// following frames.
			state = mLastTouchState < ETouchState.Up ? ETouchState.Up : ETouchState.Released;
			tmp = Vector2.zero;
		} else {
			Touch touch = Input.GetTouch(0);
			// Began always counts as down. Moved and Stationary count only when not disabled, so a
			// finger still held after clearInput cannot resume input.
			if (touch.phase == TouchPhase.Began || ((touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary) && !mIsDisableAll)) {
				// A down finger after a lifted state starts a Touch; after a held state it
				// continues as Press.
				state = mLastTouchState >= ETouchState.Up ? ETouchState.Touch : ETouchState.Press;
			} else {
				// Any other phase acts like lifting: Up once, then Released.
				state = mLastTouchState > ETouchState.Press ? ETouchState.Released : ETouchState.Up;
			}
			tmp = touch.position;
		}
		
		// While disabled, everything except a new Touch is forced to Released, and that Touch ends
		// the block.
		if (mIsDisableAll) {
			if (state == ETouchState.Touch) {
				mIsDisableAll = false;
			} else {
				state = ETouchState.Released;
			}
		}
		
		if (state == ETouchState.Touch) {
			mPressCount = 1;
			
			mPressPosition = mTouchPosition = tmp;
			mDeltaPosition = Vector2.zero;
			
			mIsTouched = true;
			mIsFlicked = mIsSecondTouch = mIsReleased = false;
			mFlickVec = EDirec.invalid;
			
			// Double tap is measured from touch start to touch start, so a second touch less than
			// 0.2 seconds after the previous one sets it.
			mIsDoubleTapped = (Time.time - mLastTouchSec < cDoubleTapSec);
			// 通常のタップではとっちゃだめ。ダブルタップ判定だけ
			mLastTouchSec = Time.time;
			
		} else if (state == ETouchState.Press) {
			mPressCount++;
			
			mIsTouched = mIsFlicked = mIsReleased = false;
			Vector2 last = mPressPosition;
			mPressPosition = tmp;
			
			mIsSecondTouch = Input.touchCount > 1;
			
			// Movement since the previous frame, for pad-style control.
			mDeltaPosition = mPressPosition - last;
			
		} else if (state == ETouchState.Up) {
			mPressCount = 0;
			mIsTouched = mIsDoubleTapped = false;
			mIsReleased = true;
			// パッド用の移動量を計算
			Vector2 last = mPressPosition;
			mPressPosition = tmp;
			mDeltaPosition = mPressPosition - last;
			
			tmp = mPressPosition - mTouchPosition;
			
			// flick 判定の場合は Touched から Reelased への絶対動きを見る
			if (tmp.sqrMagnitude > 20f * 20f) {
				mIsFlicked = true;
				
				tmp = mPressPosition - mTouchPosition;
				mFlickVec = Mathf.Abs(tmp.x) > Mathf.Abs(tmp.y) ?
					(tmp.x > 0 ? EDirec.right : EDirec.left) : (tmp.y > 0 ? EDirec.top : EDirec.bottom);
			} else {
				mIsFlicked = false;
			}
		} else {
			// Released: the count and all flags clear every frame, while the stored positions are
			// kept.
			mPressCount = 0;
			mIsTouched = mIsReleased = mIsFlicked = mIsSecondTouch = mIsDoubleTapped = false;
		}

		mLastTouchState = state;
	}
	
	// width を基準にした時の画面
	public static float getBasedWidth(float num)
	{
		// Static form of the ratio scaling that reads Screen.width directly, so it works before
		// Start.
		return num / (cScreenWBase / Screen.width);
	}
	
	public static float getBasedHeight(float num)
	{
		return num / (cScreenHBase / Screen.height);
	}
}
