/*
 * Sets up three enemy IDs with their own walk animation base, search range and attack timing.
 * During an attack it pushes the sprite forward in a lunge after a short charge. It reports blitz
 * while moving near mpAkari, and IDs from OtodoragoraB on can cast a self-targeted wind spell with
 * Boost.
 */
using UnityEngine;

public class EnemyOtodora : Enemy
{	
	const int cAttackChargeFrame = 13;
	
	public EnemyOtodora() : base() {}
	/// <summary>
	/// Only the three listed IDs change cAnimWalk; any other ID keeps the value it already had.
	/// </summary>
	protected override void beforeSetupImpl()
	{
		if (mEnemyID == EEnemyID.Otodoragora) {
			cAnimWalk = 40;
		} else if (mEnemyID == EEnemyID.OtodoragoraB) {
			cAnimWalk = 48;
		} else if (mEnemyID == EEnemyID.OtodoragoraS) {
			cAnimWalk = 56;
		}
		cAnimWalkLoop = 4;
		cMaxSearchDistance = 5;
		cAttackFrame = 26;
		cAttackPingFrame = 20;
	}
	protected override void updateAttackMove()
	{
		// もう私慣れちゃったの、おとどら駒フレーム待ちに・・・
		if (mAnimWaitFrame > 2) {
			// Caps mAnimWaitFrame at 2 on every attack-move call; smaller values are left as they
			// are.
			mAnimWaitFrame = 2;
		}
		
		// Nothing moves for the first 13 state frames. After that Util.TurnBack01 runs over the
		// remaining 26 - 13 = 13 frames, and Lerp clamps its result to 0..1, so the lunge stays
		// between 0 and 15 dots along the facing direction.
		int  chargeFrame = Mathf.Max(0, getStateFrame() - cAttackChargeFrame);
		float distance = Mathf.Lerp(0f, 15f, Util.TurnBack01(chargeFrame, cAttackFrame - cAttackChargeFrame));
		Point2D mov = GameUtil.GetHVFromEDirec(mDirec);
		mOuterOffset = new Vector3(mov.x * distance * cDotSize, 0f, mov.y * distance * cDotSize);
	}
	
	// とりあえず全てブリッツ使って見る方向で。 2011/10/26
	public override bool inBlitz()
	{
		// Moving within 10 of mpAkari counts as blitz with or without a buff; otherwise only an
		// active Blitz buff does.
		if (getState() == ECharaState.Move && getAkariDistance() < 10) {
			return true;
		}
		return isBuffed(EBuff.Blitz);
	}
	
	protected override bool moveUnique()
	{
		// Relies on EEnemyID order, so OtodoragoraB and every later ID qualify. Even then the cast
		// needs isCastReady(3) and a 30 percent roll.
		if (mEnemyID >= EEnemyID.OtodoragoraB && isCastReady(3) && Util.ODDS100(30)) {
			Magic mag = new Magic();
			mag.setup("BlitzDoragora", 0, 0, EArea.SELF, EGraphicType.Flash, EElemental.Wind, 2);
			mag.addSpecial(ESpecial.Boost);
			attackSpell(mag, mpAkari);
			return true;
		}
		return false;
	}
}
