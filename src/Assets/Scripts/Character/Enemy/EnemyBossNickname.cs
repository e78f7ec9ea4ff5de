/*
 * A two-phase boss: `moveUnique` sends each turn to `actOne` while two lives remain and to
 * `actTwo` on the last one. In phase one it summons a Wormhole on each side, then takes no damage
 * while any other enemy is on the field, idling until the count drops. In phase two it either
 * fires a point-blank dark blast or steps one row toward Akari. `checkDie` catches MP reaching
 * zero, spends a life, refills MP and calls `resetAct`, so the next phase starts from
 * `mAttackMode` 0. Only the final life runs `die_impl`, which records a progress flag and clears
 * the dungeon.
 */
using UnityEngine;

public class EnemyBossNickname : Enemy {

	/// <summary>
	/// Image index for the attack pose set in `startAttack`; the walk base frame is configured
	/// separately in `beforeSetupImpl`.
	/// </summary>
	private const int cAnimAttack = 70;
	/// <summary>
	/// Remaining phases: 2 runs `actOne`, 1 runs `actTwo`; `checkDie` decrements it when MP runs
	/// out.
	/// </summary>
	private int mLife = 2;
	
	//===========================================================================
	//
	//
	// 
	//===========================================================================
	protected override void beforeSetupImpl()
	{
		// Fills the timing and layout fields that the `Enemy` base class reads for walking, search
		// range, attack frames and MP bar placement.
		mEnemyID = EEnemyID.Nickname;
		cAnimWalk = 64;
		cAnimWalkLoop = 6;
		cMaxSearchDistance = 8;
		cAttackFrame = 74;
		cAttackPingFrame = 60;
		cMPBarYOffset = 85;
	}
	
	//===========================================================================
	//
	//
	// 
	//===========================================================================
	protected override void startAttack()
	{
		// Sets the attack frame and refreshes frame data so the pose changes before the whip sound
		// plays.
		mImageID = cAnimAttack;
		setCurrentAnimFrameData();
		getAudio().playSE(ESeID.Whip);
	}
	
	
	//===========================================================================
	//
	//
	// 
	//===========================================================================
	protected override void attackImpl()
	{
		// Clears the warning panels once the attack resolves so highlighted cells do not stay on
		// the board.
		mUI.clearPanel(true);
	}
	
	//===========================================================================
	//
	//
	// 
	//===========================================================================
	protected override void updateAttackMove()
	{
	}

	//===========================================================================
	//
	//
	// 
	//===========================================================================
	protected override void setDirecAnim(int base_frame, int loop_frame)
	{
		// `loop_frame` is ignored, so each base frame is shown as one static image rather than a
		// walk cycle.
		mImageID = base_frame;
		setCurrentAnimFrameData();
	}
	
	//===========================================================================
	//
	//
	// return : bool		end
	//===========================================================================
	protected override bool moveUnique()
	{
		// Akari is re-faced and re-targeted on every turn before the phase dispatch.
		lookAkari();
		setAttackTarget(getCharaManager().getAkari());
		
		switch(mLife){
		case 2:
			return actOne();
		case 1:
			return actTwo();
		default:
			// `mLife` of 0 or less only happens after `checkDie` has called `die`, so no action is
			// taken.
			return true;
		}
	}
	
	//===========================================================================
	//
	//
	// return : bool		end
	//===========================================================================
	private bool actOne()
	{
		
		// Mode 0 summons once, mode 1 waits for the summons to go, and modes 2 to 5 are idle turns
		// before wrapping back to 0 to summon again.
		if(mAttackMode == 0){
			
			changeDirec(EDirec10.Bottom);
			
			Enemy enemy;
			
			// `getSide(1, false)` and `getSide(1, true)` give the two flanking cells; each
			// Wormhole gets zero parameters through `setParam`.
			enemy = getCharaManager().tryCreateEnemy(EEnemyID.Wormhole, getSide(1, false));
			enemy.setParam(0,0,0);
			
			enemy = getCharaManager().tryCreateEnemy(EEnemyID.Wormhole, getSide(1, true));
			enemy.setParam(0,0,0);
			
			getAudio().playSE(ESeID.Smoke);
			
			mAttackMode = 1;
			
		}else if(mAttackMode == 1){
			// A count of 1 is taken as only this boss remaining, so the cycle moves on to its idle
			// turns.
			if(getCharaManager().getEnemyNum() == 1){
				mAttackMode ++;
			}
		}else{
			// Pre-increment then modulo: from 2 it goes 3, 4, 5, then (5+1)%6 = 0, giving four
			// idle turns before the next summon.
			mAttackMode = (++mAttackMode) % 6;
		}
		
		
		return true;
	}
	
	//===========================================================================
	//
	//
	// 
	//===========================================================================
	protected override float dealDamageImpl(Magic magic, float damage, CharaBase caster)
	{
		
		// Phase-one invulnerability: with both Wormholes alive `getEnemyNum` is 3, so damage is
		// set to 0; once alone the damage passes through unchanged.
		if(mLife == 2 && getCharaManager().getEnemyNum() > 1){
			damage = 0;
		}
		
		return damage;
	}
	
