/*
 * A three-phase witch boss: `mLife` counts down 3, 2, 1 and selects `actOne`, `actTwo` or
 * `actThree`. Phase one charges three summons of a random enemy in the cell ahead, each followed
 * by a warp, then casts a random spell, and repeats. Phase two loops through a warp, a randomly
 * shaped death arrow, and a charged ring of eight Siberia summons. Phase three teleports to a
 * fixed cell and then casts a holy storm whose power grows each turn. `checkDie` spends lives and
 * calls `resetAct`, which starts a scenario on entering phase two. The last life records progress
 * and clears the dungeon.
 */
using UnityEngine;
using System;

public class EnemyBossTragedyT : Enemy {
	
	private const int cAnimAttack = 7;
	/// <summary>
	/// Set when a summon charge begins and read later by `castEnemyAttack`, so the spawn lands on
	/// the marked cell even after the boss has turned.
	/// </summary>
	private Point2D mSummonPosition = new Point2D();
	
	/// <summary>
	/// In phase one it counts summons (0 to 3); in phase three it counts turns and scales spell
	/// power; `resetAct` zeroes it.
	/// </summary>
	private int mAttackCount = 0;
	/// <summary>
	/// Remaining phases: 3, 2 and 1 map to `actOne`, `actTwo` and `actThree`.
	/// </summary>
	private int mLife = 3;
	
	//===========================================================================
	//
	//
	// 
	//===========================================================================
	protected override void beforeSetupImpl()
	{
		mEnemyID = EEnemyID.TragedyT;
		cAnimWalk = 0;
		cAnimWalkLoop = 6;
		cMaxSearchDistance = 8;
		cAttackFrame = 26;
		cAttackPingFrame = 20;
		cMPBarYOffset = 85;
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
		// Akari is re-faced and re-targeted before each phase dispatch.
		lookAkari();
		setAttackTarget(getCharaManager().getAkari());
		
		switch(mLife){
		case 3:
			return actOne();
		case 2:
			return actTwo();
		case 1:
			return actThree();
		}
		
		return true;
	}
	
	//===========================================================================
	//
	//
	// return : bool		end
	//===========================================================================
	private bool actOne()
	{
		if(mAttackMode == 0){
			// The first three mode-0 turns each start a summon; the fourth casts a random spell
			// and resets the count, giving three summons per spell.
			if(mAttackCount < 3){
				mAttackMode = 1;
				
				castCharge(null, 1);
				
				mSummonPosition = getFront(1);
				mUI.setPanel(mSummonPosition, false, true);
				
				mAttackCount++;
			}else{
				// Upper bound 2, or 3 below half MP by integer division: with MaxMP 1000 and MP
				// 400 it is `Range(0, 3)`, so only then can the healing barrier (type 2) be
				// rolled.
				int attackType = UnityEngine.Random.Range(0, 2 + ((getStatus().MP < getStatus().MaxMP / 2) ? 1 : 0));
				
				Magic magic = new Magic();
				
				if(attackType == 0){
					magic.setup("Witch Brow", 5, 0, EArea.ROCKON, EGraphicType.Smoke, EElemental.Dark, 2);
					magic.addSpecial(ESpecial.Escape);
				}else if(attackType == 1){
					magic.setup("Witch Curse", 40, 0, EArea.AREA4, EGraphicType.StormD, EElemental.Dark, 3);
					magic.addSpecial(ESpecial.Curse);
					magic.addSpecial(ESpecial.Silent);
					magic.addSpecial(ESpecial.Debuff);
				}else if(attackType == 2){
					magic.setup("Witch Barrier", 100, 0, EArea.SELF, EGraphicType.Flash, EElemental.Dark, 2);
					magic.addSpecial(ESpecial.Shield);
					magic.addSpecial(ESpecial.Heal);
				}
				
				mUI.showArea(getPosition(), getDirec(), magic.mArea, true, false);
				attackSpell(magic, mpAkari);
				
				mAttackCount = 0;
			}	

		}else if(mAttackMode == 2){
			// Mode 2 follows a summon (set by `castEnemyAttack`). When bound, only smoke and sound
			// play instead of the warp, and both paths return to mode 0.
			if(isBuffed(EBuff.Bind)){
				getMagicManager().emitAlterEffect(EAlterEffectID.SmokeWhite, getPositionDirect());
				getAudio().playSE(ESeID.Smoke);
			}else{
				Magic magic = new Magic();
				
				magic.setup("Witch Warp", 0, 0, EArea.SELF, EGraphicType.Smoke, EElemental.Dark, 0);
				magic.addSpecial(ESpecial.Escape);
				
				attackSpell(magic, mpAkari);
			}
			
			mAttackMode = 0;
		}
		
		return true;
	}
	
