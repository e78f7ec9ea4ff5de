/*
 * Defines a slug enemy family that can eat an item lying on its own tile to level up, while the
 * Beelzebub ID instead spits a dark debuff spell from range. Eating is a two-step handshake.
 * moveUnique takes the item, sets mAttackMode to 1 and starts castCharge. castEnemyAttack later
 * sees mode 1, resets it and calls levelUp.
 */
using UnityEngine;

public class EnemySlug : Enemy
{	
	const int cAttackChargeFrame = 13;
	
	public EnemySlug() : base()
	{
	}

	protected override void beforeSetupImpl()
	{
		if (mEnemyID == EEnemyID.HungrySlug) {
			cAnimWalk = 26;
		} else if (mEnemyID == EEnemyID.GluttonySlug) {
			cAnimWalk = 216;
		} else if (mEnemyID == EEnemyID.Beelzebub) {
			cAnimWalk = 222;
		}
		cAnimWalkLoop = 3;
		cMaxSearchDistance = 4;
		cAttackFrame = 26;
		cAttackPingFrame = 20;
	}

	/// <summary>
	/// Empty override, so the base start-of-attack behavior is not run.
	/// </summary>
	protected override void startAttack()
	{
		// 突進・・・？　無さそうだ
	}
	
	protected override bool moveUnique()
	{
		// Any slug except Beelzebub, once isCastReady(3) holds, moves the item on its tile into
		// mItems. If there is no item it falls through to the next check.
		if (isCastReady(3) && mEnemyID != EEnemyID.Beelzebub) {
			Item haraheri = getWorld().getItemManager().pickFloorItem(getPosition());
			if (haraheri != null) {
				mItems.Add(haraheri);
				mAttackMode = 1;
				castCharge(null, 3);
				return true;
			}
		}
		
		if (mEnemyID == EEnemyID.Beelzebub && isCastReady(4) && Util.ODDS100(30)) {
			// Turns toward the target first, so the spit leaves in its direction.
			Point2D mov = GameUtil.GetHVtoTarget(getPosition(), getCharaManager().getAkari().getPosition());
			changeDirec(mov.x, mov.y);
			Magic mag = new Magic();
			mag.setup("SlugSpit", 15, 0, EArea.ROCKON, EGraphicType.Enemymagic, EElemental.Dark, 2);
			mag.addSpecial(ESpecial.Smell);
			mag.addSpecial(ESpecial.Debuff);
			attackSpell(mag, getCharaManager().getAkari());
			return true;
		}
		
		return false;
	}

	protected override Magic castEnemyAttack()
	{
		// GluttonySlug's plain attack becomes an AREA1 hit at its Attack stat carrying Smell and
		// Debuff. Other IDs in mode 0 use the base attack.
		if (mAttackMode == 0 && mEnemyID == EEnemyID.GluttonySlug) {
			Magic mag = new Magic();
			mag.setup("SlugAttack", getStatus().Attack, 0, EArea.AREA1, EGraphicType.Invalid, EElemental.None, 0);
			mag.addSpecial(ESpecial.Smell);
			mag.addSpecial(ESpecial.Debuff);
			return mag;
		} else if (mAttackMode == 1) {
			// 近くのアイテムを食べる
			mAttackMode = 0;
			levelUp();
			return null;
		}
		return base.castEnemyAttack();
	}
	
	protected override void updateAttackMove()
	{
		// Quadratic ease-in between 0 and 15 dots over the whole 26-frame attack, starting at
		// state frame 0.
		float distance = Ease.InQuad(0f, 15f, Util.TurnBack01(getStateFrame(), cAttackFrame));
		Point2D mov = GameUtil.GetHVFromEDirec(mDirec);
		mOuterOffset = new Vector3(mov.x * distance * cDotSize, 0f, mov.y * distance * cDotSize);
	}
}
