/*
 * A two-phase boss that fires from a fixed downward facing. Phase one alternates between a random
 * opener (a three-way piercing laser, or a meteor thrown at Akari's column) and a burning lock-on
 * laser. Phase two repeats a cycle: a wall-leaving beam chosen by remaining MP, then a charge that
 * marks four corner cells. `castEnemyAttack` fills those cells with RedSkeltons, and a wait
 * follows that advances only when the boss is alone or low on MP. `checkDie` turns the first MP
 * depletion into a refill plus `resetAct`; the second one records progress and clears the dungeon.
 */
using UnityEngine;
using System;

public class EnemyBossReactor : Enemy {

	/// <summary>
	/// Image index for the attack pose used in `startAttack`.
	/// </summary>
	private const int cAnimAttack = 42;
	/// <summary>
	/// Remaining phases: 2 runs `actOne`, 1 runs `actTwo`.
	/// </summary>
	private int mLife = 2;
	
	//===========================================================================
	//
	//
	// 
	//===========================================================================
	protected override void beforeSetupImpl()
	{
		// Fills the base-class walk, search, attack-frame and MP-bar fields for this boss.
		mEnemyID = EEnemyID.Reactor;
		cAnimWalk = 35;
		cAnimWalkLoop = 6;
		cMaxSearchDistance = 8;
		cAttackFrame = 66;
		cAttackPingFrame = 48;
		cMPBarYOffset = 85;
	}
	