	//===========================================================================
	//
	//
	// return : bool		end
	//===========================================================================
	private bool actTwo()
	{
		// Mode 0 (the start of the phase) and mode 6 (after the Siberia ring) both warp; only the
		// final `setup` argument differs, 1 versus 0.
		if(mAttackMode == 0 || mAttackMode == 6){
			Magic magic = new Magic();
			
			magic.setup("Witch Warp", 0, 0, EArea.SELF, EGraphicType.Smoke, EElemental.Dark, ((mAttackMode == 6) ? 1 : 0));
			magic.addSpecial(ESpecial.Escape);
			
			attackSpell(magic, mpAkari);
			
			mAttackMode = 3;
		}else if(mAttackMode == 3){
			Magic magic = new Magic();
			
			// Each roll picks one of four area shapes for the same 200-power dark arrow.
			int	attackType = UnityEngine.Random.Range(0, 4);
			
			switch(attackType){
			case 0:
				magic.setup("Witch Death", 200, 0, EArea.LINE, EGraphicType.ArrowD, EElemental.Dark, 1);
				break;
			case 1:
				magic.setup("Witch Death", 200, 0, EArea.WLINE, EGraphicType.ArrowD, EElemental.Dark, 1);
				break;
			case 2:
				magic.setup("Witch Death", 200, 0, EArea.LFAN, EGraphicType.ArrowD, EElemental.Dark, 1);
				break;
			case 3:
				magic.setup("Witch Death", 200, 0, EArea.WAY3, EGraphicType.ArrowD, EElemental.Dark, 1);
				break;
			}
			
			// Every shape gets Pierce and Death.
			magic.addSpecial(ESpecial.Pierce);
			magic.addSpecial(ESpecial.Death);
			
			attackSpell(magic, mpAkari);
			
			mUI.showArea(getPosition(), getDirec(), magic.mArea, true, false);
			
			mAttackMode = 4;
		}else if(mAttackMode == 4){
			// Mode 4 charges with no spell for 2 and marks the eight cells around the boss; at
			// mode 5, `castEnemyAttack` spawns Siberia on those cells.
			castCharge(null, 2);
			
			for(int x = -1; x <= 1; x++){
				for(int y = -1; y <= 1; y++){
					// Skips the centre so the boss's own cell is not marked.
					if(x == 0 && y == 0){
						continue;
					}

					mUI.setPanel(getPosition().offset(x, y), false, true);
				}
			}
			
			mAttackMode = 5;
		}
		
		return true;
	}
	
	//===========================================================================
	//
	//
	// return : bool		end
	//===========================================================================
	private bool actThree()
	{
		// The first phase-three turn teleports to cell (8, 11) and spends the turn. The smoke
		// plays at both the old and new position, because the position is read before and after
		// `setPos`.
		if(mAttackCount == 0){
			getMagicManager().emitAlterEffect(EAlterEffectID.SmokeBlack, getPositionDirect());
			setPos(new Point2D(8, 11));
			getMagicManager().emitAlterEffect(EAlterEffectID.SmokeBlack, getPositionDirect());
			
			mAttackCount++;
			
			return true;
		}

		Magic magic = new Magic();
		
		// Power is `mAttackCount` times 50: 50 on the first storm, then 100, 150, and so on.
		magic.setup("Witch Apocalypse", mAttackCount * 50, 0, EArea.AREA4, EGraphicType.StormH, EElemental.Holy, 3);
		attackSpell(magic, getCharaManager().getAkari());
		
		mUI.showArea(getPosition(), getDirec(), magic.mArea, true, false);
		
		mAttackCount++;
		
		return true;
	}