	//===========================================================================
	//
	//
	// return : bool		end
	//===========================================================================
	private bool actTwo()
	{
		
		// Post-increment: the first call after `resetAct` only moves `mAttackMode` from 0 to 1 and
		// spends the turn, so phase two opens with a pause.
		if(mAttackMode++ == 0){
			return true;
		}
		
		// The blast fires when Akari is within skew distance 2, or when `findNearFriend` reports
		// someone within 2 of the boss.
		if(GameUtil.GetDistanceSkew(getPosition(), mpAkari.getPosition()) <= 2 
				|| getCharaManager().findNearFriend(getPosition(), 2)
		){
			Magic magic = new Magic();
			// Power 999 over AREA2, with Bomb and Death added as specials.
			magic.setup("Greed Thunder", 999, 0, EArea.AREA2, EGraphicType.Explosion, EElemental.Dark, 0);
			magic.addSpecial(ESpecial.Bomb);
			magic.addSpecial(ESpecial.Death);
			attackSpell(magic, mpAkari);
			
			return true;
		}

		// While bound the boss neither blasts nor moves, but the turn still counts as acted.
		if(isBuffed(EBuff.Bind)){
			return true;
		}
		
		// Steps one row on y: -1 when Akari's y is smaller, otherwise +1, including when both
		// share a row.
		beginMove(0, (mpAkari.getPosition().y < getPosition().y) ? -1 : 1, false);
		
		return true;
	}
	
	//===========================================================================
	//
	//
	// 
	//===========================================================================
	protected override void onStateBeforeWait()
	{
		// Base wait handling runs first; in phase two the AREA2 blast zone is then drawn around
		// the boss, so the danger area is visible between turns.
		base.onStateBeforeWait();

		if(mLife == 1){
			mUI.showArea(getPosition(), getDirec(), EArea.AREA2, true, true);
		}
	}
	
	//===========================================================================
	//
	//
	// 
	//===========================================================================
	private void resetAct()
	{
		// Drops any spell in progress and empties the cast gauge, so a spell chosen in the old
		// phase cannot go off after the switch.
		mCurrentMagic = null;
		mCastingTime = 0;
		getCharaUI().setCastSoul(0);
		
		mUI.clearPanel(true);
		// Restarting at mode 0 makes the next `moveUnique` begin the new act from its first step.
		mAttackMode = 0;
		
		// Removes status ailments, then plays the flash, black smoke and sound at the boss's
		// position to mark the phase change.
		cureAllImpl(false);
		
		getMagicManager().emitAlterEffect(EAlterEffectID.Flash, getPositionDirect());
		getMagicManager().emitAlterEffect(EAlterEffectID.SmokeBlack, getPositionDirect());
		getAudio().playSE(ESeID.GirlDeath);
	}
	
	//===========================================================================
	//
	//
	// 
	//===========================================================================
	protected override void moveCasting()
	{
		// Facing is held in mode 4; in every other mode the boss turns toward Akari each casting
		// tick before the spell area is redrawn.
		if(mAttackMode != 4){
			lookAkari();
		}
		if(mCurrentMagic != null){
			mUI.showArea(getPosition(), getDirec(), mCurrentMagic.mArea, true, false);
		}
	}

	//===========================================================================
	//
	//
	// 
	//===========================================================================
	protected override Magic castEnemyAttack()
	{
		// Casting uses the base `Enemy` behaviour unchanged.
		return base.castEnemyAttack();
	}
	
	//===========================================================================
	//
	//
	// 
	//===========================================================================
	public override bool checkDie()
	{
		// MP works as this boss's life gauge; any positive MP means it is still standing.
		if(mStatus.MP > 0){
			return false;
		}
		
		// Each time MP is emptied one life is spent; for example, going from 2 to 1 refills MP and
		// switches to `actTwo` instead of dying.
		mLife--;

		if(mLife <= 0){
			die();
			return true;
		}
		
		// Refills MP, resets the emission colour to black and redraws the MP bar, so the new phase
		// starts at full gauge.
		getStatus().MP = getStatus().MaxMP;

		getMaterial().EnableKeyword("_EMISSION");
		getMaterial().SetColor("_EmissionColor", Color.black);
		mCharaUI.setMPBar(getStatus().MP, getStatus().MaxMP);
		
		resetAct();
		
		// Returns false so callers treat the boss as still alive after a phase change.
		return false;
	}
	
	//===========================================================================
	//
	//
	// 
	//===========================================================================
	protected override void die_impl()
	{
		// Freezes dialog, then plays the death sound and BossEnd effect before the dungeon is
		// cleared.
		getWorld().setDialogFreeze(true);
		
		getAudio().playSE(ESeID.WitchDeath);
		getMagicManager().emitAlterEffectRaw(EAlterEffectID.BossEnd, getPositionDirect());
		
		// The progress flag is written only if it has not been set yet.
		if(!getWorld().checkProgress(140737488355328ul)){
			getWorld().doneProgress(140737488355328ul);
		}

		getWorld().getDungeonManager().gameclear(getDungeonManager().getDungeonID());
	}

	//===========================================================================
	//
	//
	// 
	//===========================================================================
	public override void destroy()
	{
		// The character UI is destroyed at once, and the entity is removed 5 seconds later through
		// Unity's delayed `Destroy`.
		getCharaUI().destroy();
		Destroy(getEntity(), 5f);
	}
}
