/*
 * A boss with two stages that faces Akari and targets Akari on every turn, then builds a spell for
 * its current stage. Each spell's area is shown with mUI.showArea before attackSpell is called. In
 * the first stage it recasts a self autoheal whenever that buff is missing and otherwise picks a
 * random potion, ice or freeze. In the second stage it cycles mAttackMode through five attacks, or
 * uses one stronger laser when the player has friends. When MP runs out, checkDie revives it once
 * with 300 MP and resets the act; the second depletion dies, records the dungeon-2 flag if not yet
 * done and clears the dungeon.
 */
using UnityEngine;
using System;

public class EnemyBossWanderer : Enemy
{
	private const int cAnimAttack = 20;
	/// <summary>
	/// On revival both MP and MaxMP become this value, so the second-stage bar is measured against
	/// 300 whatever the setup maximum was.
	/// </summary>
	private const int cReviveMP = 300;
	/// <summary>
	/// Two lives: 2 selects actOne and 1 selects actTwo.
	/// </summary>
	int mLife = 2;

	public EnemyBossWanderer ()
	{
	}

	protected override void beforeSetupImpl ()
	{
		mEnemyID = EEnemyID.WandererD;

		cAnimWalk = 16;
		cAnimWalkLoop = 4;
		cMaxSearchDistance = 8;
		cAttackFrame = 26 + 57;
		cAttackPingFrame = 20 + 22;

		cMPBarYOffset = 85;

		// It starts facing left. setDirecAnim always flips the sprite, and the breath and spark
		// attacks turn left again before casting.
		changeDirec (EDirec10.Left);
	}

	protected override void startAttack ()
	{
		mImageID = cAnimAttack;
		setCurrentAnimFrameData ();

		getAudio ().playSE (ESeID.Whip);
	}

	protected override void attackImpl ()
	{
		mUI.clearPanel (true);
	}

	protected override void updateAttackMove ()
	{
	}

	protected override void setDirecAnim (int base_frame, int loop_frame)
	{
		setFlip (true);
		mImageID = base_frame;
		setCurrentAnimFrameData ();
	}

	protected override bool moveUnique ()
	{
		lookAkari ();
		setAttackTarget (getCharaManager ().getAkari ());
		switch (mLife) {
		case 2:
			return actOne ();
		case 1:
			return actTwo ();
		}
		return true;
	}

	private bool actOne ()
	{
		Magic attack = new Magic ();
		// While the autoheal buff is missing, every turn goes to recasting it on itself; the
		// random attacks only start once the buff is active.
		if (!isBuffed (EBuff.AutoHeal)) {
			attack.setup ("Wanderer Heal", 0, 0, EArea.SELF, EGraphicType.Potion, EElemental.Water, 0);
			attack.addSpecial (ESpecial.Autoheal);
			attackSpell (attack, this);
		} else {
			// With integer arguments Range excludes the upper bound, so it yields 0, 1 or 2 and
			// each attack is equally likely.
			switch (UnityEngine.Random.Range (0, 3)) {
			case 0:		
				attack.setup ("Wanderer Potion", 10, 0, EArea.ROCKON, EGraphicType.Potion, EElemental.Water, 2);
				break;
			case 1:
				attack.setup ("Wanderer Ice", 35, 0, EArea.THROW, EGraphicType.BigIce, EElemental.Ice, 2);
				break;
			case 2:
				attack.setup ("Wanderer Freeze", 10, 0, EArea.AREA2, EGraphicType.Freeze, EElemental.Ice, 2);
				attack.addSpecial (ESpecial.Freeze);
				break;
			}
			mUI.showArea (getPosition (), getDirec (), attack.mArea, true, false);
			attackSpell (attack, mpAkari);
		}
		return true;
	}

