/*
 * Fear, Terror, Bugaboo and Spirit share this class. They differ in walk and attack frames and in
 * the status special added to their single-area attack. inBlitz reports true while the enemy is
 * moving within distance 10 of Akari, and otherwise falls back to the Blitz buff.
 */
using UnityEngine;
using System;

public class EnemyFear : Enemy
{
	private const int cAttackChargeFrame = 13;
	/// <summary>
	/// Not const because beforeSetupImpl sets it per type.
	/// </summary>
	private int cAnimAttack = 64;

	public EnemyFear ()
	{
	}

	protected override void beforeSetupImpl ()
	{
		if (mEnemyID == EEnemyID.Fear) {
			cAnimWalk = 48;
			cAnimAttack = 64;
		} else if (mEnemyID == EEnemyID.Terror) {
			cAnimWalk = 48;
			cAnimAttack = 56;
		} else if (mEnemyID == EEnemyID.Bugaboo) {
			cAnimWalk = 66;
			cAnimAttack = 74;
		} else if (mEnemyID == EEnemyID.Spirit) {
			cAnimWalk = 84;
			cAnimAttack = 92;
		}
		cAnimWalkLoop = 4;
		cMaxSearchDistance = 8;
		cAttackFrame = 26;
		cAttackPingFrame = 20;
	}

	protected override void startAttack ()
	{
		// When facing upward, the attack uses frames five past the base.
		mImageID = cAnimAttack + (GameUtil.isTop (mDirec) ? 5 : 0);
		setCurrentAnimFrameData ();
	}

	protected override void updateAttackMove ()
	{
	}

	public override bool inBlitz ()
	{
		if (getState () == ECharaState.Move && getAkariDistance () < 10) {
			return true;
		}
		return isBuffed (EBuff.Blitz);
	}

	protected override Magic castEnemyAttack ()
	{
		Magic magic = new Magic ();
		// The damage is the enemy's own Attack stat, applied to AREA1 with no graphic.
		magic.setup ("FearAttack", getStatus ().Attack, 0, EArea.AREA1, EGraphicType.Invalid, EElemental.None, 0);
		if (mEnemyID == EEnemyID.Fear || mEnemyID == EEnemyID.Spirit) {
			magic.addSpecial (ESpecial.Curse);
			magic.addSpecial (ESpecial.Debuff);
		} else if (mEnemyID == EEnemyID.Terror) {
			magic.addSpecial (ESpecial.Silent);
		} else if (mEnemyID == EEnemyID.Bugaboo) {
			// Bugaboo adds a random special cast from 1 to 11, because the upper bound of Range is
			// excluded.
			magic.addSpecial ((ESpecial)UnityEngine.Random.Range (1, 12));
		}
		return magic;
	}
}
