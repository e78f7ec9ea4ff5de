/*
 * Defines a guarding enemy family that lunges with a cubic ease and can hand out the GuardM buff.
 * moveUnique chooses the guard cast by setting mAttackMode to 1 before castCharge, and
 * castEnemyAttack later reads that mode, applies the buff and resets it to 0. As a friend it buffs
 * itself and mpAkari; otherwise it buffs nearby enemies. setParam pins it in place.
 */
using UnityEngine;

public class EnemyPaladin : Enemy
{	
	const int cAttackChargeFrame = 13;
	
	/// <summary>
	/// Set by setParam. While true, moveUnique returns true on every call and attacks mpAkari only
	/// when it is at skew distance 1.
	/// </summary>
	bool mIsNoMoveMode;
	
	public EnemyPaladin() : base()
	{
	}
	
	protected override void beforeSetupImpl()
	{
		if (mEnemyID == EEnemyID.Paladin) {
			cAnimWalk = 8;
		} else if (mEnemyID == EEnemyID.Guardian) {
			cAnimWalk = 16;
		} else if (mEnemyID == EEnemyID.Champion) {
			cAnimWalk = 24;
		}
		cAnimWalkLoop = 4;
		cMaxSearchDistance = 8;
		cAttackFrame = 26;
		cAttackPingFrame = 20;
		cMPBarYOffset = 85;
	}
	
	protected override void updateAttackMove()
	{
		// Cubic ease-in between 0 and 15 dots over the whole 26-frame attack, starting at state
		// frame 0 with no charge delay.
		float distance = Ease.InCube(0f, 15f, Util.TurnBack01(getStateFrame(), cAttackFrame));
		Point2D mov = GameUtil.GetHVFromEDirec(mDirec);
		mOuterOffset = new Vector3(mov.x * distance * cDotSize, 0f, mov.y * distance * cDotSize);
	}

	protected override bool moveUnique()
	{
		if (mIsNoMoveMode) {
			if (GameUtil.GetDistanceSkew(getPosition(), mpAkari.getPosition()) == 1) {
				attack(mpAkari, true);
			}
			return true;
		}

		// The guard cast needs isCastReady(6), a 30 percent roll and no GuardM on itself. As a
		// friend it also skips when mpAkari already has GuardM.
		if (isCastReady(6) && Util.ODDS100(30) && !isBuffed(EBuff.GuardM)) {
			// すでに掛かっていたらやめとく
			if (isFriend() && mpAkari.isBuffed(EBuff.GuardM)) {
				return false;
			}
			lookAkari();
			mAttackMode = 1;
			castCharge(null, 2);
			return true;
		}
		return false;
	}
	
	protected override Point2D calcMoveTarget(out CharaBase target)
	{		
		Point2D point = base.calcMoveTarget(out target);
		// Only one axis is ever zeroed. If the horizontal step alone hits a wall, x is dropped;
		// otherwise, if the vertical step alone does, y is dropped. For example, (1,1) with walls
		// on both axes becomes (0,1).
		if (getWorld().isWall(getPosition().offset(point.x, 0))) {
			point.x = 0;
		} else if (getWorld().isWall(getPosition().offset(0, point.y))) {
			point.y = 0;
		}
		return point;
	}
	
	protected override Magic castEnemyAttack()
	{
		// Mode 0 uses the base attack. Mode 1 applies GuardM and returns null, so no attack magic
		// comes out of it.
		if (mAttackMode == 0) {
			return base.castEnemyAttack();
		} else if (mAttackMode == 1) {
			// ガードモード
			if (isFriend()) {
				getMagicManager().emitAlterEffect(EAlterEffectID.Flash, mpAkari.getPositionDirect());
				getMagicManager().emitAlterEffect(EAlterEffectID.Flash, getPositionDirect());
				mpAkari.addBuff(EBuff.GuardM, 0);
				addBuff(EBuff.GuardM, 0);
			} else {
				// Each enemy in the manager's list within GameUtil.GetDistance 2 of this one gets
				// a flash and GuardM.
				for (int i = 0, e = getCharaManager().getEnemyNum(); i < e; i++) {
					if (GameUtil.GetDistance(getCharaManager().getEnemy(i).getPosition(), getPosition()) <= 2) {
						getMagicManager().emitAlterEffect(EAlterEffectID.Flash, getCharaManager().getEnemy(i).getPositionDirect());
						getCharaManager().getEnemy(i).addBuff(EBuff.GuardM, 0);
					}
				}
			}
		}
		mAttackMode = 0;
		return null;
	}
	
	public override void setParam(int param0, int param1 = 0, int param2 = 0)
	{
		// All three parameters are ignored; any call switches on the stationary mode.
		mIsNoMoveMode = true;
	}
}
