/*
 * A melee enemy for NinjinBushi, NinjinMusha and NinjinSam, which differ only in walk frames. Its
 * attack holds still for cAttackChargeFrame frames, then lunges up to 15 dots over the remaining
 * frames, with the animation wait capped at 2.
 */
using UnityEngine;
using System.Linq;

public class EnemyNinjin : Enemy
{
	private const int cAttackChargeFrame = 13;

	public EnemyNinjin ()
	{
	}

	protected override void beforeSetupImpl ()
	{
		if (mEnemyID == EEnemyID.NinjinBushi) {
			cAnimWalk = 10;
		} else if (mEnemyID == EEnemyID.NinjinMusha) {
			cAnimWalk = 0;
		} else if (mEnemyID == EEnemyID.NinjinSam) {
			cAnimWalk = 8;
		}

		cAnimWalkLoop = 4;
		cMaxSearchDistance = 6;
		cAttackFrame = 26;
		cAttackPingFrame = 20;
	}

	protected override void startAttack ()
	{
	}

	protected override void updateAttackMove ()
	{
		if (mAnimWaitFrame > 2) {
			mAnimWaitFrame = 2;
		}
		// For example, at state frame 20 n is 7 of the 13 frames left after the charge.
		int n = Mathf.Max (0, getStateFrame () - cAttackChargeFrame);
		float now = Mathf.Lerp (0f, 15f, Util.TurnBack01 (n, cAttackFrame - cAttackChargeFrame));
		Point2D delta = GameUtil.GetHVFromEDirec (mDirec);
		mOuterOffset = new Vector3 (delta.x * now * cDotSize, 0, delta.y * now * cDotSize);
	}
}