	//===========================================================================
	//
	//
	// 
	//===========================================================================
	private void resetAct()
	{
		// Drops any spell in progress and empties the cast gauge, so nothing chosen in the old
		// phase fires after the switch.
		mCurrentMagic = null;
		mCastingTime = 0;
		getCharaUI().setCastSoul(0);
		
		mUI.clearPanel(true);
		
		mAttackMode = 0;
		// Zeroing the count makes phase three start with its teleport turn.
		mAttackCount = 0;
		
		cureAllImpl(false);
		
		getMagicManager().emitAlterEffect(EAlterEffectID.Flash, getPositionDirect());
		getMagicManager().emitAlterEffect(EAlterEffectID.SmokeBlack, getPositionDirect());
		getAudio().playSE(ESeID.GirlDeath);
		
		// `checkDie` decrements `mLife` before calling this, so a value of 2 means the boss has
		// just entered phase two.
		if(mLife == 2){
			mUI.getScenarioManager().beginScenario(EScenarioID.Dungeon04Boss2nd, 0);
		}
	}
	
	//===========================================================================
	//
	//
	// 
	//===========================================================================
	protected override void moveCasting()
	{
		// Facing is held in mode 4 while the ring summon charges; otherwise the boss turns toward
		// Akari.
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
		
		// Mode 1 is the phase-one summon charge; it returns null instead of a spell and sets mode
		// 2 for the follow-up warp.
		if(mAttackMode == 1){
			EEnemyID[] enemys = {
				EEnemyID.MajinTank,
				EEnemyID.PanzerFaust,
				EEnemyID.BigMaus,
				EEnemyID.DevilSummoner,
				EEnemyID.Siberia,
				EEnemyID.Golem,
				EEnemyID.GolemFury,
				EEnemyID.Bugaboo,
				EEnemyID.HahadoragoraS,
				EEnemyID.TeenAge,
				EEnemyID.KaenTori,
			};
			
			// `Range` with an exclusive integer bound picks any of the 11 entries with equal odds.
			getCharaManager().tryCreateEnemy(enemys[UnityEngine.Random.Range(0, enemys.Length)], mSummonPosition);
			getAudio().playSE(ESeID.Smoke);
			
			mAttackMode = 2;
			
			return null;
		}else if(mAttackMode == 5){
			// Spawns on the same eight surrounding cells that `actTwo` mode 4 marked.
			for(int x = -1; x <= 1; x++){
				for(int y = -1; y <= 1; y++){
					if(x == 0 && y == 0){
						continue;
					}

					getCharaManager().tryCreateEnemy(EEnemyID.Siberia, getPosition().offset(x, y));
				}
			}

			getAudio().playSE(ESeID.Smoke);


			// Mode 6 makes `actTwo` warp on its next turn, restarting the phase-two loop.
			mAttackMode = 6;
			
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
		
		// One life is spent per depletion: 3 becomes 2 and then 1 with refills, and 0 calls `die`.
		mLife--;

		if(mLife <= 0){
			die();
			return true;
		}
		
		// Refills MP and resets emission and the MP bar; `resetAct` then clears casting state and
		// may start the phase-two scenario.
		getStatus().MP = getStatus().MaxMP;

		getMaterial().EnableKeyword("_EMISSION");
		getMaterial().SetColor("_EmissionColor", Color.black);
		mCharaUI.setMPBar(getStatus().MP, getStatus().MaxMP);
		
		resetAct();
		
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

		// Here the progress flag is written without checking `checkProgress` first.
		getWorld().doneProgress(4398046511104ul);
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
