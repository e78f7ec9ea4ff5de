/*
 * Defines a doll enemy family whose effect happens on death. Each non-wall tile of the eight
 * around it gets a ground-hit effect. A living character on such a tile loses MP, and non-bosses
 * are also frozen for a while.
 */
using UnityEngine;

public class EnemyVoodoo : Enemy
{
	public EnemyVoodoo() : base()
	{
	}
	
	protected override void beforeSetupImpl()
	{
		if (mEnemyID == EEnemyID.Voodoo) {
			cAnimWalk = 82;
		}else if (mEnemyID == EEnemyID.Marietta) {
			cAnimWalk = 228;
		}else if (mEnemyID == EEnemyID.Suicide) {
			cAnimWalk = 236;
		}else if (mEnemyID == EEnemyID.Shikigami) {
			cAnimWalk = 244;
		}else if (mEnemyID == EEnemyID.WeakVoodoo) {
			cAnimWalk = 82;
		}
		cAnimWalkLoop = 4;
		cMaxSearchDistance = 4;
		cAttackFrame = 26;
		cAttackPingFrame = 7;
	}
	
	protected override void die_impl()
	{
		base.die_impl();
		
		// Scans the 3x3 square around the dying doll, skipping the centre tile and wall tiles.
		for (int i = -1; i <= 1; i++) {
			for (int j = -1; j <= 1; j++) {
				if (i == 0 && j == 0) {
					continue;
				}
				Point2D p = getPosition().offset(i, j);
				if (getWorld().isWall(p)) {
					continue;
				}
				getMagicManager().emitAlterEffect(EAlterEffectID.HitGround, p.ToVec3(0.8f));
				CharaBase chara =  getCharaManager().findChara(p);
				if (chara) {
					if (chara.getState() == ECharaState.Dead) {
						continue;
					}
					// Bosses lose a flat 10 MP and get no wait. A non-boss with 30 MP loses 15
					// (integer half) and gets a 40-frame motion wait; when this is the Suicide ID
					// it loses 999 instead.
					if (chara.isBoss()) {
						// ボスは MP -10
						chara.gainMP(-10, false, true, false);
					} else {
						// MP半分、硬直
						chara.gainMP((mEnemyID != EEnemyID.Suicide ? -chara.getStatus().MP / 2 : -999), false, true, false);
						chara.addMotionWait(40);
					}
				}
			}
		}
	}
}
