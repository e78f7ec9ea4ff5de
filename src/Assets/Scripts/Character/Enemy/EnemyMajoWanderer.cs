/*
 * A Wanderer that takes no damage. As a friend, it takes one step toward mTempPos when that is set
 * and then clears it; otherwise it starts a move in a random direction every tenth turn. setParam
 * marks it as an event wanderer, getParam reports that as 1 or 0, and dying adds white smoke and a
 * sound.
 */
using System.CodeDom;
using UnityEngine;

public class EnemyMajoWanderer : Enemy
{
	bool mIsEventWanderer;
	int mTurn;

	public EnemyMajoWanderer ()
	{
	}

	protected override void beforeSetupImpl ()
	{
		mEnemyID = EEnemyID.Wanderer;
		cAnimWalk = 16;
		cAnimWalkLoop = 4;

		cMaxSearchDistance = 8;
		cAttackFrame = 26;
		cAttackPingFrame = 20;
	}

	protected override void startAttack ()
	{
	}

	protected override void setDirecAnim (int base_frame, int loop_frame)
	{
		mImageID = base_frame;
		setFlip (GameUtil.isLeft (mDirec));
		setCurrentAnimFrameData ();
	}

	protected override void updateAttackMove ()
	{
	}

	protected override bool moveFriend ()
	{
		// A negative x means no pending target. Each axis is clamped to -1, 0 or 1, so dx = -3 and
		// dy = 0 gives a move of (-1, 0).
		if (mTempPos.x >= 0) {
			int dx = mTempPos.x - getPosition ().x;
			int dy = mTempPos.y - getPosition ().y;
			int h = dx < 0 ? -1 : dx > 0 ? 1 : 0;
			int v = dy < 0 ? -1 : dy > 0 ? 1 : 0;		
			tryMove (h, v, null, false);
			// The target is cleared after a single step, so a far target is only approached one
			// tile each time it is set.
			mTempPos.set (-1, -1);
			return true;
		}
		mTurn++;
		// mTurn only counts turns without a pending target.
		if (mTurn % 10 == 0) {
			Point2D direc = GameUtil.GetHVFromEDirec (GameUtil.GetRandomDirec (false));
			beginMove (direc.x, direc.y, false);
		}
		return true;
	}

	protected override float dealDamageImpl (Magic magic, float damage, CharaBase caster)
	{
		return 0;
	}

	public override void setParam (int param0, int param1 = 0, int param2 = 0)
	{
		mIsEventWanderer = true;
	}

	public override int getParam (int param0)
	{
		return mIsEventWanderer ? 1 : 0;
	}

	protected override void die_impl ()
	{
		base.die_impl ();
		
		getMagicManager().emitAlterEffect (EAlterEffectID.SmokeWhite, getPositionDirect ());
		getAudio ().playSE (ESeID.Smoke);
	}
}
