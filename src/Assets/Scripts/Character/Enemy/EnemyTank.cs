/*
 * Defines tank enemies that fight at range with a line cannon. moveUnique checks three branches in
 * order: a one-time shield for IDs BigMaus through Tank when within 6 of mpAkari, an
 * eight-direction scan for the Tank ID, and otherwise aiming along the current facing when close.
 * A true return spends the turn. The attack move is a recoil that pulls the sprite back after the
 * charge frames.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyTank : Enemy
{
	const int cAttackChargeFrame = 13;
	
	/// <summary>
	/// Set once the shield is cast, so each tank shields at most once.
	/// </summary>
	bool mBarrierFlag;
	/// <summary>
	/// Set by setParam. It removes the idle turn spent when mpAkari is 4 to 6 away but not in the
	/// firing line.
	/// </summary>
	bool mFuryMode;
	
	public EnemyTank() : base()
	{
	}
	
	protected override void beforeSetupImpl()
	{
		if (mEnemyID == EEnemyID.MajinTank) {
			cAnimWalk = 192;
		} else if (mEnemyID == EEnemyID.PanzerFaust) {
			cAnimWalk = 200;
		} else if (mEnemyID == EEnemyID.BigMaus) {
			cAnimWalk = 208;
		} else if (mEnemyID == EEnemyID.Tank) {
			cAnimWalk = 216;
		} else if (mEnemyID == EEnemyID.WeakTank) {
			cAnimWalk = 192;
		}
		cAnimWalkLoop = 4;
		cMaxSearchDistance = 8;
		cAttackFrame = 26;
		cAttackPingFrame = cAttackChargeFrame; // 遠距離なので、コレでOKだろう
		cMPBarYOffset = 70;
	}
	
	protected override void startAttack()
	{
	}
	
	protected override void updateAttackMove()
	{
		int  chargeFrame = Mathf.Max(0, getStateFrame() - cAttackChargeFrame);
		// Before frame 13, chargeFrame is 0. After it, the eased value moves between 0 and -5 dots
		// over 13 frames, so the offset points against the facing.
		float distance = Ease.OutCube(0f, -5f, Util.TurnBack01(chargeFrame, cAttackFrame - cAttackChargeFrame));
		Point2D mov = GameUtil.GetHVFromEDirec(mDirec);
		mOuterOffset = new Vector3(mov.x * distance * cDotSize, 0f, mov.y * distance * cDotSize);
	}
	
	protected override bool moveUnique()
	{
		// Relies on EEnemyID order, so BigMaus through Tank qualify. Because this branch comes
		// first, a qualifying tank within 6 shields before any scan or shot.
		if (mEnemyID >= EEnemyID.BigMaus && mEnemyID <= EEnemyID.Tank
			&& getAkariDistance() <= 6 && !mBarrierFlag) {
			Magic mag = new Magic();
			mag.setup("Tank Barrier", 30, 0, EArea.SELF, EGraphicType.Flash, EElemental.Metal, 0);
			mag.addSpecial(ESpecial.Shield);
			attackSpell(mag, null);
			mBarrierFlag = true;
			return true;
		} else if (mEnemyID == EEnemyID.Tank) {
			// 八方への攻撃チェック
			for (EDirec10 direc = EDirec10.LeftBottom; direc <= EDirec10.RightTop; ++direc) {
				if (direc == EDirec10.Neutral) {
					continue;
				}
				
				List<Point2D> points = getMagicManager().calcArea(getPosition(), direc, EArea.LINE);
				for (int i = 0, e = points.Count; i < e; ++i) {
					CharaBase target = getCharaManager().findChara(points[i]);
					if (target != null) {
						// If that first character is mpAkari, the direction is abandoned, so this
						// branch fires only at other characters.
						if (target.isAkari()) {
							break;
						}
						
						Point2D mov = GameUtil.GetHVFromEDirec(direc);
						changeDirec(mov.x, mov.y);
						Magic mag = new Magic();
						mag.setup("Cannon", getStatus().Attack, 0, EArea.LINE, EGraphicType.EnemymagicB, EElemental.Metal, 0);
						mag.addSpecial(ESpecial.Bomb);
						attackSpell(mag, target);
						return true;
					}
				}
			}
		} else if (getAkariDistance() <= 6) {
			lookAkari();
			
			// 射撃できるかチェック
			List<Point2D> points = getMagicManager().calcArea(getPosition(), getDirec(), EArea.LINE);
			for (int i = 0, e = points.Count; i < e; ++i) {
				if (points[i] == mpAkari.getPosition()) {
					Magic mag = new Magic();
					mag.setup("Cannon", getStatus().Attack, 0, EArea.LINE, EGraphicType.EnemymagicB, EElemental.Metal, 0);
					mag.addSpecial(ESpecial.Bomb);
					attackSpell(mag, mpAkari);
					return true;
				}
			}
			
			// Returning true without acting spends the turn on the turn made by lookAkari.
			if (!mFuryMode && getAkariDistance() >= 4) {
				// 向きを合わせるためにターン
				return true;
			}
		}
		return false;
	}
	
	public override void setParam(int param0, int param1 = 0, int param2 = 0)
	{
		mFuryMode = true;
	}
}
