/*
 * Handles Ooze, OozeCobalt, OozeMinor and Slime, whose attacks all carry Burn. After taking
 * damage, Ooze and OozeCobalt split: a new enemy with the same ID appears on an empty neighbouring
 * tile, and setParam gives it a draw offset toward the parent and stops it from splitting.
 * OozeCobalt may also cast a burning debuff at Akari. Outside attacks, updateDrawImpl eases the
 * draw offset back to zero, so a split-off child slides into place.
 */
using UnityEngine;

public class EnemyOoze : Enemy
{
	private const int cAttackChargeFrame = 13;
	private bool mIsBreakable = true;

	public EnemyOoze ()
	{
	}

	protected override void beforeSetupImpl ()
	{
		if (mEnemyID == EEnemyID.Ooze) {
			// In dungeon 6, Ooze uses the same walk frames as Slime.
			cAnimWalk = getDungeonManager().getDungeonID () == 6 ? 176 : 32;	
		} else if (mEnemyID == EEnemyID.OozeCobalt) {
			cAnimWalk = 160;	
		} else if (mEnemyID == EEnemyID.OozeMinor) {
			cAnimWalk = 168;	
		} else if (mEnemyID == EEnemyID.Slime) {
			cAnimWalk = 176;	
		}
		cAnimWalkLoop = 4;

		cMaxSearchDistance = 4;
		cAttackFrame = 26;
		cAttackPingFrame = 20;
	}

	protected override void startAttack ()
	{
	}

	protected override void updateAttackMove ()
	{
		float now = Ease.InQuad (0f, 15f, Util.TurnBack01 (getStateFrame (), cAttackFrame));
		Point2D delta = GameUtil.GetHVFromEDirec (mDirec);
		mOuterOffset = new Vector3 (delta.x * now * cDotSize, 0, delta.y * now * cDotSize);
	}
	
	protected override void updateDrawImpl ()
	{
		base.updateDrawImpl ();
		if (getState () != ECharaState.Attack) {
			// Each call moves 20% of the way to zero: an offset of 1 becomes 0.8, then 0.64, and
			// so on.
			mOuterOffset = Vector3.Lerp (mOuterOffset, Vector3.zero, 0.2f);
			updatePosition ();
		}
	}
	
	protected override bool moveUnique ()
	{
		if (mEnemyID == EEnemyID.Ooze || mEnemyID == EEnemyID.OozeCobalt) {
			if (getLastDamage () > 0 && mIsBreakable) {
				// The damage record is cleared before looking for space, so a hit that finds no
				// free neighbour doesn't cause a split later.
				mLastDamage = 0;
				Point2D pos = getWorld().findEmptyNeighbor (getPosition ());
				if (pos.x >= 0) {
					Enemy slime = getCharaManager().createEnemy (mEnemyID, pos);
					// delta is the parent's position minus the child's, so the child starts drawn
					// offset toward the parent.
					Point2D delta = getPosition () - slime.getPosition ();
					slime.setParam (delta.x, delta.y);
					getAudio ().playSE (ESeID.SlimeBreak);
					return false;
				}
			}
			// This cast is only tried on a turn where no split happened.
			if (mEnemyID == EEnemyID.OozeCobalt && isCastReady (4) && Util.ODDS100 (30)) {
				Point2D direction = GameUtil.GetHVtoTarget (getPosition (), getCharaManager().getAkari ().getPosition ());
				changeDirec (direction.x, direction.y);
				Magic attack = new Magic ();
				attack.setup ("CobaltOozeMadness", 5, 0, EArea.ROCKON, EGraphicType.Enemymagic, EElemental.Dark, 1);
				attack.addSpecial (ESpecial.Burn);
				attack.addSpecial (ESpecial.Debuff);
				attackSpell (attack, getCharaManager().getAkari ());
				return true;
			}
		}
		return false;
	}

	public override void setParam (int param0, int param1 = 0, int param2 = 0)
	{
		// The offset is stored as given and then eased away in updateDrawImpl.
		mOuterOffset = new Vector3 (param0, 0, param1);
		// A spawned child can't split again.
		mIsBreakable = false;
	}

	protected override Magic castEnemyAttack ()
	{
		Magic magic = new Magic ();
		magic.setup ("OozeAttack", getStatus ().Attack, 0, EArea.AREA1, EGraphicType.Invalid, EElemental.None, 0);
		magic.addSpecial (ESpecial.Burn);
		return magic;
	}
}
