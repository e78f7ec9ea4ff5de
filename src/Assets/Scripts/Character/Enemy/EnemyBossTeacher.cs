/*
 * A single-life boss that is immune until blinded. `dealDamageImpl` zeroes all damage while Blind
 * is absent, counts those hits, and reserves a scenario that `showHitImpl` starts on the next hit
 * display. Unblinded, it only charges a weak lock-on ice spell each turn. Blinded, `moveUnique`
 * runs a mode cycle: a charged Skelton summon that `castEnemyAttack` spawns, close-range fan
 * waves, and a poison-and-bind storm when Akari is far and the boss is alone. Its sprite sheet is
 * eight frames across, and `updateDrawImpl` moves the drawing plane forward for attack frames.
 */
using UnityEngine;

public class EnemyBossTeacher : Enemy {
	
	/// <summary>
	/// Frame 10 is the first attack frame; `updateDrawImpl` treats ids below 10 as idle.
	/// </summary>
	private const int cAnimAttack = 10;
	/// <summary>
	/// Counts hits nullified while unblinded; every fourth one can reserve the second scenario.
	/// </summary>
	private int mNoDamageAttack = 0;
	
	/// <summary>
	/// Local positions of the character plane: attack frames bring it forward on z, from 0.544 to
	/// 0.05.
	/// </summary>
	private Vector3 cIdlePos		= new Vector3(0, 0.767f, 0.544f);
	private Vector3 cAttackPos		= new Vector3(0, 0.767f, 0.05f);
	
	/// <summary>
	/// Scenario to start on the next `showHitImpl`: 0 means none, 1 the first-attacked scene, 2 the
	/// repeat scene.
	/// </summary>
	private int mReserveScenario;
	
