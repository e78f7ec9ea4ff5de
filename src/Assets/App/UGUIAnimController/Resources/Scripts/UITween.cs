/*
 * Base for every tween here: it owns the clock, and subclasses supply initImpl, resetImpl and
 * updateImpl. Awake caches the transform and runs init, which calls initImpl and then reset. Each
 * frame while mIsAvailable is set, Update moves mTime by Time.deltaTime, forward or backward after
 * playReverse. It wraps mTime when TweenTask is Loop and otherwise clamps it and stops, then calls
 * updateImpl, where subclasses turn mTime / Duration into a value with TweenFloat or TweenVector3.
 * UIController starts and pauses tweens through play, playReverse and pause.
 */
using UnityEngine;
using UnityEngine.Assertions;

//-------------------------------------------------------------------
//! トゥイーンの抽象クラス
public class UITween : MonoBehaviour
{
	//-------------------------------------------------------------------
	//! 再生速度
	public float Duration = 1.0f;
	//! ループ
	public TweenTask TweenTask = TweenTask.None;
	//! 再生モード
	public ETweenType TweenType;
	//! 自動再生
	public bool PlayOnAwake;
	//! 起動時初期化
	public bool ReadyOnAwake;

	//-------------------------------------------------------------------
	protected Transform mTransform;
	/// <summary>
	/// Set by play, playReverse and PlayOnAwake; cleared by pause or at the end of a non-Loop pass.
	/// </summary>
	protected bool mIsAvailable;
	protected bool mIsReversed;
	/// <summary>
	/// Seconds into the current pass. Duration must be positive, because subclasses divide mTime by
	/// it.
	/// </summary>
	protected float mTime;

	//-------------------------------------------------------------------
	//! Awake
	void Awake()
	{
		// The transform is cached before init because several subclasses write mTransform in
		// resetImpl.
		mTransform = transform;
		init();
	}

	//-------------------------------------------------------------------
	//! 初期化
	public void init()
	{
		initImpl();
		reset();
	}

	protected virtual void initImpl()
	{
	}


	//-------------------------------------------------------------------
	//! 初期化
	public void reset()
	{
		mTime = 0;
		// reset never clears mIsAvailable, so a running tween keeps running from mTime 0.
		if(PlayOnAwake==true) {
			mIsAvailable = true;
		}
		resetImpl();
	}

	//-------------------------------------------------------------------
	//! リセットして再生
	public void resetAndPlay()
	{
		reset();
		play();
	}

	protected virtual void resetImpl()
	{
	}

	//-------------------------------------------------------------------
	//! Start
	void Start()
	{
		//何回目かの再生のために
		if(PlayOnAwake==true) {
			// Start runs after every Awake, so this restarts a PlayOnAwake tween even after
			// UIController.Awake paused it.
			mIsAvailable = true;
		}
	}

	//-------------------------------------------------------------------
	//! Update
	void Update()
    {
        if(mIsAvailable == true) {
			//逆再生
			if(mIsReversed == true) {
				// Reverse example: Duration 1, mTime 0.05 and deltaTime 0.1 give -0.05. Loop wraps
				// this to 0.95; otherwise mTime becomes 0, the tween stops, and updateImpl still
				// draws the start state.
				mTime -= Time.deltaTime;

				//再生し終わり
				if(mTime<=0) {
					if(this.TweenTask==TweenTask.Loop) {
						//ループ再生なら再度開始
                        mTime += Duration;
					} else {
						//再生終わり
                        mTime = 0;
						mIsAvailable = false;
					}
				}

				updateImpl();
			} else {
				//時間を進める
                mTime += Time.deltaTime;

				//経過時間が発動時間を上回ったら終了
				if(mTime > Duration) {
					// Forward example: Duration 1, mTime 0.95 and deltaTime 0.1 give 1.05. Loop
					// wraps this to 0.05; otherwise mTime is clamped to 1 and the end state is
					// drawn once more. A wrap subtracts one Duration only: Duration 0.1 with a
					// 0.25 s frame leaves 0.15, which is t 1.5.
					if(this.TweenTask==TweenTask.Loop) {
						//ループ再生なら再度開始
                        mTime -= Duration;
					} else {
						//再生終わり
                        mTime = Duration;
						mIsAvailable = false;
					}
				}

				updateImpl();
			}
        }
	}

	protected virtual void updateImpl()
	{
	}

	//-------------------------------------------------------------------
	//! OnEnable
	void OnEnable()
	{
		//何度も初期化しないとだめなときがある
		if(ReadyOnAwake==true) {
			// Awake has already run init by now; with both flags set, reset happens twice.
			reset();
		}
		if(PlayOnAwake==true) {
			resetAndPlay();
		}
	}

	//-------------------------------------------------------------------
	//! OnDisable
	void onDisable()
	{
	}

	//-------------------------------------------------------------------
	//! 再生
	public void play()
	{
		// play keeps mTime, so after a finished forward pass the tween stops again on the next
		// frame; resetAndPlay replays from the start.
		mIsAvailable = true;
		mIsReversed = false;
	}

