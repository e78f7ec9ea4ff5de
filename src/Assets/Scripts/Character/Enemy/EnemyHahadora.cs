/*
 * A summoner used by three Hahadoragora variants. When isCastReady passes for mSearchDist and a
 * 30% roll succeeds, moveUnique sets mAttackMode to 1 and charges for mChargeTime. castEnemyAttack
 * then spawns a random child of the matching variant in front. Variants from HahadoragoraB up also
 * spawn a second child via getFront(-1).
 */
using UnityEngine;

public class EnemyHahadora : Enemy
{
	/// <summary>
	/// Charge turns before the summon; the B and S variants shorten it to 2 and 1.
	/// </summary>
	int mChargeTime = 3;
	int mSearchDist = 4;
	public EnemyHahadora ()
	{
	}

	protected override void beforeSetupImpl ()
	{
		if (mEnemyID == EEnemyID.Hahadoragora) {
			cAnimWalk = 112;
		} else if (mEnemyID == EEnemyID.HahadoragoraB) {
			cAnimWalk = 120;
			mChargeTime = 2;
		} else if (mEnemyID == EEnemyID.HahadoragoraS) {
			cAnimWalk = 128;
			mChargeTime = 1;
			mSearchDist = 5;
		}
		cAnimWalkLoop = 4;
		cMaxSearchDistance = 5;
		cAttackFrame = 26;
		cAttackPingFrame = 7;
	}

	protected override bool moveUnique ()
	{
		if (isCastReady (mSearchDist) && Util.ODDS100 (30)) {
			mAttackMode = 1;
			castCharge (null, mChargeTime);
			return true;
		}
		return false;
	}

	protected override Magic castEnemyAttack ()
	{
		if (mAttackMode == 0) {
			return base.castEnemyAttack ();
		} else if (mAttackMode == 1) {
			lookAkari ();
			EEnemyID[] slist;
			if (mEnemyID == EEnemyID.Hahadoragora) {
				slist = new EEnemyID[] {
					EEnemyID.Anidoragora,
					EEnemyID.Otodoragora,
					EEnemyID.Imodoragora,
					EEnemyID.Anedoragora
				};
			} else if (mEnemyID == EEnemyID.HahadoragoraB) {
				slist = new EEnemyID[] {
					EEnemyID.AnidoragoraB,
					EEnemyID.OtodoragoraB,
					EEnemyID.ImodoragoraB,
					EEnemyID.AnedoragoraB
				};
			} else {
				slist = new EEnemyID[] {
					EEnemyID.AnidoragoraS,
					EEnemyID.OtodoragoraS,
					EEnemyID.ImodoragoraS,
					EEnemyID.AnedoragoraS
				};
			}
			// Range(0, 4) covers all four entries of each list.
			getCharaManager().tryCreateEnemy (slist [UnityEngine.Random.Range (0, 4)], getFront (1));
			// This relies on enum order: every ID at or after HahadoragoraB spawns the extra
			// child.
			if (mEnemyID >= EEnemyID.HahadoragoraB) {
				getCharaManager().tryCreateEnemy (slist [UnityEngine.Random.Range (0, 4)], getFront (-1));
			}
			getAudio ().playSE (ESeID.Smoke);
		}
		mAttackMode = 0;
		return null;
	}
}