	//===========================================================================
	//
	//
	// 
	//===========================================================================
	protected override void beforeSetupImpl()
	{
		mEnemyID = EEnemyID.Teacher;
		cAnimWalk = 0;
		cAnimWalkLoop = 0;
		cMaxSearchDistance = 4;
		cAttackFrame = 26;
		cAttackPingFrame = 20;
		cMPBarYOffset = 170;
		
		getCharaUI().setSoulPosition(200.0f);
		getCharaUI().setWindPosition(40.0f);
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
		
		// Every attack branch except the weak ice spell needs Blind on the boss.
		if(isBuffed(EBuff.Blind)){
			if(mAttackMode == 0){
				
				// The summon charge starts only when the boss is alone; otherwise it skips
				// straight to mode 2.
				if(getCharaManager().getEnemyNum() == 1){
					mAttackMode = 1;
					
					// Charges with no spell for 3. When it resolves, `castEnemyAttack` sees mode 1
					// and spawns Skeltons on the marked cells.
					castCharge(null, 3);
					
					// The cell two rows up is marked only at Akari level 12 or higher, matching
					// the same level check in `castEnemyAttack`.
					if(mpAkari.getStatus().Level >= 12){
						mUI.setPanel(getPosition().offset(0, -2), false, true);
					}
					
					mUI.setPanel(getPosition().offset(2, 0), false, true);
					mUI.setPanel(getPosition().offset(-2, 0), false, true);
					
				}else{
					mAttackMode = 2;
				}
			}
			
			if(mAttackMode == 2){
				
				// Within distance 3 a fan-shaped water wave is charged for 1, using the boss's
				// Attack stat as power.
				if(getAkariDistance() <= 3){
					Magic wide_blow = new Magic();
					wide_blow.setup("BossWave", getStatus().Attack, 0, EArea.LFAN, EGraphicType.ShowerB, EElemental.Water, 0);
					castCharge(wide_blow, 1);
					
					mUI.showArea(getPosition(), getDirec(), EArea.LFAN, true, false);
					
					// Moves to mode 3 only when alone; with summons still present it stays in mode
					// 2.
					if(getCharaManager().getEnemyNum() == 1){
						mAttackMode = 3;
					}
				}else{
					// When Akari is beyond 3 and the boss is alone, it charges a poison-and-bind
					// storm for 3; when far with others present, the turn passes with no action.
					if(getCharaManager().getEnemyNum() == 1){
						Magic dis = new Magic();
						dis.setup("BossDistance", getStatus().Attack, 0, EArea.AREA4, EGraphicType.StormW, EElemental.Water, 0);
						dis.addSpecial(ESpecial.Poison);
						dis.addSpecial(ESpecial.Bind);
						castCharge(dis, 3);
						
						mUI.showArea(getPosition(), getDirec(), EArea.AREA4, true, false);
						
						mAttackMode = 3;
					}
				}
				
			}else if(mAttackMode >= 3){
				// Pre-increment then modulo: 3, 4, 5, then 0. A fan wave is also charged on these
				// turns if Akari is within 3.
				mAttackMode = (++mAttackMode) % 6;
				
				
				if(getAkariDistance() <= 3){
					Magic wide_blow = new Magic();
					wide_blow.setup("BossWave", getStatus().Attack, 0, EArea.LFAN, EGraphicType.ShowerB, EElemental.Water, 0);
					castCharge(wide_blow, 1);
					
					mUI.showArea(getPosition(), getDirec(), EArea.LFAN, true, false);
				}
				
			}
		}else{
			// Unblinded, the boss only charges a power-3 lock-on ice spell.
			Magic magic = new Magic();
			magic.setup("BossRockon", 3, 0, EArea.ROCKON, EGraphicType.MountI, EElemental.Ice, 0);
			castCharge(magic, 3);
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
		lookAkari();

		// ROCKON areas are not drawn during casting; other areas are redrawn as the boss turns.
		if(mCurrentMagic != null && mCurrentMagic.mArea != EArea.ROCKON){
			mUI.showArea(getPosition(), getDirec(), mCurrentMagic.mArea, true, false);
		}
	}

	//===========================================================================
	//
	//
	// 
	//===========================================================================
	protected override void startAttack()
	{
		mImageID = cAnimAttack;
		setCurrentAnimFrameData();
	}

	//===========================================================================
	//
	//
	// 
	//===========================================================================
	protected override void attackImpl()
	{
		mUI.clearPanel(true);
	}
	
	//===========================================================================
	//
	//
	// 
	//===========================================================================
	protected override void updateImage()
	{
		// Eight columns at 0.125 each, rows stepping down: `mImageID` 10 gives column 2, row 1,
		// offset (0.25, -0.125).
		getMaterial().mainTextureOffset = new Vector2(0.125f * (mImageID % 8), -0.125f * (mImageID / 8));
	}

	//===========================================================================
	//
	//
	// 
	//===========================================================================
	protected override void setDirecAnim(int base_frame, int loop_frame)
	{
		mImageID = base_frame;
		setCurrentAnimFrameData();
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
	protected override void updateDrawImpl()
	{
		base.updateDrawImpl();
		
		// The plane uses the idle position for frames below 10 and the forward attack position
		// otherwise.
		getCharaPlane().localPosition = (mImageID < 10) ? cIdlePos : cAttackPos;
	}

	//===========================================================================
	//
	//
	// 
	//===========================================================================
	protected override Magic castEnemyAttack()
	{
		
		// Mode 1 means the summon charge from `moveUnique` has resolved.
		if(mAttackMode == 1){
			Enemy enemy = null;
			
			if(mpAkari.getStatus().Level >= 12){
				// `setParam` is skipped whenever `tryCreateEnemy` returns null.
				enemy = getCharaManager().tryCreateEnemy(EEnemyID.Skelton, getPosition().offset(0, -2));
				
				if(enemy != null){
					enemy.setParam(0,0,0);
				}
			}
			
			enemy = getCharaManager().tryCreateEnemy(EEnemyID.Skelton, getPosition().offset(2, 0));
			
			if(enemy != null){
				enemy.setParam(0,0,0);
			}
			
			enemy = getCharaManager().tryCreateEnemy(EEnemyID.Skelton, getPosition().offset(-2, 0));
			
			if(enemy != null){
				enemy.setParam(0,0,0);
			}
			
			getAudio().playSE(ESeID.Smoke);
		}
		
		// Every call ends with mode 2 and a null result, whichever mode it arrived in.
		mAttackMode = 2;
		
		return null;
	}

	//===========================================================================
	//
	//
	// 
	//===========================================================================
	protected override void showHitImpl(bool has_power)
	{
		// The reservation is cleared after use, so each reserved scenario is started once.
		if(mReserveScenario > 0){
			if(mReserveScenario == 1){
				// The first scene is started with 1024ul, the same progress value that
				// `dealDamageImpl` checks.
				mUI.getScenarioManager().beginScenario(EScenarioID.Boss01Attacked, 1024ul);
			}else if(mReserveScenario == 2){
				mUI.getScenarioManager().beginScenario(EScenarioID.Boss01AttackedB, 0);
			}

			mReserveScenario = 0;
		}
	}
	
	//===========================================================================
	//
	//
	// 
	//===========================================================================
	protected override float dealDamageImpl(Magic magic, float damage, CharaBase caster)
	{
		
		// Without Blind every hit is nullified and counted.
		if(isBuffed(EBuff.Blind) == false){
			damage =  0;
			mNoDamageAttack++;
			
			// The first scene is reserved while progress 1024 is unset. After that, hits 4, 8, 12
			// and so on reserve the repeat scene, unless the magic itself carries Blind.
			if(!getWorld().checkProgress(1024ul)){
				mReserveScenario = 1;
			}else if(mNoDamageAttack % 4 == 0 && !magic.hasSpecial(ESpecial.Blind)){
				mReserveScenario = 2;
			}
		}
		
		return damage;
	}

	//===========================================================================
	//
	//
	// 
	//===========================================================================
	protected override bool checkBuffImpl(EBuff buff)
	{
		// Reports true only for Blind; every other buff returns false.
		return (buff == EBuff.Blind);
	}

	//===========================================================================
	//
	//
	// 
	//===========================================================================
	protected override void die_impl()
	{
		// Freezes dialog, plays the end effects and clears the dungeon; no progress flag is
		// written here.
		getWorld().setDialogFreeze(true);
		
		getAudio().playSE(ESeID.WitchDeath);
		getMagicManager().emitAlterEffectRaw(EAlterEffectID.BossEnd, getPositionDirect());

		getWorld().getDungeonManager().gameclear(getDungeonManager().getDungeonID());	
	}

	//===========================================================================
	//
	//
	// 
	//===========================================================================
	public override void destroy()
	{
		// The `mIsDied` guard turns repeated `destroy` calls into no-ops after the first.
		if(mIsDied){
			return;
		}

		mIsDied = true;
		getCharaUI().destroy();
		Destroy(getEntity(), 5f);
	}
}
