/*
 * An enemy that copies Akari's level and MaxMP at setup. It warps beside Akari when 8 or more away
 * and regains MP every third turn. Damage whose caster is Akari is reduced to 0.
 */
using UnityEngine;
using System.Linq;

public class EnemyKotaro : Enemy
{
	private const int cAttackChargeFrame = 13;

	public EnemyKotaro ()
	{
	}

	protected override void beforeSetupImpl ()
	{
		cAnimWalk = 144;
		cAnimWalkLoop = 4;
		cMaxSearchDistance = 8;
		cAttackFrame = 26;
		cAttackPingFrame = 20;

		cFriendSearchDistance = 2;
	}

	protected override void afterSetupImpl ()
	{
		mStatus.Level = mpAkari.getStatus ().Level;
		mStatus.MaxMP = mpAkari.getStatus ().MaxMP;
		mStatus.MP = mStatus.MaxMP;
		// For example, level 10 gives 10 + 15 = 25 attack, and level 5 gives 10 + 7 = 17 because
		// 7.5 is truncated.
		mStatus.Attack = 10 + (int)(mStatus.Level * 1.5f);
	}

	protected override void startAttack ()
	{
	}

	protected override void updateAttackMove ()
	{
		// Caps the animation wait at 2 on every attack update.
		if (mAnimWaitFrame > 2) {
			mAnimWaitFrame = 2;
		}
		// For state frames up to 13, n stays 0 and the offset stays put. The lunge then runs over
		// the remaining 13 frames; for example, frame 20 gives n = 7.
		int n = Mathf.Max (0, getStateFrame () - cAttackChargeFrame);
		float now = Mathf.Lerp (0f, 15f, Util.TurnBack01 (n, cAttackFrame - cAttackChargeFrame));
		Point2D delta = GameUtil.GetHVFromEDirec (mDirec);
		mOuterOffset = new Vector3 (delta.x * now * cDotSize, 0, delta.y * now * cDotSize);
	}

	protected override bool moveUnique ()
	{
		if (getAkariDistance () >= 8) {
			Point2D pos = mpAkari.getFront (-1);
			// pos is passed by ref so getEmptyAround can replace it; the warp is skipped when it
			// returns false.
			if (getCharaManager().getEmptyAround (ref pos)) {
				getMagicManager().emitAlterEffect (EAlterEffectID.SmokeWhite, getPositionDirect ());
				setPos (pos);
				getMagicManager().emitAlterEffect (EAlterEffectID.SmokeWhite, getPositionDirect ());
				getAudio ().playSE (ESeID.Warp);
			}
		}
		// On turns divisible by 3 it gains 1 MP, or 2 when Akari has CoolBadge power. It gains
		// none while Burned, and MP is capped at MaxMP.
		if (getDungeonManager().getTurn () % 3 == 0) {
			int increase = mpAkari.hasBadgePower (EItemID.CoolBadge) ? 2 : 1;
			if (!isBuffed (EBuff.Burned)) {
				mStatus.MP += increase;
			}
			if (mStatus.MP > mStatus.MaxMP) {
				mStatus.MP = mStatus.MaxMP;
			}
			mCharaUI.setMPBar (getStatus ().MP, getStatus ().MaxMP);
		}

		return false;
	}

	protected override float dealDamageImpl (Magic magic, float damage, CharaBase caster)
	{
		if (caster.isAkari ()) {
			return 0;
		}
		return damage;
	}
}