	//-------------------------------------------------------------------
	//! 停止
	public void pause()
	{
		mIsAvailable = false;
	}

	//-------------------------------------------------------------------
	//! 逆再生
	public void playReverse()
	{
		mIsAvailable = true;
		mIsReversed = true;
		mTime = Duration;
	}

	//-------------------------------------------------------------------
	// ベクトル用
	//-------------------------------------------------------------------
	// t = tween 現位置(0～1)
	// b = begin 開始位置
	// c = change 変化量
	// d = duration tween 継続時間
	//-------------------------------------------------------------------
	public static Vector3 TweenVector3(ETweenType tween_type, ref Vector3 from, ref Vector3 to, float time)
	{
		// Maps progress time, normally 0 to 1, to a point between from and to. InOutCube, Random
		// and Noise1F have no case here and fall to default, returning from. The refs are only
		// read.
		switch (tween_type) {
		case ETweenType.Linear:
			// Vector3.Lerp clamps time to 0..1; the other curves do not.
			return Vector3.Lerp(from, to, time);
		case ETweenType.InQuad:
			{
				return (to - from) * time * time + from;
			}
		case ETweenType.OutQuad:
			{
				return -(to - from) * time * (time - 2) + from;
			}
		case ETweenType.InOutQuad:
			{
				// Doubling time splits the pass into an accelerating half and a decelerating half:
				// time 0.25 gives 0.125 of the change, and 0.75 gives 0.875.
				time *= 2.0f;
				if (time < 1) 
				{
					return (to - from) / 2 * time * time + from;
				}
				else
				{
					return -(to - from) / 2 * ((time -= 1) * (time - 2) - 1) + from;
				}
			}
		case ETweenType.InCube:
			{
				return (to - from) * time * time * time + from;
			}
		case ETweenType.OutCube:
			{
				time--;
				return (to - from) * (time * time * time + 1) + from;
			}
		case ETweenType.OutExpo:
			{
				// 1 - 2^(-10t) reaches only about 0.999 at t 1, so time ≥ 1 returns exactly to.
				return time >= 1.0 ? to : (to - from) * (-Mathf.Pow(2, -10 * time) + 1) + from;
			}
		//跳ね返り
		case ETweenType.OutBounce:
			{
				// Four parabolic pieces split at 1/2.75, 2/2.75 and 2.5/2.75. Each later piece
				// starts and ends on to and dips to 0.75, 0.9375 and 0.984375 of the change. For
				// example, at time 1 the last piece gives 7.5625·(0.125/2.75)² + 0.984375 = 1.
				if (time < 1 / 2.75f) 
				{
					return (to - from) * (7.5625f * time * time) + from;
				}
				else if (time < 2 / 2.75f) 
				{
					return (to - from) * (7.5625f * (time -= 1.5f / 2.75f) * time + 0.75f) + from;
				}
				else if (time < 2.5f / 2.75f)
				{
					return (to - from) * (7.5625f * (time -= 2.25f / 2.75f) * time + 0.9375f) + from;
				}
				else 
				{
					return (to - from) * (7.5625f * (time -= 2.625f / 2.75f) * time + 0.984375f) + from;
				}
			}
		//あなろぐ・InToOut
		case ETweenType.InJump:
			{
				// Uses the breakpoints of OutBounce, but after the first rise the pieces are
				// flipped above to. They peak at 1.25, 1.0625 and 1.015625 of the change and end
				// on to when time is 1.
				if (time < 1 / 2.75f) 
				{
					return (to - from) * (7.5625f * time * time) + from;
				}
				else if (time < 2 / 2.75f) 
				{
					return (to - from) * (-7.5625f * (time -= 1.5f / 2.75f) * time + 2.0f-0.75f) + from;
				}
				else if (time < 2.5f / 2.75f)
				{
					return (to - from) * (-7.5625f * (time -= 2.25f / 2.75f) * time + 2.0f-0.9375f) + from;
				}
				else 
				{
					return (to - from) * (-7.5625f * (time -= 2.625f / 2.75f) * time + 2.0f-0.984375f) + from;
				}
			}
		case ETweenType.OutJump:
			{
				if (time < 1 / 2.75f) 
				{
					return (to - from) * (7.5625f * time * time) + from;
				}
				else if (time < 2 / 2.75f) 
				{
					return (to - from) * (-7.5625f * (time -= 1.5f / 2.75f) * (time - 2.0f) + 2.0f - 0.75f) + from;
				}
				else if (time < 2.5f / 2.75f) 
				{
					return (to - from) * (-7.5625f * (time -= 2.25f / 2.75f) * (time - 2.0f) + 2.0f - 0.9375f) + from;
				}
				else 
				{
					return (to - from) * (-7.5625f * (time -= 2.625f / 2.75f) * (time - 2.0f) + 2.0f - 0.984375f) + from;
				}
			}
		//巻きつけTween
		case ETweenType.Back:
			{
				// Back first moves behind from: time 0.5 gives about -0.088 of the change, and
				// time 1 gives to.
				float s = 1.70158f;
				return (to - from) * time * time * ((s + 1) * time - s) + from;
			}
		//sin波として
		//線形補間でやってもいいけど
		case ETweenType.SinCurve:
			{
				// One full sine period per pass: to at time 0.25, from at 0.5, from minus the
				// change at 0.75, and from again at 1. So it never ends on to.
				return Mathf.Sin(time * 2.0f * Mathf.PI) * (to - from) + from;
			}
		default:
			{
				return from;

			}
			
		}

	}