	private bool actTwo ()
	{
		Magic attack = new Magic ();
		//プレイヤーが仲間を連れて来た時は特殊行動を抑制する
		mAttackMode = (mAttackMode + UnityEngine.Random.Range (1, 4)) % 5;
		if (getCharaManager().getFriendNum() > 0) {
			// The roll can only produce 0 to 4, so this is the only way to reach mode 5. The next
			// roll then starts from 5 and yields 1, 2 or 3.
			mAttackMode = 5;
		}
		switch (mAttackMode) {
		case 0:
			attack.setup ("Wanderer Potion", 100, 0, EArea.SELF, EGraphicType.Potion, EElemental.Water, 3);
			attack.addSpecial (ESpecial.Heal);
			attack.addSpecial (ESpecial.GuardM);
			break;
		case 1:
			attack.setup ("Wanderer Ice", 45, 0, EArea.THROW, EGraphicType.BigIce, EElemental.Ice, 2);
			break;
		case 2:
			changeDirec (EDirec10.Left);
			attack.setup ("Wanderer Breath", 20, 0, EArea.LFAN, EGraphicType.ShowerW, EElemental.Ice, 2);
			attack.addSpecial (ESpecial.Push);
			break;
		case 3:
			attack.setup ("Wanderer Bind", 8, 0, EArea.ROCKON, EGraphicType.Potion, EElemental.Water, 1);
			attack.addSpecial (ESpecial.Bind);
			attack.addSpecial (ESpecial.Debuff);
			break;
		case 4:
			changeDirec (EDirec10.Left);
			attack.setup ("Wanderer Spark", 120, 0, EArea.WLINE, EGraphicType.WideLaser, EElemental.Holy, 3);
			break;
		case 5:
			changeDirec (EDirec10.Left);
			attack.setup ("Wanderer Spark", 250, 0, EArea.WLINE, EGraphicType.WideLaser, EElemental.Holy, 1);
			break;
		}
		// The final flag is true for modes 3 to 5 (bind and both sparks); moveCasting passes the
		// same condition when it redraws the area.
		mUI.showArea (getPosition (), getDirec (), attack.mArea, true, mAttackMode >= 3);
		attackSpell (attack, mpAkari);

		return true;
	}

	void resetAct ()
	{
		mCurrentMagic = null;
		mCastingTime = 0;
		getCharaUI ().setCastSoul (0);

		mUI.clearPanel (true);
		mAttackMode = 0;
		cureAllImpl (true);

		getMagicManager ().emitAlterEffect (EAlterEffectID.Flash, getPositionDirect ());
		getMagicManager ().emitAlterEffect (EAlterEffectID.SmokeBlack, getPositionDirect ());
		getAudio ().playSE (ESeID.GirlDeath);
	}

	protected override void moveCasting ()
	{
		// In the second stage, modes 2 and up keep the facing set in actTwo, which turns left for
		// the breath and both sparks, instead of turning back toward Akari.
		if (mLife == 2 || mAttackMode < 2) {
			lookAkari ();
		}
		if (mCurrentMagic != null) {
			mUI.showArea (getPosition (), getDirec (), mCurrentMagic.mArea, true, mLife == 1 && mAttackMode >= 3);
		}
	}

	protected override Magic castEnemyAttack ()
	{
		return base.castEnemyAttack ();
	}

	public override bool checkDie ()
	{
		if (mStatus.MP > 0) {
			return false;
		}

		mLife--;
		if (mLife <= 0) {
			die ();
			return true;
		}

		// The chained assignment sets MaxMP to cReviveMP and then copies it into MP.
		getStatus ().MP = getStatus ().MaxMP = cReviveMP;		
		getMaterial ().EnableKeyword ("_EMISSION");
		getMaterial ().SetColor ("_EmissionColor", Color.black);
		mCharaUI.setMPBar (getStatus ().MP, getStatus ().MaxMP);

		resetAct ();
		return false;
	}

	protected override void die_impl ()
	{
		getWorld().setDialogFreeze (true);
		getAudio ().playSE (ESeID.WitchDeath);
		getMagicManager().emitAlterEffectRaw(EAlterEffectID.BossEnd, getPositionDirect());
		// The progress flag is only recorded when it isn't already set, so a repeat clear doesn't
		// call doneProgress again.
		if (!getWorld().checkProgress(EProgress.GOT_DUNGEON_2_BOSS_ITEM)) {
			getWorld ().doneProgress (EProgress.GOT_DUNGEON_2_BOSS_ITEM);
		}
		getWorld().getDungeonManager().gameclear(getDungeonManager().getDungeonID());
	}

	public override void destroy ()
	{
		getCharaUI ().destroy ();
		UnityEngine.Object.Destroy (getEntity(), 5f);
	}
}
