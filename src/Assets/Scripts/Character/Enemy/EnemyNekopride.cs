/*
 * A summoner used by three cat variants. When isCastReady(4) passes and a 20% roll succeeds, it
 * charges for 3 turns. castEnemyAttack then spawns whatever createRandomEnemy returns in front of
 * it and returns null instead of attacking.
 */
using UnityEngine;

public class EnemyNekopride : Enemy
{
	public EnemyNekopride ()
	{
	}

	protected override void beforeSetupImpl ()
	{
		if (mEnemyID == EEnemyID.Nekopride) {
			cAnimWalk = 74;	
		} else if (mEnemyID == EEnemyID.Myagoralle) {
			cAnimWalk = 128;	
		} else if (mEnemyID == EEnemyID.CatWalk) {
			cAnimWalk = 136;	
		}
		cAnimWalkLoop = 4;
		cMaxSearchDistance = 8;
		cAttackFrame = 26;
		cAttackPingFrame = 7;
	}

	protected override bool moveUnique ()
	{
		if (isCastReady (4) && Util.ODDS100 (20)) {
			mAttackMode = 1;
			castCharge (null, 3);
			return true;
		}
		return false;
	}

	protected override Magic castEnemyAttack ()
	{
		if (mAttackMode == 1) {
			lookAkari ();
			getCharaManager().tryCreateEnemy (getCharaManager().createRandomEnemy (), getFront (1));
			getAudio ().playSE (ESeID.Smoke);
			mAttackMode = 0;
			return null;
		}
		// Outside mode 1 it makes the ordinary attack.
		return base.castEnemyAttack ();
	}
}