	//-------------------------------------------------------------------
	// float用
	//-------------------------------------------------------------------
	// t = tween 現位置(0～1)
	// b = begin 開始位置
	// c = change 変化量
	// d = duration tween 継続時間
	//-------------------------------------------------------------------
	public static float TweenFloat(ETweenType tween_type, float from, float to, float time)
	{
		// The same curves for a single float, plus InOutCube, Random and Noise1F.
		switch (tween_type) {
		case ETweenType.Linear:
			return Mathf.Lerp(from, to, time);
		case ETweenType.InQuad:
			{
				return (to - from) * time * time + from;
			}
		case ETweenType.OutQuad:
			{
				return -(to - from) * time * (time - 2) + from;
			}
		case ETweenType.InCube:
			{
				return (to - from) * time * time * time + from;
			}
		case ETweenType.OutCube:
			{
				time--;
				return (to - from) * (time * time * time + 1) + from;
			}
		case ETweenType.InOutQuad:
			{
				time *= 2.0f;
				if (time < 1) 
				{
					return (to - from) / 2 * time * time + from;
				}
				else
				{
					return -(to - from) / 2 * ((time -= 1) * (time - 2) - 1) + from;
				}
			}
		case ETweenType.InOutCube:
			{
				// Example: time 0.75 doubles to 1.5 and shifts to -0.5, giving (-0.125 + 2) / 2 =
				// 0.9375 of the change.
				time *= 2.0f;
				if (time < 1) {
					return (to - from) / 2 * time * time * time + from;
				} else {
					return (to - from) / 2 * ((time-=2) * time * time + 2) + from;
				}
			}
		case ETweenType.OutExpo:
			{
				return time >= 1.0 ? to : (to - from) * (-Mathf.Pow(2, -10 * time) + 1) + from;
			}
		//跳ね返り
		case ETweenType.OutBounce:
			{
				if (time < 1        / 2.75f) 
				{
					return (to - from) * (7.5625f * time * time) + from;
				}
				else if (time < 2 / 2.75f) 
				{
					return (to - from) * (7.5625f * (time -= 1.5f        / 2.75f) * time + 0.75f) + from;
				}
				else if (time < 2.5f        / 2.75f)
				{
					return (to - from) * (7.5625f * (time -= 2.25f        / 2.75f) * time + 0.9375f) + from;
				}
				else 
				{
					return (to - from) * (7.5625f * (time -= 2.625f / 2.75f) * time + 0.984375f) + from;
				}
			}
		//あなろぐ・InToOut
		case ETweenType.InJump:
			{
				if (time < 1 / 2.75f) 
				{
					return (to - from) * (7.5625f * time * time) + from;
				}
				else if (time < 2 / 2.75f) 
				{
					return (to - from) * (-7.5625f * (time -= 1.5f / 2.75f) * time + 2.0f-0.75f) + from;
				}
				else if (time < 2.5f / 2.75f)
				{
					return (to - from) * (-7.5625f * (time -= 2.25f / 2.75f) * time + 2.0f-0.9375f) + from;
				}
				else 
				{
					return (to - from) * (-7.5625f * (time -= 2.625f / 2.75f) * time + 2.0f-0.984375f) + from;
				}
			}

			case ETweenType.OutJump:
			{
				if (time < 1 / 2.75f) 
				{
					return (to - from) * (7.5625f * time * time) + from;
				}
				else if (time < 2 / 2.75f) 
				{
					return (to - from) * (-7.5625f * (time -= 1.5f / 2.75f) * (time - 2.0f) + 2.0f - 0.75f) + from;
				}
				else if (time < 2.5f / 2.75f) 
				{
					return (to - from) * (-7.5625f * (time -= 2.25f / 2.75f) * (time - 2.0f) + 2.0f - 0.9375f) + from;
				}
				else 
				{
					return (to - from) * (-7.5625f * (time -= 2.625f / 2.75f) * (time - 2.0f) + 2.0f - 0.984375f) + from;
				}
			}
		//sin波として
		//線形補間でやってもいいけど
		case ETweenType.SinCurve:
			{
				return Mathf.Sin(time * 2.0f * Mathf.PI) * (to - from) + from;
			}
		case ETweenType.Random:
			{
				// Ignores time and picks a new value between from and to on every call, so an
				// updateImpl using it jumps each frame.
				return Random.Range(from, to);
			}
		case ETweenType.Noise1F:
			{
				// Ignores time; returns Util.Noise1F of from, scaled by to.
				from = Util.Noise1F(from);
				return from * to;
			}
		default:
			{
				return from;
			}
		}

	}

}
