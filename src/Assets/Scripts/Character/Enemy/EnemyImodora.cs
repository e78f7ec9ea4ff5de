/*
 * A healer used by three Imodoragora variants. When isCastReady(4) passes, another enemy is within
 * 2 and a 30% roll succeeds, it faces Akari and casts an area heal equal to its own MaxMP. The S
 * variant adds Boost.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyImodora : Enemy
{
	public EnemyImodora ()
	{
	}

	protected override void beforeSetupImpl ()
	{
		if (mEnemyID == EEnemyID.Imodoragora) {
			cAnimWalk = 64;
		} else if (mEnemyID == EEnemyID.ImodoragoraB) {
			cAnimWalk = 72;
		} else if (mEnemyID == EEnemyID.ImodoragoraS) {
			cAnimWalk = 80;
		}
		cAnimWalkLoop = 4;
		cMaxSearchDistance = 5;
		cAttackFrame = 26;
		cAttackPingFrame = 7;
	}
	
	protected override void startAttack ()
	{
	}

	protected override bool moveUnique ()
	{
		List<Enemy> friend = getCharaManager().findNearEnemyList (getPosition (), 2, getID ());
		// The friend list only gates the cast; the spell is cast with a null target.
		if (isCastReady (4) && friend.Count > 0 && Util.ODDS100 (30)) {
			lookAkari ();
			Magic attack = new Magic ();
			attack.setup ("Cure", getStatus ().MaxMP, 0, EArea.AREA2, EGraphicType.Potion, EElemental.Light, 2);
			attack.addSpecial (ESpecial.Heal);
			if (mEnemyID == EEnemyID.ImodoragoraS) {
				attack.addSpecial (ESpecial.Boost);
			}
			attackSpell (attack, null);
			return true;
		}
		return false;
	}
}