	//===========================================================================
	//
	//
	// 
	//===========================================================================
	protected override void startAttack()
	{
		// Sets the attack frame and refreshes frame data before the whip sound plays.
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
		// Clears the marked panels once an attack resolves.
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
		// `loop_frame` is ignored, so each base frame is shown as a single static image.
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
		// `moveUnique` faces the boss down each turn; it turns toward Akari only through
		// `lookAkari` in `actOne`'s laser step and in some `moveCasting` states.
		changeDirec(EDirec10.Bottom);
		setAttackTarget(getCharaManager().getAkari());
		
		switch(mLife){
		case 2:
			return actOne();
		case 1:
			return actTwo();
		default:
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
		// One Magic is built per turn, and it is shown and cast together at the end of the method.
		Magic magic = new Magic();
		
		if(mAttackMode == 0){
			
			// With integer arguments `Range(0, 2)` returns 0 or 1, an even split between the two
			// openers.
			if(UnityEngine.Random.Range(0, 2) == 0){
				magic.setup("Reactor Triple", 50, 0, EArea.WAY3, EGraphicType.Laser, EElemental.Fire, 2);
				magic.addSpecial(ESpecial.Pierce);
				mAttackMode = 1;
			}else{
				magic.setup("Reactor Meteor", 50, 0, EArea.THROW, EGraphicType.Meteor, EElemental.Fire, 2);
				magic.addSpecial(ESpecial.Bomb);
				// The meteor lands on Akari's column in the boss's own row; the `showArea` call
				// below draws from this origin.
				setOriginPos(new Point2D(mpAkari.getPosition().x, getPosition().y));
				mAttackMode = 2;
			}
			
		}else{
			// Any non-zero mode fires the lock-on burning laser and returns to 0, so openers and
			// lasers strictly alternate.
			lookAkari();
			magic.setup("Reactor Laser", 12, 0, EArea.ROCKON, EGraphicType.Laser, EElemental.Fire, 0);
			magic.addSpecial(ESpecial.Burn);
			magic.addSpecial(ESpecial.Debuff);
			mAttackMode = 0;
		}
		
		// An origin with negative x is treated as unset, and the area is then drawn from the boss
		// itself.
		mUI.showArea(mOriginPos.x >= 0 ? mOriginPos : getPosition(), getDirec(), magic.mArea, true, false);
		attackSpell(magic, mpAkari);
		
		return true;
	}	

	//===========================================================================
	//
	//
	// return : bool		end
	//===========================================================================
	private bool actTwo()
	{
		if(mAttackMode == 0){
			Magic magic = new Magic();
			// At 200 MP or less the boss switches from the trail attack to the 999-power wide
			// beam.
			if(getStatus().MP <= 200){
				magic.setup("ReactBurst", 999, 0, EArea.WLINE, EGraphicType.WideLaser, EElemental.Fire, 3);
				magic.addSpecial(ESpecial.Bomb);
				magic.addSpecial(ESpecial.Pierce);
				magic.addSpecial(ESpecial.AfterWall);
				// The wide beam starts from Akari's column on the boss's row.
				setOriginPos(new Point2D(mpAkari.getPosition().x, getPosition().y));
			}else{
				magic.setup("Reactor trail", 30, 0, EArea.WAY3, EGraphicType.Laser, EElemental.Fire, 1);
				magic.addSpecial(ESpecial.AfterWall);
				magic.addSpecial(ESpecial.Pierce);
				// The trail starts two cells in front of the boss.
				setOriginPos(getFront(2));
			}
			
			attackSpell(magic, mpAkari);
			// The last `showArea` flag is true only for the low-MP beam.
			mUI.showArea(mOriginPos, getDirec(), magic.mArea, true, (getStatus().MP <= 200) ? true : false);
			++mAttackMode;

		}else if(mAttackMode == 1){
			// Mode 1 charges with no spell for 2. When the charge resolves, `castEnemyAttack` sees
			// mode 2 and summons at the cells marked below.
			castCharge(null, 2);
			
			// These four cells match the RedSkelton spawn points in `castEnemyAttack`.
			mUI.setPanel(new Point2D(1, 1), false, true);
			mUI.setPanel(new Point2D(1, 4), false, true);
			mUI.setPanel(new Point2D(7, 1), false, true);
			mUI.setPanel(new Point2D(7, 4), false, true);
			
			++mAttackMode;
		}else if(mAttackMode >= 3){
			// From mode 3 the counter advances only while the boss is alone or at 200 MP or less;
			// it takes five such turns (3 up to 8) before wrapping to 0.
			if(getCharaManager().getEnemyNum() == 1 || getStatus().MP <= 200){
				++mAttackMode;
				if(mAttackMode >= 8){
					mAttackMode = 0;
				}
			}
		}
		
		return true;
	}

	//===========================================================================
	//
	//
	// 
	//===========================================================================
	private void resetAct()
	{
		mCurrentMagic = null;
		mCastingTime = 0;
		getCharaUI().setCastSoul(0);
		
		mUI.clearPanel(true);
		
		mAttackMode = 0;
		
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
		
		// In phase two, modes 2 and 3 keep the boss facing Akari and redraw the current spell area
		// as it turns.
		if(mLife == 3 && mAttackMode == 0 || mLife == 1 && (mAttackMode == 2 || mAttackMode == 3)){
			lookAkari();
			if(mCurrentMagic != null){
				mUI.showArea(getPosition(), getDirec(), mCurrentMagic.mArea, true, false);
			}
		}
		
		// In phase two mode 5, all panels are cleared and only the cell given by
		// `mpAkari.getFront(-1)` is marked.
		if(mLife == 1 && mAttackMode == 5){
			mUI.clearPanel(true);
			mUI.setPanel(mpAkari.getFront(-1), false, true);
		}
	}

	//===========================================================================
	//
	//
	// 
	//===========================================================================
	protected override Magic castEnemyAttack()
	{

		// Phase-two mode 2 is the charge started in `actTwo` mode 1. Instead of a spell it spawns
		// the four corner skeletons, moves to mode 3 and returns null.
		if(mLife == 1 && mAttackMode == 2){
			getCharaManager().tryCreateEnemy(EEnemyID.RedSkelton, new Point2D(1, 1));
			getCharaManager().tryCreateEnemy(EEnemyID.RedSkelton, new Point2D(1, 4));
			getCharaManager().tryCreateEnemy(EEnemyID.RedSkelton, new Point2D(7, 1));
			getCharaManager().tryCreateEnemy(EEnemyID.RedSkelton, new Point2D(7, 4));
			
			getAudio().playSE(ESeID.Smoke);
			
			mAttackMode = 3;

			return null;
		}

		return base.castEnemyAttack();
	}

	//===========================================================================
	//
	//
	// 
	//===========================================================================
	public override bool checkDie()
	{
		// MP is the life gauge; any positive value means the boss is still standing.
		if(mStatus.MP > 0){
			return false;
		}
		
		// One life is spent per depletion: 2 becomes 1 and the boss refills, and 1 becomes 0 and
		// it dies.
		mLife--;

		if(mLife <= 0){
			die();
			return true;
		}
		
		// Refills MP and resets emission and the MP bar, then `resetAct` clears casting state for
		// the new phase.
		getStatus().MP = getStatus().MaxMP;

		getMaterial().EnableKeyword("_EMISSION");
		getMaterial().SetColor("_EmissionColor", Color.black);
		mCharaUI.setMPBar(getStatus().MP, getStatus().MaxMP);
		
		resetAct();
		
		// Returns false so callers keep the boss alive after a phase change.
		return false;
	}
	
	//===========================================================================
	//
	//
	// 
	//===========================================================================
	protected override void die_impl()
	{
		getWorld().setDialogFreeze(true);
		
		getAudio().playSE(ESeID.WitchDeath);
		getMagicManager().emitAlterEffectRaw(EAlterEffectID.BossEnd, getPositionDirect());
		
		// The progress flag is written only if it has not been set yet.
		if(!getWorld().checkProgress(17592186044416ul)){
			getWorld().doneProgress(17592186044416ul);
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
		// The UI is destroyed now, and the entity is removed after Unity's 5-second delayed
		// `Destroy`.
		getCharaUI().destroy();
		Destroy(getEntity(), 5f);
	}
}
