/*
 * Drives one spell's visual effect each physics frame. init parents it under the world's effect
 * root, turns its "plane" child to face the cast, and sets a starting velocity for its movement
 * type. FixedUpdate then moves it, counts down its life and destroys it. When a Linear, EaseIn or
 * EaseOut effect reaches or passes its destination, or a Parabolic or Fall effect reaches its last
 * frame, invokeChain starts the queued follow-up effects, shows hits and plays the sound, and a
 * main-attack effect also calls hitMagic on the parent. Chain data and flags must be set before
 * that moment.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectBase : MonoBehaviour
{
	private MagicManager mpParent;
	private Transform mEffectEntity;
	private Transform mEffectPlane;
	private Vector3 mDestination;

	public EEffectType cType = EEffectType.Invalid;
	public int cLife;
	const float cGravity = 0.02f;
	Vector3 mVelocity = Vector3.zero;
	Vector3 mTargetVelocity = Vector3.zero;
	public bool cEnableBeginScale;
	public Vector3 cBeginScale = new Vector3(0,0,0);
	public Vector3 cBeginOffset = new Vector3(0, 0, 0.2f);
	Vector3 mPlanePosition = Vector3.zero;
	/// <summary>
	/// Squared distance to the destination on the previous frame; it starts large so the first
	/// frame never counts as moving away.
	/// </summary>
	float mPrevMagnitude = 65535;
	public bool cRotateWithCaster = true;
	public Vector3 cRotation = new Vector3(0,0,0);
	public float cSpeed = 0.4f;
	/// <summary>
	/// Frames left to live; at zero or below no countdown runs, so the effect is never destroyed by
	/// age.
	/// </summary>
	int mLife;

	List<CharaBase> mDamagedChara = new List<CharaBase>();

	List<EffectChain> mChainEffect = new List<EffectChain>();
	ESeID mChainSound;

	bool mIsMainAttack;
	bool mIsPowerLess;

	public EEffectType getEffectType()
	{
		return cType;
	}

	public void init(MagicManager parent, Vector3 pos)
	{
		init(parent, EDirec10.Right, pos, pos);
	}

	/// <summary>
	/// Expects a child named "plane"; mEffectPlane is used later without a null check.
	/// </summary>
	public void init(MagicManager parent, EDirec10 direc, Vector3 src, Vector3 dest)
	{
		mpParent = parent;

		mEffectEntity = gameObject.transform;
		mEffectEntity.SetParent(parent.getWorld().getRootEffect());
		mEffectPlane = mEffectEntity.Find("plane");
		mDestination = dest;
		mEffectEntity.position = src;

		if (cRotateWithCaster)
		{
			
			// Fall and Actor take their angle from the caster's facing, mirroring the plane and
			// reversing the direction when it faces left; other types aim along src to dest in the
			// XZ plane.
			float d = 0.0f;
			if (cType == EEffectType.Fall || cType == EEffectType.Actor)
			{
				if (GameUtil.isLeft(direc))
				{
					mEffectPlane.localScale = new Vector3(mEffectPlane.localScale.x * -1, mEffectPlane.localScale.y, mEffectPlane.localScale.z);
					d = GameUtil.GetDegreeFromEDirec(GameUtil.Reverse(direc));
				}
				else d = GameUtil.GetDegreeFromEDirec(direc);
			}
			else d = -Mathf.Rad2Deg * (Mathf.Atan2(dest.z - src.z, dest.x - src.x));

			// The plane's y and z offset is removed before rotating about the entity and added
			// back afterwards, so only the x offset swings around.
			Vector3 p = mEffectPlane.localPosition;
			mEffectPlane.localPosition = new Vector3(p.x, 0, 0);
			mEffectPlane.RotateAround(mEffectEntity.position, -mEffectPlane.forward, d);
			mEffectPlane.localPosition += new Vector3(0, p.y, p.z);
		}
		mLife = cLife;
		// cRotation is a public field, so this flip changes the component's own spin for
		// left-facing casts.
		if (cType != EEffectType.Fall && GameUtil.isLeft(direc))
		{
			cRotation.z *= -1;
		}

		if (cEnableBeginScale)
		{
			mEffectPlane.localScale = cBeginScale;
			// Stores the rest position before the world-space offset so FixedUpdate can ease the
			// plane back to it.
			mPlanePosition = mEffectPlane.localPosition;
			mEffectPlane.Translate(cBeginOffset, Space.World);
		}

		if (cType == EEffectType.Linear || cType == EEffectType.EaseIn || cType == EEffectType.EaseOut)
		{
			mTargetVelocity = cSpeed * Vector3.Normalize(dest - src);
		}
		else if (cType == EEffectType.Parabolic)
		{
			mVelocity = (dest - src) / cLife;
			// Horizontal speed covers dest minus src in cLife frames; y adds 0.5*cLife*cGravity to
			// offset gravity, e.g. cLife 50 adds 0.5 per frame.
			mVelocity.y = (dest.y - src.y) / cLife + 0.5f * cLife * cLife * cGravity / cLife;
		}

	}

	public void inuseSharedMaterial()
	{
		UVPatternAnim anim = mEffectPlane.GetComponent<UVPatternAnim>();
		if (anim)
		{
			anim.useSharedMaterial = false;
		}
	}


	void FixedUpdate()
	{
		// The countdown runs before movement, so the frame that reaches zero destroys the effect
		// without moving it; with cLife 1 it dies before any chain fires.
		if (mLife > 0)
		{
			if (--mLife <= 0)
			{
				destroy();
				return;
			}
		}

		if (cEnableBeginScale)
		{
			// Each frame, scale moves 20% of the way toward one and position moves 5% toward the
			// stored rest spot.
			mEffectPlane.localScale = Vector3.Lerp(mEffectPlane.localScale, Vector3.one, 0.2f);
			mEffectPlane.localPosition = Vector3.Lerp(mEffectPlane.localPosition, mPlanePosition, 0.05f);
		}
		if (!cRotateWithCaster)
		{
			if (mEffectPlane)
			{
				mEffectPlane.Rotate(cRotation, Space.World);
			}
		}

		if (cType == EEffectType.Linear || cType == EEffectType.EaseIn || cType == EEffectType.EaseOut)
		{
			// Linear closes 20% of the gap to the target speed each frame and EaseIn only 10%, so
			// EaseIn speeds up more slowly.
			if (cType == EEffectType.Linear)
			{
				mVelocity = Vector3.Lerp(mVelocity, mTargetVelocity, 0.2f);
			}
			else if (cType == EEffectType.EaseIn)
			{
				mVelocity = Vector3.Lerp(mVelocity, mTargetVelocity, 0.1f);
			}
			else if (cType == EEffectType.EaseOut)
			{
				// 着弾地点の手前 2 で減速する
				mVelocity = Vector3.Lerp(Vector3.zero, mTargetVelocity, (mDestination - mEffectEntity.position).magnitude * 0.5f);
			}

			mEffectEntity.position += mVelocity;


			// A rise in distance catches a step that jumps past the destination, since the
			// distance can then stay above 0.1.
			float magnitude = (mDestination - mEffectEntity.position).sqrMagnitude;
			if (magnitude < 0.1f || magnitude > mPrevMagnitude)
			{
				invokeChain();
				if (mIsMainAttack)
				{
					mpParent.hitMagic();
				}
				// あと数フレームで終了します
				mLife = 1;
				return;
			}

			mPrevMagnitude = magnitude;
		}
		else if (cType == EEffectType.Parabolic)
		{
			mVelocity.y -= cGravity;
			mEffectEntity.position += mVelocity;

			// mLife is 1 on the last live frame after this frame's decrement; the next frame
			// destroys the effect.
			if (mLife == 1)
			{
				invokeChain();
				if (mIsMainAttack)
				{
					mpParent.hitMagic();
				}
			}
		}
		else if (cType == EEffectType.Fall)
		{
			if (mLife == 1)
			{
				invokeChain();
				if (mIsMainAttack)
				{
					mpParent.hitMagic();
				}
			}
		}
		else if (cType == EEffectType.Actor)
		{
			// ACTORは何もしない
		}
	}

	/// <summary>
	/// 自身を破棄する
	/// </summary>
	public void destroy()
	{
		Destroy(gameObject);
	}

	/// <summary>
	/// 破棄したときに連鎖する他のエフェクトを設定する
	/// </summary>
	/// <param name="effect_id"> エフェクト番号 </param>
	/// <param name="damaged_chara"> 表示位置となるキャラ </param>
	public void setChainEffect(EAlterEffectID effect_id, CharaBase damaged_chara, bool is_shared = true)
	{
		// Captures the character's position now, not when the chain fires, and also registers the
		// character for showHit.
		mChainEffect.Add(new EffectChain(0, effect_id, damaged_chara.getPosition().ToVec3(), is_shared));
		mDamagedChara.Add(damaged_chara);
	}

	public void setChainEffect(EAlterEffectID effect_id, Vector3 pos, bool is_shared = true)
	{
		mChainEffect.Add(new EffectChain(0, effect_id, pos, is_shared));
	}

	/// <summary>
	/// 破棄したときに鳴らすサウンド
	/// </summary>
	public void setChainSound(ESeID se)
	{
		mChainSound = se;
	}

	/// <summary>
	/// Registers a character for showHit without queueing an effect at its position.
	/// </summary>
	public void setTargetChara(CharaBase damaged_chara)
	{
		mDamagedChara.Add(damaged_chara);
	}

	// 各連鎖情報を行う
	public void invokeChain()
	{
		// Tells chainEffect whether a chain sound will also play.
		bool se_play = mChainSound == ESeID.None ? false : true;

		for (int i = 0, size = mChainEffect.Count; i < size; ++i)
		{
			mpParent.chainEffect(mChainEffect[i], se_play);
		}
		for (int i = 0, size = mDamagedChara.Count; i < size; ++i)
		{
			// Effects marked powerless pass false to showHit.
			mDamagedChara[i].showHit(!mIsPowerLess);
		}
		if(mChainSound != ESeID.None) mpParent.getWorld().getAudio().playSE(mChainSound);
	}

	public void setAsMainAttack()
	{
		mIsMainAttack = true;
	}

	public void setAsPowerLess()
	{
		mIsPowerLess = true;
	}
}
