/*
 * A single-phase witch boss. Its first turn casts a shielding barrier on itself and its second a
 * silencing dark storm. After that, each turn rolls one of four attacks, pushing the close-range
 * ones to a missile when Akari is far. Its death starts a scenario rather than clearing the
 * dungeon.
 */
using UnityEngine;
using System;

public class EnemyBossTragedy : Enemy {
	
	/// <summary>
	/// Image index for the attack pose in `startAttack`.
	/// </summary>
	private const int cAnimAttack = 7;
	
	//===========================================================================
	//
	//
	// 
	//===========================================================================
	protected override void beforeSetupImpl()
	{
		// Fills the base-class walk, search and attack-frame fields; this boss leaves the MP bar
		// offset at its default.
		mEnemyID = EEnemyID.Tragedy;
		cAnimWalk = 0;
		cAnimWalkLoop = 6;
		cMaxSearchDistance = 8;
		cAttackFrame = 26;
		cAttackPingFrame = 20;
	}
	
	//===========================================================================
	//
	//
	// 
	//===========================================================================
	protected override void startAttack()
	{
		// Shows the attack frame and plays the whip sound.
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
		// Clears marked panels after an attack resolves.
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
		// `loop_frame` is ignored; the base frame is shown as a static image.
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
		lookAkari();
		setAttackTarget(getCharaManager().getAkari());
		
		// Modes 0 and 1 each run once in order; mode 2 repeats until a barrier roll sends it back
		// to 1.
		if(mAttackMode == 0){
			Magic barrier = new Magic();
			
			barrier.setup("Witch Barrier", 40, 0, EArea.SELF, EGraphicType.Flash, EElemental.Dark, 0);
			barrier.addSpecial(ESpecial.Shield);
			
			// The barrier targets the boss itself, so no target is passed.
			attackSpell(barrier, null);
			
			mAttackMode = 1;
			
		}else if(mAttackMode == 1){
			Magic sil_cone = new Magic();
			
			sil_cone.setup("Witch Silence", 20, 0, EArea.AREA4, EGraphicType.StormD, EElemental.Dark, 3);
			sil_cone.addSpecial(ESpecial.Silent);
			sil_cone.addSpecial(ESpecial.Debuff);
			
			attackSpell(sil_cone, mpAkari);
			
			mAttackMode = 2;
			
		}else if(mAttackMode == 2){
			int	distance = GameUtil.GetDistanceSkew(getPosition(), mpAkari.getPosition());
			// With integer arguments `Range(0, 4)` yields 0 to 3.
			int attackType = UnityEngine.Random.Range(0, 4);
			
			Magic magic = new Magic();
			
			// Beyond skew distance 3, rolls 0 and 1 become the missile; for example, distance 5
			// with roll 1 fires a missile, giving it 3 in 4 odds when Akari is far.
			if(distance > 3 && attackType < 2){
				attackType = 2;
			}
			
			switch(attackType){
			case 0:
				magic.setup("Witch Breath", 75, 0, EArea.LFAN, EGraphicType.ShowerB, EElemental.Water, 0);
				magic.addSpecial(ESpecial.Push);
				break;
			case 1:
				magic.setup("Witch Rock", 85, 0, EArea.FORWARD, EGraphicType.BigRock, EElemental.Earth, 3);
				magic.addSpecial(ESpecial.Bind);
				break;
			case 2:
				magic.setup("Witch Missile", 55, 0, EArea.ROCKON, EGraphicType.Missile, EElemental.Weapon, 1);
				magic.addSpecial(ESpecial.Bomb);
				break;
			case 3:
				magic.setup("Witch Barrier", 40, 0, EArea.SELF, EGraphicType.Flash, EElemental.Dark, 2);
				magic.addSpecial(ESpecial.Shield);
				// A 30 percent chance sets mode 1, so the silence storm is cast again next turn.
				if(Util.ODDS100(30)){
					mAttackMode = 1;
				}
				break;
			}

			attackSpell(magic, mpAkari);
			
			// The chosen spell's area is shown from the boss so the player can see where it lands.
			mUI.showArea(getPosition(), getDirec(), magic.mArea, true, false);
			
		}
		
		return true;
	}
	
	//===========================================================================
	//
	//
	// 
	//===========================================================================
	protected override void moveCasting()
	{
		// Keeps facing Akari during the cast and redraws the current spell area.
		lookAkari();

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
	protected override void die_impl()
	{
		// Death only starts the next scenario; no progress flag or dungeon clear happens here.
		mUI.getScenarioManager().beginScenario(EScenarioID.Dungeon03Boss2nd, 0);
	}
}
