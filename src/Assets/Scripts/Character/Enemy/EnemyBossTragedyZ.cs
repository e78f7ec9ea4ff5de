/*
 * A boss with three lives that faces Akari and targets Akari on every turn. It picks its turn
 * routine from mLife; each of the three routines returns true, and moveUnique passes that result
 * on. When MP runs out, checkDie spends one life, refills MP to MaxMP, clears the emission tint,
 * redraws the MP bar and calls resetAct to drop any cast in progress. Only the third depletion
 * calls die, whose die_impl freezes dialogs, emits the boss-end effect, records the dungeon-1
 * progress flag and clears the dungeon.
 */
using UnityEngine;
using System;

public class EnemyBossTragedyZ : Enemy
{
	private const int cAnimAttack = 7;
	/// <summary>
	/// Lives left, counted down by checkDie: 3 runs actOne, 2 runs actTwo and 1 runs actThree, and
	/// 0 means death.
	/// </summary>
	int mLife = 3;

	public EnemyBossTragedyZ ()
	{
	}

	protected override void beforeSetupImpl ()
	{
		mEnemyID = EEnemyID.Reactor;

		cAnimWalk = 0;
		cAnimWalkLoop = 6;
		cMaxSearchDistance = 8;
		cAttackFrame = 26;
		cAttackPingFrame = 20;

		cMPBarYOffset = 85;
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
		mImageID = base_frame;
		setCurrentAnimFrameData ();
	}

	protected override bool moveUnique ()
	{
		lookAkari ();
		setAttackTarget (getCharaManager ().getAkari ());
		switch (mLife) {
		case 3:
			return actOne ();
		case 2:
			return actTwo ();
		case 1:
			return actThree ();
		}
		// Any mLife outside 1 to 3 still reports the turn as handled.
		return true;
	}

	private bool actOne ()
	{
		return true;
	}

	private bool actTwo ()
	{
		return true;
	}

	private bool actThree ()
	{
		return true;
	}

	/// <summary>
	/// Drops the pending spell, its casting time, the soul gauge and the panel marks, and resets
	/// mAttackMode so the next stage starts clean. It cures status with a false argument, then
	/// plays the flash, black smoke and sound that mark a lost life.
	/// </summary>
	void resetAct ()
	{
		mCurrentMagic = null;
		mCastingTime = 0;
		getCharaUI ().setCastSoul (0);

		mUI.clearPanel (true);
		mAttackMode = 0;
		cureAllImpl (false);

		getMagicManager ().emitAlterEffect (EAlterEffectID.Flash, getPositionDirect ());
		getMagicManager ().emitAlterEffect (EAlterEffectID.SmokeBlack, getPositionDirect ());
		getAudio ().playSE (ESeID.GirlDeath);
	}

	protected override void moveCasting ()
	{
		if (mAttackMode != 4) {
			lookAkari ();
		}
		// The area is redrawn on every casting call, so the warning follows any change of facing
		// made by lookAkari above.
		if (mCurrentMagic != null) {
			mUI.showArea (getPosition (), getDirec (), mCurrentMagic.mArea, true, false);
		}
	}

	protected override Magic castEnemyAttack ()
	{
		return base.castEnemyAttack ();
	}

	public override bool checkDie ()
	{
		// Nothing happens until MP is at or below zero.
		if (mStatus.MP > 0) {
			return false;
		}

		// From 3 lives, the first depletion leaves 2 and revives, the second leaves 1 and revives,
		// and the third reaches 0 and dies.
		mLife--;
		if (mLife <= 0) {
			die ();
			return true;
		}

		// MP is refilled before the MP bar is redrawn, so the bar shows full for the new stage.
		getStatus ().MP = getStatus ().MaxMP;		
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
		getWorld ().doneProgress (EProgress.GOT_DUNGEON_1_BOSS_ITEM);
		getWorld().getDungeonManager().gameclear(getDungeonManager().getDungeonID());
	}

	public override void destroy ()
	{
		getCharaUI ().destroy ();
		// The UI is removed at once, but the entity object is only destroyed after a 5 second
		// delay.
		UnityEngine.Object.Destroy (getEntity(), 5f);
	}
}
