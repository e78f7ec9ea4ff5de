/*
 * Runs the player character's turn logic, input, camera and progression. In the idle state, touch
 * and keyboard input select one of four magic slots, fire the selected spell with an upward flick,
 * face or talk to a tapped character, or walk and dash in one of eight directions measured from a
 * camera-adjusted screen centre. A spell either charges for a number of turns or goes straight
 * into the attack state, which casts it at a fixed frame. At turn end, onStateBeforeWait trades HP
 * for MP, picks up floor items and money, talks to friends and reacts to exits and traps. Level,
 * EXP, the equipped cross and a badge bitmask taken from the inventory all feed into adjustStatus,
 * which rebuilds the stats from scratch.
 */
using UnityEngine;
using System.Collections;

public class Akari : CharaBase {
  private CharaInput mInput;
  /// <summary>
  /// Mirrors the first cMagicSlotMax entries of mMagic and is refilled by adjustMagicSlot. A slot
  /// is null when fewer spells are known, so callers of getCurrentSlotMagic must check for null.
  /// </summary>
  private Magic[] mMagicSlot = new Magic[cMagicSlotMax];
  /// <summary>
  /// Identification flags indexed by the item id cast to int. The array has UnknownItemMax entries,
  /// so only ids below that value can be stored.
  /// </summary>
  private bool[] mItemIdentified = new bool[(int)EItemID.UnknownItemMax];
  /// <summary>
  /// Set by checkAlert when an enemy is within 4 tiles. It also stops a dash through checkDashEnd.
  /// </summary>
  private bool mIsAlerted = false;
  /// <summary>
  /// Goes true only on the turn the alert starts. While it is set, a held press does not walk; the
  /// player must start a new touch (see the walking branch of updateIdle).
  /// </summary>
  private bool mIsAlertedWalk = false;
  private bool mIsFreezed = false;
  private bool mIsVillageMode = false;
  /// <summary>
  /// World-space offset added to the character position in updateAfter to place the camera base.
  /// updateNonfixed eases it toward the facing direction.
  /// </summary>
  private Vector3 mCameraBaseOffset = Vector3.zero;
  private TouchInput mTouchInput;
  /// <summary>
  /// While true, dragging turns the character without walking. It is entered when a press starts
  /// inside the centre radius or when a character is tapped, and it is cleared on release.
  /// </summary>
  private bool mIsChangeDirecMode = false;
  /// <summary>
  /// Set when a touch begins at least 240 based pixels from the centre. Holding that press for
  /// cDashPressCount counts then starts a dash.
  /// </summary>
  private bool mIsDashReady = false;
  private int mMoney;
  private int mCurrentMagicSlot;
  private int mMagicSlotFocus;
  /// <summary>
  /// One bit per badge held in the inventory, rebuilt by adjustBadgePower and read by
  /// hasBadgePower.
  /// </summary>
  private int mBadgePower;
  private int mBadgeNum;
  private GameObject mLevelUpEffect;
  private Transform mCameraBase;
  private Transform mCamera;
  private Camera mMainCamera;
  private bool mIsCameraLock = false;
  private float mCameraShakePower;
  private float mCameraShakeSec;
  private bool mCameraNoiseShake;
  /// <summary>
  /// Left-edge strip in based touch coordinates. A rightward flick inside it opens the inventory,
  /// and pressing inside it drags the menu out.
  /// </summary>
  private Rect cMenuArea = new Rect(-20, 320, 105, 200);
  /// <summary>
  /// Horizontal plane at y = 0. Tapped screen points are raycast onto it to find the grid tile
  /// under the finger.
  /// </summary>
  private Plane cGroundPlane = new Plane( Vector3.up, 0f );
  #region Const
  /// <summary>
  /// Animation frames are laid out in rows of 16. For example, cAnimDamage = 16 * 7 + 12 = 124 and
  /// cAnimDieEnd = 16 * 9 - 1 = 143.
  /// </summary>
  private const int cAnimRow = 16;
  private const int cAnimStand = 0;
  private const int cAnimWalk = 32;
  private const int cAnimAttack = 64;
  private const int cAnimDamage = ( cAnimRow * 7 ) + 12;
  private const int cAnimDie = (cAnimRow * 8);
  private const int cAnimDieEnd = (cAnimRow * 9)-1;
  private const int cAnimEat = ( cAnimRow * 7 ) + 2;
  private const int cAnimEatEnd = ( cAnimRow * 8 )-5;
  private const int cAnimCast = ( cAnimRow * 9 );
  private const int cAnimNoHat = cAnimRow * 9 + 8;
  private const int cAnimMilk = (cAnimRow * 10);
  private const int cAnimMilkEnd = (cAnimRow * 11)-10;
  private const int cAnimLevelUp = cAnimRow * 10 + 7;
  /// <summary>
  /// The loop constants act as the stride between direction blocks in setDirecAnim, as well as the
  /// frame count of each block.
  /// </summary>
  private const int cAnimStandLoop = 6;
  private const int cAnimWalkLoop = 6;
  private const int cAnimAttackLoop = 10;
  private const int cAnimCastLoop = 4;
  private const int cAttackFrame = 28;
  private const int cAttackPingFrame = 7;
  private const int cBeginMoveFrame = 2;
  private const int cChangeDirecFrame = 2;
  private const float cCameraSpeed = 2.4f;
  private const float cCameraXOffsetMin = 0.5f;
  private const float cCameraZOffsetMin = 0.5f;
  private const float cCameraXOffsetMax = 2f;
  private const float cCameraZOffsetMax = 1f;
  public const float cCameraDefaultFar = -10.68f;
  public const float cCameraBossFar = -19.2f;
  public const float cCameraMobileFar = -20.0f;
  /// <summary>
  /// Local z of the camera. updateIdle also divides 2600 by it to convert the camera offset into
  /// screen pixels.
  /// </summary>
  public float mCameraFar = cCameraDefaultFar;
  public float mCameraXOffset = cCameraXOffsetMin;
  public float mCameraZOffset = cCameraZOffsetMin;
  public const float cMagicStoneFlickDistance = 100.0f;
  /// <summary>
  /// Both radii are squared so they can be compared directly with diff.sqrMagnitude in updateIdle,
  /// without a square root.
  /// </summary>
  private const float cCenterRadiusSQ = 82.0f * 82.0f;
  private const float cDashRadiusSQ = 240.0f * 240.0f;
  private const int cDashPressCount = 10;
  public const int cMaxHP = 6;
  public const int cMaxMagicSlot = 4;
  public const float cCrossElementBonus = 1.2f;
  public const float cCrossMPBonus = 0.8f;
  private const int cEXPBase = 1000;
  private const int cLevelUpEXP = 10000;
  public const int cDefaultHealSpeed = 3;
  public const int cDefaultTireSpeed = 20;
  public const float cHPMPConvertRatio = 1.5f;
  public const float cLVMPRatio = 2.3f;
  private const int cMagicSlotMax = 4;
  private const int cMagicSlotFocusTime = 90;
  private const int cDefaultInventoryMax = 39;
  private const int cExpandInventoryMax = 89;
  private const int cMagicLevelUpEXP = 100;
  private const int cMagicLevelUpEXPEach = 10;
  #endregion Const
  
  public TouchInput getTouchInput() { return mTouchInput; }

  protected override void setupImpl() {
    // Expects a scene object named AkariCameraBase with a child named AkariCamera. If
    // GameObject.Find returns null, reading .transform throws.
    mCameraBase = GameObject.Find( "AkariCameraBase" ).transform;
    mCamera = mCameraBase.Find( "AkariCamera" );
    mMainCamera = mCamera.GetComponent< Camera >();
    mInput = GetComponent<CharaInput>();
    mAnimData.load( "anim_akari" );
    setDirecAnim( cAnimWalk, cAnimWalkLoop );
    mStatus.setup( 40, 300, 0, 2, 0, 0, EElemental.None, EElemental.None, ECharaObjID.Invalid );
    adjustMagicSlot();
    mTouchInput = GetComponent<TouchInput>();
    // This overrides the field initializer, so the camera starts at the mobile distance rather
    // than the default one.
    mCameraFar = cCameraMobileFar;
    if ( SaveDataManager.config_data.isMiscOn( EConfig.RichMode ) ) { setCameraBloom( true ); }
  }
  protected override void bindUIImpl() {
    mCharaUI.setCharacter2Akari();
  }
  /// <summary>
  /// Runs at the start of the player's turn. A dead character returns false; otherwise the state
  /// goes back to Idle, the alert is re-checked and any dash still running is ended.
  /// </summary>
  public override bool action() {
    base.action();
    if ( isState( ECharaState.Dead ) ) { return false; }
    changeState( ECharaState.Idle );
    checkAlert();
    if ( mIsDashed ) { endDash(); }
    return true;
  }
  /// <summary>
  /// The guards run in a fixed order: freeze, motion wait, stun, and then any casting in progress.
  /// Touch handling is reached only when none of these ends the call early.
  /// </summary>
  protected override void updateIdle() {//ECharaState.Idle
    if ( mIsFreezed ) { return; }
    if ( checkMotionWait() ) { return; }
    if ( inStun() ) {
      endTurn();
      return;
    }
    // Each pass removes one unit of casting time and ends the turn, so cast time is counted in
    // turns. When it reaches zero with a spell held, the state switches to Attack and updateAttack
    // fires the spell.
    if ( isCasting() ) {
      mCastingTime--;
      getCharaUI().setCastSoul( mCastingTime );
      if ( mCastingTime <= 0 && mCurrentMagic != null ) {
        mCastingTime = 0;
        changeState( ECharaState.Attack );
        mIsAttacked = false;
        setAttackAnim();
        return;
      } else {
        getCharaManager().setAttackWait( cCastWaitFrame );
        endTurn();
        return;
      }
    }

    bool has_moved_magic = false;
    // Based coordinates. The top band (y < 240) holds the magic stones, and x is centred on 320.
    Vector3 pos = mTouchInput.getTouchPositionBased();
    if ( mTouchInput.isFlicked() && mTouchInput.getFlickDirec() == EDirec.right && cMenuArea.Contains( pos )
         && !SaveDataManager.config_data.isMiscOn( EConfig.ShowMenuOpenButton ) ) {
      mUI.finishMenuPull();
      mUI.openMenu( EMenuMode.Inventory, null, 0 );
    }
    if ( Input.GetKeyDown( KeyCode.Escape ) ) {
      mUI.openMenu( EMenuMode.Inventory, null, 0 );
    }
    bool has_moved = false;
    // An upward flick in the stone band fires the current slot only if it is at least 100 based
    // pixels long. useMagic can still refuse the spell for lack of MP, and its result is ignored
    // here.
    if ( mTouchInput.isFlicked() ) {    // ----------------------------------↓マジックストーン発射 ---------
      if ( mTouchInput.getFlickDirec() == EDirec.top && pos.y < 240 ) {
        if ( mTouchInput.getFlickVec().sqrMagnitude >= cMagicStoneFlickDistance*cMagicStoneFlickDistance ) {
          mUI.hideFlickArrow();
          mUI.setMagicStoneRelease( mCurrentMagicSlot );
          useMagic( mMagicSlot[ mCurrentMagicSlot ] );
        }
      }
    } else if ( mTouchInput.isPressing() ) {//--------------------------------開放＋マジックストーン---------
      if ( pos.y < 240 ) {                //マジックストーンの上画面タッチ
        float x = pos.x - 320;              // -320 0  320
        // The offset from the centre picks the slot: below -154 gives 0, -154 to just under 0
        // gives 1, 0 to 154 gives 2, and above 154 gives 3. For example, pos.x 100 gives x -220
        // and slot 0, while pos.x 400 gives x 80 and slot 2.
        mCurrentMagicSlot = ( x < 0 ? x < -154 ? 0 : 1 : x <= 154 ? 2 : 3 );
        if(getCurrentSlotMagic() != null) mUI.showFlickArrow( mCurrentMagicSlot, getCurrentSlotMagic().mName );
        mUI.setMagicStonePos( mCurrentMagicSlot, mTouchInput.getPressPositionBased().y );
        mUI.updateStatusUI();
        showCurrentArea();
      }
      else if ( cMenuArea.Contains( pos ) ) {
        mUI.invokeMenuPull( Mathf.Max( 0, mTouchInput.getPressPositionBased().x - 20 ) );
      }

      else if ( pos.y >= 995 || ( pos.y >= 921 && pos.x < 250 && SaveDataManager.config_data.isMiscOn( EConfig.ShowMenuOpenButton ) ) ) {
        if ( !SaveDataManager.config_data.isMiscOn( EConfig.ShowMenuOpenButton ) ) { mUI.showHPBottle(); }
      } else 
      {
        bool targeted = false;
        // 開放されてる間、地面をタッチしていたら、地面にいる敵をターゲットし、敵の方に向く、ここまで
        if ( mTouchInput.isTouched() ) {
          Ray ray = Camera.main.ScreenPointToRay( mTouchInput.getPressPosition() );
          float dist = 0.0f;
          if ( cGroundPlane.Raycast( ray, out dist ) ) {
            Vector3 point = ray.GetPoint( dist );
            Point2D target = new Point2D( Mathf.RoundToInt( point.x ), Mathf.RoundToInt( point.z ) );
            if ( target != getPosition() ) {
              CharaBase chara = getCharaManager().findChara( target );
              if ( chara != null ) {
                EDirec10 direction = GameUtil.GetEDirec10ToTarget( getPosition(), target );
                changeDirec( direction );
                setStandAnim();
                has_moved_magic = true;
                getAudio().playSE( ESeID.Select2 );
                if ( chara.isFriend() ) {
                  talkFriend( chara );
                }
                mIsChangeDirecMode = true;
                mUI.disableHUDArrow();
                targeted = true;
              }
            }
          }
        }
        if ( !targeted ) {
          // Shifts the screen centre by the camera offset converted to pixels. With mCameraFar at
          // -20 the factor is 2600 / -20 = -130, the same factor updateNonfixed uses for the HUD
          // arrow.
          float camera_to_charadistance = 2600 / mCameraFar;
          Vector2 center = new Vector2( mTouchInput.getSWHalf() + mTouchInput.getSWRatio( mCameraBaseOffset.x * camera_to_charadistance ), mTouchInput.getSHHalf() + mTouchInput.getSHRatio( mCameraBaseOffset.z * camera_to_charadistance ) );
          Vector2 diff = new Vector2( mTouchInput.getPressPosition().x, mTouchInput.getPressPosition().y ) - center;
          diff.x = diff.x * mTouchInput.getSWRatio();
          diff.y = diff.y * mTouchInput.getSHRatio();
          // The angle is normalised to 0..2π and cut into eight 45-degree sectors centred on the
          // axes. For example, diff (10, 10) gives π/4, which falls in the TopRight sector.
          float radian = Mathf.Atan2( diff.y, diff.x );
          if ( radian < 0 ) { radian += Mathf.PI * 2; }
          EDirec10 direc = EDirec10.Neutral;
          if ( radian <= Mathf.PI * 1 / 8 ) {          //0~22.5
            direc = EDirec10.Right;
          } else if ( radian <= Mathf.PI * 3 / 8 ) {    //22.5~67.5
            direc = EDirec10.TopRight;
          } else if ( radian <= Mathf.PI * 5 / 8 ) {    //67.5~112.5
            direc = EDirec10.Top;
          } else if ( radian <= Mathf.PI * 7 / 8 ) {    //112.5~157.5
            direc = EDirec10.TopLeft;
          } else if ( radian <= Mathf.PI * 9 / 8 ) {    //157.5~202.5
            direc = EDirec10.Left;
          } else if ( radian <= Mathf.PI * 11 / 8 ) {    //202.5~247.5
            direc = EDirec10.LeftBottom;
          } else if ( radian <= Mathf.PI * 13 / 8 ) {   //247.5~292.5
            direc = EDirec10.Bottom;
          } else if ( radian <= Mathf.PI * 15 / 8 ) {   //292.5~337.5
            direc = EDirec10.RightBottom;
          } else {                                      //337.5~0
            direc = EDirec10.Right;
          }
          Point2D hv = GameUtil.GetHVFromEDirec( direc );
          float sqrdis = diff.sqrMagnitude;
          // Presses inside the 82-pixel dead zone never walk. A press that starts there instead
          // enters change-direction mode.
          if ( sqrdis >= cCenterRadiusSQ ) {
            if ( mIsChangeDirecMode ) {
              EDirec10 direc_prev = mDirec;
              changeDirec( hv.x, hv.y );
              setStandAnim();
              // The select sound plays only when the facing actually changes, or on the frame the
              // press begins.
              if ( ( direc_prev != mDirec ) || mTouchInput.isPressed() ) {
                has_moved_magic = true;
                getAudio().playSE( ESeID.Select2 );
              }
              mUI.showDirecArrow( radian, new Vector2( mCameraBaseOffset.x, mCameraBaseOffset.z ) * -130f, diff.magnitude );
            } else {
              // While the alert-walk flag is set, only the first frame of a touch may step. This
              // makes the player re-touch after an enemy comes near.
              if ( !mIsAlertedWalk || ( mIsAlertedWalk && mTouchInput.isTouched() ) ) {
                if ( mTouchInput.isTouched() && sqrdis >= cDashRadiusSQ ) {
                  mIsDashReady = true;
                }
                bool moved = beginMove( hv.x, hv.y, false );
                if ( moved ) {
                  if ( mAnimState != EAnimState.Walk ) {
                    setWalkAnim();
                  }
                  // A dash starts on a double tap, or when a press that began in the dash radius
                  // has been held for at least 10 counts.
                  if ( mTouchInput.isDoubleTapped() || ( mIsDashReady && mTouchInput.getPressCount() >= cDashPressCount ) ) {
                    beginDash();    //タッチ長押し押しっぱなしダッシュ
                  }
                } else {
                  // The move was blocked, so the character only turns. In the village, the faced
                  // tile is then checked for an action.
                  changeDirec( hv.x, hv.y );
                  setStandAnim();
                  if ( mIsVillageMode ) {
                    getWorld().getVillage().checkVillageAction( getPosition(), getDirec() );
                  }
                }
                has_moved = true;
                // With StopOnce on, the flag is cleared after this one step, so a held press keeps
                // walking from here on.
                if ( SaveDataManager.config_data.isMiscOn( EConfig.StopOnce ) ) { mIsAlertedWalk = false; }
              }
              mUI.highlightArrow( direc );
            }
          } else {
            if ( mTouchInput.isPressed() ) {
              mIsChangeDirecMode = true;
              mUI.disableHUDArrow();
            }
            mUI.hideDirecArrow();
          }
          mUI.finishMenuPull();
        }
      }
    } else {
      // Releasing the touch resets direction mode, dash readiness and the touch UI.
      mIsChangeDirecMode = false;
      mIsDashReady = false;
      mUI.resetHUDArrow();
      mUI.hideFlickArrow();
      mUI.finishMenuPull();
    }
    if ( !mIsChangeDirecMode ) { mUI.hideDirecArrow(); }
    // Returns to the stand pose on any idle pass that did not step.
    if ( !has_moved && mAnimState == EAnimState.Walk ) {
      setStandAnim();
    }
    // If an attack or move began this pass, the area preview panel is cleared.
    if ( getState() != ECharaState.Idle ) {
      mUI.clearPanel( false );
    }
    if ( has_moved_magic ) {
      showCurrentArea();
    }
  }
  /// <summary>
  /// A turn resets the camera look-ahead to its minimum, so the extra offset built up by holding is
  /// lost.
  /// </summary>
  protected override void afterChangeDirec() {
    mCameraXOffset = cCameraXOffsetMin;
    mCameraZOffset = cCameraZOffsetMin;
    if ( mInput.focus > 1 ) {
      showCurrentArea();
    }
    if ( getState() == ECharaState.Move ) {
      setWalkAnim();
    } else {
      setStandAnim();
    }
  }
  /// <summary>
  /// Previews where the current slot's spell would land. Nothing is shown in the village or when
  /// the slot is empty.
  /// </summary>
  private void showCurrentArea() {
    if ( getCurrentSlotMagic() == null || mIsVillageMode ) { return; }
    // A Dash spell moves the character forward up to 3 tiles, stopping before the first tile that
    // is occupied. Only that landing tile is marked.
    if ( getCurrentSlotMagic().hasSpecial( ESpecial.Dash ) ) {
      Point2D cursor = getPosition();
      Point2D nml = GameUtil.GetHVFromEDirec( getDirec() );
      for ( int n = 0; n < 3; n++ ) {
        if ( getWorld().isAny( cursor + nml ) ) { break; }
        cursor += nml;
      }
      mUI.clearPanel( false );
      mUI.setPanel( cursor, false, false );
    } else {
      mUI.showArea( getPosition(), getDirec(), getCurrentSlotMagic().mArea, false, false );
    }
  }
  protected override void updateAlways() {
    if ( mIsFreezed ) { return; }
    mInput.updateInput();
  }
  /// <summary>
  /// The spell is cast once at frame 7, with mIsAttacked guarding against a repeat, and the turn
  /// ends at frame 28.
  /// </summary>
  protected override void updateAttack() { //ECharaState.Attack
    updatePosition();
    if ( getStateFrame() >= cAttackPingFrame && !mIsAttacked ) {
      mIsAttacked = true;
      mUI.addLog( mUI.getReplacedMessage2( 2023, mUI.getCharaName( ETalkCharacter.Akari, false ), mCurrentMagic.mName ), false );
      getMagicManager().castSpell( this, mCurrentMagic, -1, -1 );
    }
    if ( getStateFrame() >= cAttackFrame ) {
      endTurn();
    }
  }
  protected override void updateAfter() {
    // Runs after the position update, so the camera base follows the character's drawn position
    // plus the look-ahead.
    mCameraBase.position = getPositionDirect() + mCameraBaseOffset;
  }
  void FixedUpdate() {
    // Touch state is sampled on the fixed timestep, separately from updateAlways, which polls
    // mInput.
    mTouchInput.updateInput();
  }
  protected override void updateNonfixed() {
    if ( !mIsCameraLock ) {
      // Eases the offset toward the facing vector scaled per axis by mCameraXOffset and
      // mCameraZOffset, at a rate of 2.4 per second times deltaTime.
      Vector3 target = GameUtil.GetHVFromEDirec( mDirec ).ToVec3();
      target.x *= mCameraXOffset;
      target.z *= mCameraZOffset;
      mCameraBaseOffset = Vector3.Lerp( mCameraBaseOffset, target, cCameraSpeed * Time.deltaTime );
      // Holding a press in direction mode for more than 20 counts pushes the look-ahead out by
      // 0.02 on x and 0.01 on z per call. Growth stops once the values reach the max constants, 2
      // and 1.
      if ( mIsChangeDirecMode && mTouchInput.getPressCount() > 20 && !mIsFreezed ) {
        if ( mCameraXOffset < 2 ) { mCameraXOffset += 0.02f; }
        if ( mCameraZOffset < 1 ) { mCameraZOffset += 0.01f; }
      }
    }
    Vector3 cposition = new Vector3( 0, 0, mCameraFar );
    // Plain shake decays by 0.9 per frame. Noise shake redraws its power from Util.Noise1F and
    // uses a third of it. In both cases the camera jitters within ±range/2 on x and y until the
    // timer runs out, which then zeroes the power.
    if ( mCameraShakeSec > 0 ) {
      mCameraShakeSec -= Time.deltaTime;
      if ( mCameraShakeSec <= 0 ) {
        mCameraShakeSec = 0;
        mCameraShakePower = 0;
      } else {
        float range = 0.0f;
        if ( mCameraNoiseShake ) {
          mCameraShakePower = Util.Noise1F( mCameraShakePower );
          range = mCameraShakePower / 3;
        } else {
          mCameraShakePower *= 0.9f;
          range = mCameraShakePower;
        }
        cposition.x = UnityEngine.Random.Range( -range, range ) / 2;
        cposition.y = UnityEngine.Random.Range( -range, range ) / 2;
      }
    }
    mCamera.localPosition = cposition;
    // The HUD arrow moves opposite to the camera offset at 130 pixels per unit.
    mUI.setHUDArrowPos( new Vector2( mCameraBaseOffset.x * -130, mCameraBaseOffset.z * -130 ) );
  }
  protected override void onStateBeforeWait() {
    base.onStateBeforeWait();
    // In the village, each turn refills HP and MP and silently cures bad status.
    if ( mIsVillageMode ) {
      getWorld().getVillage().checkVillageWalk( getPosition(), getDirec() );
      getStatus().MP = getStatus().MaxMP; getStatus().HP = getStatus().MaxHP;
      if ( isBadStatus() ) { cureSilent(); }
      mUI.updateStatusUI();
    } else {
      if ( !getWorld().checkProgress( (ulong)EFlagDepot.FocusTutorial )
            && getLastState() == ECharaState.Attack ) {
        mUI.getScenarioManager().beginScenario( EScenarioID.FocusTutorial, (ulong)EFlagDepot.FocusTutorial );
      }
      // MP is regenerated every 3rd turn, paid for with HP. The HP cost per MP point is 100 /
      // (MaxMP * 1.5); for example, MaxMP 40 gives about 1.67 HP per point. CoolBadge doubles both
      // the gain and the cost. While Burned, HP is still spent but no MP is gained.
      if ( mStatus.MP < mStatus.MaxMP && mStatus.HP > 0f ) {
        if ( getDungeonManager().getTurn() % cDefaultHealSpeed == 0 && getStatus().MP > 0 ) {
          float heal_speed = 100.0f / ( mStatus.MaxMP * cHPMPConvertRatio );
          int progress_speed = ( hasBadgePower( EItemID.CoolBadge ) ? 2 : 1 );
          if ( !isBuffed( EBuff.Burned ) ) {
            mStatus.MP += progress_speed;
          }
          mStatus.HP -= heal_speed * progress_speed;
          if ( mStatus.HP < 0f ) { mStatus.HP = 0f; }
          if ( mStatus.MP > mStatus.MaxMP ) { mStatus.MP = mStatus.MaxMP; }
          mUI.updateStatusUI();
        }
      } else if ( getDungeonManager().getTurn() % cDefaultTireSpeed == 0 ) {
        if ( mStatus.HP > 0.0f ) { mStatus.HP--; } else if ( !hasBadgePower( EItemID.CoolBadge ) ) { mStatus.MP--; }
        if ( mStatus.HP < 0 ) { mStatus.HP = 0; }
        mUI.updateStatusUI();
      }
    }
    if ( getLastState() == ECharaState.Move ) {
      Item item;
      int index = getWorld().getItemManager().checkFloorItem( getPosition(), out item );
      if ( index >= 0 ) {
        // Items are only picked up after a walking step. While dashing, the item is only
        // announced.
        if ( mIsDashed ) {
          openBalloon( 2002, item.data.name, true );
        } else if ( (int)item.data.effect00 == 0 ) {
          getWorld().getItemManager().pickFloorItem( index );
          int value = item.data.value;
          if ( getEquipItem() == EItemID.AvariceCross ) { value *= 2; }
          gainMoney( value );
          mUI.addLog( openBalloon( 2003, value.ToString(), false ), false );
          getAudio().playSE( ESeID.Coin );
        } else if ( ( !hasBadgePower( EItemID.BagBadge ) && getItemNum() >= cDefaultInventoryMax )
                    || ( getItemNum() >= cExpandInventoryMax ) ) {
          openBalloon( 2025, item.data.name, true );
        } else {
          getWorld().getItemManager().pickFloorItem( index );
          addItem( item );
          mUI.addLog( openBalloon( 2001, item.data.name, false ), false );
          getAudio().playSE( ESeID.Pick );
          if ( !getWorld().checkProgress( (ulong)EFlagDepot.MagiciteTutorial ) && ItemManager.IsMagicMagicite( item.id ) ) {
            mUI.getScenarioManager().beginScenario( EScenarioID.MagiciteTutorial, (ulong)EFlagDepot.MagiciteTutorial );
          } else if ( !getWorld().checkProgress( (ulong)EFlagDepot.NickNameTutorial ) && item.id == EItemID.NonameMagicite ) {
            mUI.getScenarioManager().beginScenario( EScenarioID.NickNameTutorial, (ulong)EFlagDepot.NickNameTutorial );
          }
        }
      }
      // After each step, the character directly in front is offered to talkFriend, which does
      // nothing when that tile is empty.
      if ( getCharaManager().getFriendNum() > 0 ) {
        talkFriend( getCharaManager().findChara( getFront( 1 ) ) );
      }
    }
    FloorObj fob = getWorld().getFloorObj( getPosition() );
    if ( fob != null ) {
      // The exit prompt appears only after walking onto the exit, not when the turn ends while
      // already standing on it.
      if ( fob.getType() == EObjType.Exit ) {
        if ( getLastState() == ECharaState.Move && !isState( ECharaState.Dead ) ) {
          StartCoroutine( seq_askNextFloor() );
        }
      } else {
        checkFloorTrap( fob );
      }
    }
  }
  IEnumerator seq_askNextFloor() {
    // Freezes input while the two-choice prompt is open. Choosing option 0 enters the next floor.
    setFreeze( true );
    mTouchInput.clearInput();
    UIAnswers answers = mUI.openAnswers();
    answers.setupBase( 2 );
    answers.setupMenu( mUI.getMessage( 2103 ), -1 );
    answers.setupMenu( mUI.getMessage( 2104 ), -1 );
    yield return StartCoroutine( mUI.seq_WaitAnswers( answers ) );
    int selected = answers.getSelect();
    mUI.closeAnswers();
    setFreeze( false );
    if ( selected == 0 ) {
      getDungeonManager().enterNextFloor( -1, true );
    }
  }
  protected override void onSetPosition() {
    base.onSetPosition();
    setStandAnim();
  }
  protected override void showHitImpl( bool has_power ) {
    // Only hits that carry power trigger the red flash, camera shake and HP bottle.
    if ( !has_power ) { return; }
    mUI.flashRed();
    shakeCamera( 0.1f, 0.35f );
    mUI.showHPBottle();
    mUI.fadeHPBottle( true, false );
    // A Counter buff is used up on the hit and replaced by a one-shot spell, which actionCounter
    // casts from the Counter state.
    if ( isBuffed( EBuff.Counter ) && !isState( ECharaState.BeforeWait ) ) {
      cure( EBuff.Counter );
      Magic magic = new Magic();
      // A SELF-area counter becomes a lock-on spell with power MaxMP / 3 and no MP cost. Its
      // graphic id is chosen from the basic element.
      if ( mCounterMagic.mArea == EArea.SELF ) {
        EBasicElemental basic = MagicGenerator.GetBasicElemental( mCounterMagic.mElemental );
        EGraphicType et = (EGraphicType)( basic == EBasicElemental.Fire ? 0
          : basic == EBasicElemental.Water ? 50
          : basic == EBasicElemental.Wind ? 28
          : basic == EBasicElemental.Earth ? 29
          : 31 );
        magic.setup( "カウンター", getStatus().MaxMP / 3, 0,
                             EArea.ROCKON, et, mCounterMagic.mElemental, 0 );
        if ( mCounterMagic.mElemental2 != EElemental.None ) { magic.mElemental2 = mCounterMagic.mElemental2; }
      } else {
        magic.setup( mCounterMagic.mName, mCounterMagic.mPower, mCounterMagic.mUseMP,
                              mCounterMagic.mArea, mCounterMagic.mGraphic, mCounterMagic.mElemental, 0 );
        if ( mCounterMagic.mElemental2 != EElemental.None ) { magic.mElemental2 = mCounterMagic.mElemental2; }
        // Other counters are copied without their Counter special, so the copy cannot counter
        // again.
        for ( int n = 0; n < mCounterMagic.mSpecialNum; n++ ) {
          if ( mCounterMagic.mSpecial[ n ] == ESpecial.Counter ) { continue; }
          magic.addSpecial( mCounterMagic.mSpecial[ n ] );
        }
      }
      mCounterMagic = magic;
      changeState( ECharaState.Counter );
    }
  }
  protected override void afterHealImpl( int healmp ) {
    if ( getCharaManager().getFriendNum() > 0 ) {
      // The friend Kotarou, if present, gains half of the healed MP, using integer division
      // (healing 5 gives 2).
      Enemy kotarou = getCharaManager().findFriend( EEnemyID.Kotarou );
      if ( kotarou ) { kotarou.gainMP( healmp / 2, false, true, false ); }
    }
  }
  public void actionCounter() {
    getMagicManager().castSpell( this, mCounterMagic, -1, -1 );
    mCounterMagic = null;
    mUI.addLog( openBalloon( 2409, false ), false );
    changeState( ECharaState.Wait );
  }
  protected override void die_impl() {
    // Freezing stops input and updateAlways at once. saveDeath then resets and saves before the
    // death animation plays.
    mIsFreezed = true;
    cureSilent();
    saveDeath();
    StartCoroutine( seq_die() );
  }
  IEnumerator seq_die() {
    mDamageTime = 0;
    setDieAnim();
    yield return new WaitForSeconds( 0.2f );
    setNormalColor();
    // Waits until the animation reaches frame 143 (cAnimDieEnd), then one more second before game
    // over.
    yield return new WaitWhile( () => mImageID != cAnimDieEnd );
    yield return new WaitForSeconds( 1.0f );
    getWorld().getDungeonManager().gameover();
  }
  public void saveDeath( bool clear_item = true ) {
    mUI.setVisibleUIRoot2D( false );
    mUI.setVisibleUIRootMap( false );
    if ( clear_item ) {
      // MemoryBadge keeps items whose type is not below EItemType.None; without it, every item is
      // lost.
      if ( hasBadgePower( EItemID.MemoryBadge ) ) {
        mItems.RemoveAll( (Item i) => i.data.type < EItemType.None );
      } else { mItems.Clear(); }
    }
    mCurrentMagic = mCounterMagic = null;
    if ( mCastingTime > 0 ) {
      mCastingTime = 0;
      getCharaUI().setCastSoul( 0 );
    }
    // After the floor reset, adjustStatus runs once the items are gone. This rebuilds the badge
    // bitmask from what survived before HP and MP are refilled and the game is saved.
    getDungeonManager().resetFloor();
    mReservedSpecial.Clear();
    forgetAll();
    mEquipItem = EItemID.Invalid;
    adjustStatus();
    mStatus.HP = mStatus.MaxHP;
    mStatus.MP = mStatus.MaxMP;
    cureAllImpl( true );
    getWorld().saveData( true );
  }
  public void revive() {
    mUI.setVisibleUIRoot2D( true );
    mUI.setVisibleUIRootMap( true );
    changeState( ECharaState.Wait );
    setStandAnim();
  }
  public void cureSilent() {
    cureAllImpl( true );
  }
  void checkAlert() {
    // Looks for an enemy within 4 tiles. The alert-walk flag rises only on the turn the alert
    // begins and falls when no enemy is near.
    Enemy near_enemy = getCharaManager().findNearEnemy( getPosition(), 4, -1 );
    bool wason = mIsAlerted;
    mIsAlerted = near_enemy != null;
    if ( mIsAlerted ) {
      if ( !wason ) { mIsAlertedWalk = true; }
      // Until each tutorial flag is set, the first nearby enemy (or the first NinjinBushi, for the
      // weakness tutorial) turns the player toward it and starts that tutorial.
      if ( !getWorld().checkProgress( (ulong)EFlagDepot.AttackTutorial ) ) {
        changeDirec( GameUtil.GetEDirec10ToTarget( getPosition(), near_enemy.getPosition() ) );
        mUI.getScenarioManager().beginScenario( EScenarioID.AttackTutorial, (ulong)EFlagDepot.AttackTutorial );
      } else if ( !getWorld().checkProgress( (ulong)EFlagDepot.WeaknessTutorial ) && near_enemy.getEnemyID() == EEnemyID.NinjinBushi ) {
        changeDirec( GameUtil.GetEDirec10ToTarget( getPosition(), near_enemy.getPosition() ) );
        mUI.getScenarioManager().beginScenario( EScenarioID.WeaknessTutorial, (ulong)EFlagDepot.WeaknessTutorial );
      }
      return;
    }
    mIsAlertedWalk = false;
  }
  bool checkDashEnd() {
    // A dash stops in front of any occupied tile or item tile, or as soon as an enemy is near.
    Point2D forward = getPosition().offset( GameUtil.GetHVFromEDirec( getDirec() ) );
    if ( getWorld().isAny( forward ) || getWorld().isOnItem( forward ) ) { return true; }
    if ( mIsAlerted ) { return true; }
    return false;
  }
  public void adjustMagicSlot() {
    for ( int n = 0; n < cMagicSlotMax; n++ ) {
      if ( mMagic.Count > n ) {
        mMagicSlot[ n ] = mMagic[ n ];
      } else { mMagicSlot[ n ] = null; }
    }
    mUI.updateStatusUI();
  }
  void talkFriend( CharaBase chara ) {
    if ( chara == null ) { return; }
    Enemy enemy = chara as Enemy;
    // A Wanderer friend triggers its village action; any other friend shows its MP in a balloon.
    if ( enemy && enemy.isFriend() ) {
      if ( enemy.getEnemyID() == EEnemyID.Wanderer ) {
        getWorld().getVillage().actDungeonWanderer();
        return;
      } else {
        enemy.openBalloon( 2017, enemy.getStatus().MP.ToString(), true );
      }
    }
  }
  protected override void updateDrawImpl() {
    if ( isDamaged() ) {
      updateDamageMotion();
    } else if ( getAnimState() == EAnimState.Eat ) {
      updateEatMotion();
    } else if ( getAnimState() == EAnimState.Walk ) {
      // Plays a footstep when (frame - 32) % 3 == 1, for example on walk frames 33 and 36.
      if ( ( mImageID - cAnimWalk ) % 3 == 1 ) { getAudio().playWalk( mImageID ); }
    }
    mUI.updateMagicStone();
  }
  void updateDamageMotion() {
    // The shake amplitude falls linearly to 0 over the damage motion. The int overload of
    // Random.Range(-1, 2) returns -1, 0 or 1.
    float shake = Mathf.Lerp( cDamageShake, 0, Util.GetRatio( cDamageFrame - mDamageTime, cDamageMotionFrame ) );
    mOuterOffset = new Vector3( shake * UnityEngine.Random.Range( -1, 2 ), 0, shake * UnityEngine.Random.Range( -1, 2 ) );
    updatePosition();
    mDamageTime--;
    if ( mDamageTime <= 0 ) {
      // When the damage motion ends, the pose returns to casting if a charge is still running, and
      // to standing otherwise.
      if ( isCasting() ) { setCastAnim(); } else { setStandAnim(); }
    }
  }
  void updateEatMotion() {
    // Eating and drinking share this state. The stand pose returns on the last frame of either
    // animation.
    if ( mAnimWaitFrame <= 1 ) {
      if ( mImageID == cAnimEatEnd || mImageID == cAnimMilkEnd ) {
        setStandAnim();
      }
    }
  }
  protected override void setDamageImage() {
    setAnimState( EAnimState.Damage );
    mImageID = cAnimDamage;
    freezeAnimation();
  }
  public void setStandAnim() {
    int base_frame = 0;
    // Top-facing stand poses start 2 frames later inside each direction block.
    if ( GameUtil.isTop( mDirec ) ) { base_frame += 2; }
    setDirecAnim( base_frame, cAnimStandLoop );
    setAnimState( EAnimState.Stand );
    getAudio().resetWalk();
  }
  void setWalkAnim() {
    setDirecAnim( cAnimWalk, cAnimWalkLoop );
    setAnimState( EAnimState.Walk );
  }
  void setAttackAnim() {
    setDirecAnim( cAnimAttack, cAnimAttackLoop );
    setAnimState( EAnimState.Attack );
  }
  void setCastAnim() {
    // Frame 144 for downward facings and 148 for upward ones, mirrored for left facings.
    mImageID = cAnimCast + ( GameUtil.isTop( mDirec ) ? 4 : 0 );
    setFlip( GameUtil.isLeft( mDirec ) );
    setCurrentAnimFrameData();
    setAnimState( EAnimState.Casting );
  }
  void setDamageAnim() {
    mImageID = cAnimDamage;
    setAnimState( EAnimState.Die );
  }
  void setDieAnim() {
    mImageID = cAnimDie;
    setCurrentAnimFrameData();
    setAnimState( EAnimState.Die );
  }
  void setEatAnim() {
    mImageID = cAnimEat;
    setAnimState( EAnimState.Eat );
  }
  void setMilkAnim() {
    mImageID = cAnimMilk;
    setAnimState( EAnimState.Eat );
  }
  public void setNoHatAnim() {
    mImageID = cAnimNoHat;
  }
  public void setLevelupAnim() {
    mImageID = cAnimLevelUp;
    setAnimState( EAnimState.LevelUp );
  }
  void setDirecAnim( int base_frame, int loop_frame ) {
    // Left-facing directions reuse the matching right-facing block, flipped. For example, walking
    // Right and Left both use frame 32 + 6 * 2 = 44. A direction not listed here leaves mImageID
    // unchanged.
    switch ( mDirec ) {
      case EDirec10.Bottom:           mImageID = base_frame;                  setFlip( false ); break;
      case EDirec10.RightBottom:      mImageID = base_frame + loop_frame * 1; setFlip( false ); break;
      case EDirec10.Right:            mImageID = base_frame + loop_frame * 2; setFlip( false ); break;
      case EDirec10.TopRight:         mImageID = base_frame + loop_frame * 3; setFlip( false ); break;
      case EDirec10.Top:              mImageID = base_frame + loop_frame * 4; setFlip( false ); break;
      case EDirec10.TopLeft:          mImageID = base_frame + loop_frame * 3;  setFlip(true);   break;
      case EDirec10.Left:             mImageID = base_frame + loop_frame * 2;  setFlip(true);   break;
      case EDirec10.LeftBottom:       mImageID = base_frame + loop_frame * 1;  setFlip(true);   break;
    }
    setCurrentAnimFrameData();
  }
  protected override void useItemImpl( Item item, int result ) {
    setIdentified( item.id, true );
    // Using an item always identifies it. During the level-up animation, no eat or drink animation
    // and none of the later effects run.
    if ( mAnimState == EAnimState.LevelUp ) { return; }
    EItemType type = item.data.type;
    if ( type == EItemType.Snacks || type == EItemType.Candies ) {
      setEatAnim();
      setMotionWait( 30 );
      getAudio().playSE( ESeID.Eat );

    } else if ( type == EItemType.Milk ) {
      setMilkAnim();
      setMotionWait( 30 );
      getAudio().playSE( ESeID.Drink );
    }
    // The slot tutorial starts the first time an item with a type from 0 to SlimeMax is used.
    if ( !getWorld().checkProgress( (ulong)EFlagDepot.SlotTutorial ) && type >= 0 && type <= EItemType.SlimeMax ) {
      mUI.getScenarioManager().beginScenario( EScenarioID.SlotTutorial, (ulong)EFlagDepot.SlotTutorial );
    }
    // Using a cross equips it and rebuilds the stats.
    if ( ItemManager.IsCross( item.id ) ) {
      equipItem( item );
      mUI.addLog( openBalloon( 2013, item.data.name, false ), false );
    }
    getDungeonManager().addUsedItem();
  }
  public void shakeCamera( float power, float sec, bool noise_shake = false ) {
    mCameraShakePower = power;
    mCameraShakeSec = sec;
    mCameraNoiseShake = noise_shake;
  }
  public void setFreeze( bool b ) {
    mIsFreezed = b;
    if ( b ) { setStandAnim(); }
  }
  public bool isFreezed() {
    return mIsFreezed;
  }
  protected override void killedEnemy( ECharacterType type, int level ) {
    if ( type == ECharacterType.Enemy || type == ECharacterType.Boss ) {
      gainEXP( level );
    }
  }
  public void gainEXP( int enemy_level ) {
    int gainexp = cEXPBase;
    // Floor 0 (dungeon id 0) uses tighter level gaps than other dungeons. For example, at level 10
    // in dungeon 0, an enemy of level 13 gives 10000 EXP, level 12 gives 4000, level 9 gives 250
    // and level 6 gives 100.
    if ( getDungeonManager().getDungeonID() == 0 ) {
      if ( enemy_level >= getStatus().Level + 3 ) { gainexp = cLevelUpEXP; }
      else if ( enemy_level >= getStatus().Level + 2 ) { gainexp = 4000; }
      else if ( enemy_level < getStatus().Level - 3 ) { gainexp = 100; }
      else if ( enemy_level < getStatus().Level ) { gainexp = 250; }
    } else {
      if ( enemy_level >= getStatus().Level + 15 ) { gainexp = cLevelUpEXP; }
      else if ( enemy_level >= getStatus().Level + 5 ) { gainexp = 4000; }
      else if ( enemy_level < getStatus().Level - 2 ) { gainexp = 100; }
      else if ( enemy_level < getStatus().Level ) { gainexp = 250; }
    }
    // ShugyouCross adds 10%, truncated, so 250 becomes 275.
    if ( mEquipItem == EItemID.ShugyouCross ) { gainexp = (int)( gainexp * 1.1f ); }
    mStatus.EXP += gainexp;
    // A single call raises the level at most once.
    if ( mStatus.EXP >= cLevelUpEXP ) { levelUp(); }
  }
  public override void levelUp() {
    mStatus.Level++;
    if ( mStatus.Level >= 999 ) { mStatus.Level = 999; }
    // Extra EXP carries over into the next level; the total never goes below 0.
    mStatus.EXP -= cLevelUpEXP;
    if ( mStatus.EXP < 0 ) { mStatus.EXP = 0; }
    adjustStatus();
    if ( mStatus.MP <= 0 ) { setNormalColor(); }
    // A level-up restores up to 100 HP (one bottle) and fills MP.
    mStatus.HP = Mathf.Min( mStatus.MaxHP, mStatus.HP + 100.0f );
    mStatus.MP = mStatus.MaxMP;
    cureAllImpl( false );
    mLevelUpEffect = mUI.emitAkariAlterEffect( EAkariAlter.LevelUp );
    mUI.addLog( openBalloon( 2015, mStatus.Level.ToString(), false ), false );
    mUI.updateStatusUI();
    setLevelupAnim();
    setMotionWait( 60 );
    getAudio().playSE( ESeID.Cure );
  }
  public void clearLevelupEffect() {
    if ( mLevelUpEffect != null ) {
      Destroy( mLevelUpEffect );
    }
  }
  /// <summary>
  /// Rebuilds every stat from base values, so no earlier bonus lingers. Badges come first, then
  /// base values, then the Strength buff, then cross overrides, and finally the caps. The caps come
  /// after GluttonyCross, so MaxMP can never go above 999.
  /// </summary>
  public void adjustStatus() {
    adjustBadgePower();
    mStatus.MaxMP = GetMaxMPFromLevel( mStatus.Level );
    mStatus.MaxHP = cMaxHP * 50;
    if ( hasBadgePower( EItemID.SoulBadge ) ) { mStatus.MaxHP += 100; }
    if ( hasBadgePower( EItemID.SoulBadge2 ) ) { mStatus.MaxHP += 100; }
    if ( hasBadgePower( EItemID.SoulBadge3 ) ) { mStatus.MaxHP += 100; }
    if ( hasBadgePower( EItemID.KnowBadge ) ) { knowAll(); }
    mStatus.Attack = 3;
    mStatus.Defense = 0;
    mStatus.Resistance = 0;
    mStatus.Reversal = 0;
    mStatus.Element = EElemental.None;
    mStatus.WeakElement = EElemental.None;
    for ( int n = 0; n < (int)EElemental.NumOf; n++ ) { mStatus.ElementBonus[ n ] = 1f; }
    if ( isBuffed( EBuff.Strength ) ) { mStatus.Attack = mStatus.BuffState[ (int)EBuff.Strength ] / 2; }
    adjustEquipItem();
    if ( mStatus.MaxMP > 999 ) { mStatus.MaxMP = 999; }
    if ( mStatus.MP > mStatus.MaxMP ) { mStatus.MP = mStatus.MaxMP; }
    if ( mStatus.HP > mStatus.MaxHP ) { mStatus.HP = mStatus.MaxHP; }
    if ( mUI ) { mUI.updateStatusUI(); }
  }
  public static int GetMaxMPFromLevel( int level ) {
    // Level 1 gives 40, level 2 gives floor(4.6) + 40 = 44, and level 10 gives 63. From around
    // level 417 the result exceeds 999 and adjustStatus caps it.
    return level == 1 ? 40 : Mathf.FloorToInt( level * cLVMPRatio ) + 40;
  }
  void adjustEquipItem() {
    // Crosses that change MP cost are handled in getCurrentUseMP; here they leave the stats
    // unchanged.
    switch ( mEquipItem ) {
      case EItemID.IronCross:  getStatus().Attack = 10;                                                  break;
      case EItemID.IkariCross: getStatus().Attack = 30;                                                  break;
      case EItemID.BurnCross:  getStatus().ElementBonus[ GetElementBonus( EElemental.Fire ) ] = cCrossElementBonus; break;
      case EItemID.FlowCross:  getStatus().ElementBonus[ GetElementBonus( EElemental.Water ) ] = cCrossElementBonus; break;
      case EItemID.ArashiCross:getStatus().ElementBonus[ GetElementBonus( EElemental.Wind ) ] = cCrossElementBonus; break;
      case EItemID.DaichiCross:getStatus().ElementBonus[ GetElementBonus( EElemental.Earth ) ] = cCrossElementBonus; break;
      case EItemID.GoukaCross: break;
      case EItemID.MegumiCross:break;
      case EItemID.WindCross:  break;
      case EItemID.MotherCross:break;
      case EItemID.IyashiCross:break;
      case EItemID.JiaiCross:  break;
      case EItemID.MujihiCross:break;
      case EItemID.ShugyouCross: break;
      case EItemID.InishieCross: break;
      case EItemID.PrideCross: break;
      case EItemID.SlothCross: break;
      case EItemID.LustCross: break;
      case EItemID.WrathCross: getStatus().Attack = 55; break;
      case EItemID.GluttonyCross: getStatus().MaxMP = (int)(getStatus().MaxMP*1.2f); break;
      case EItemID.EnvyCross:  break;
      case EItemID.AvariceCross:break;
      // A maximum uint value for Resistance or Reversal gives the largest value the field can
      // hold.
      case EItemID.StubbornCross: getStatus().Resistance = uint.MaxValue; break;
      case EItemID.RibbonCross: getStatus().Reversal = uint.MaxValue; break;
    }
  }
  public void equipItem( Item item ) {
    if ( !ItemManager.IsCross( item.id ) ) { return; }
    mEquipItem = item.id;
    getAudio().playSE( ESeID.Weaponset );
    adjustStatus();
  }
  public void equipItemDirectly( EItemID id ) {
    // Sets the cross without calling adjustStatus, so the stats stay as they were until it is
    // called.
    mEquipItem = id;
  }
  public void unEquip() {
    mEquipItem = EItemID.Invalid;
    adjustStatus();
  }
  public override void removeItem( int index ) {
    base.removeItem( index );
    // Checks by id, so a duplicate of the equipped cross still in the inventory keeps it equipped.
    if ( mEquipItem != EItemID.Invalid && !hasItem( mEquipItem ) ) { unEquip(); }  // 持ち物から出たクロスは外れる
  }
  public void addItemByEvent( EItemID itemid ) {
    addItemByEvent( getWorld().getItemManager().createItem( itemid, null, false ) );
  }
  public void addItemByEvent( Item item ) {
    addItem( item );
    mUI.addLog( openBalloon( 2019, item.data.name, false ), false );
  }
  public void swapItem( int l, int r ) {
    Item tmp = mItems[ l ];
    mItems[ l ] = mItems[ r ];
    mItems[ r ] = tmp;
  }
  public void gainMoney( int money ) {
    mMoney += money;
  }
  public int getMoney() { return mMoney; }
  public void setMoney( int money ) { mMoney = money; }
  public bool useMagic( Magic magic, bool is_magicite = false, bool from_menu = false ) {
    // Under Silence, any non-magicite cast is replaced by a zero-power SELF spell named by message
    // 9001.
    if ( !is_magicite && isBuffed( EBuff.Silence ) ) {
      magic = new Magic();
      magic.setup( mUI.getMessage( 9001 ), 0, 0, EArea.SELF, EGraphicType.Invalid, EElemental.None, 0 );
    }
    mCurrentMagic = magic;
    if ( mCurrentMagic == null ) { return false; }
    if ( !is_magicite && !mIsVillageMode ) {
      // Spells with the Heal special cost HP at 100 per MP point, and the cast fails if HP is
      // below that. Other spells need MP strictly above the cost; for example, MP 10 against cost
      // 10 fails. Costs are not charged in the village or for magicite.
      if ( magic.hasSpecial( ESpecial.Heal ) ) { if ( mStatus.HP < magic.mUseMP * 100 ) { return false; } mStatus.HP -= magic.mUseMP * 100; }
      else {
        int current_usemp = getCurrentUseMP( mCurrentMagic.mUseMP );
        if ( mStatus.MP <= current_usemp ) { return false; }
        mStatus.MP -= current_usemp;
      }
    }
    magic.mMagicFlag = 0;
    int casttime = magic.mCastTime;
    if ( !from_menu ) {
      if ( hasBadgePower( EItemID.AmplifyBadge ) && !mIsVillageMode ) {
        // With AmplifyBadge, each cast adds EXP to the spell. It levels up at 100 + level * 10 EXP
        // (130 at level 3) until it reaches its max level.
        magic.mEXP += ( magic.hasSpecial( ESpecial.Heal ) ) ? magic.mPower / 2 : magic.mUseMP;
        if ( magic.mEXP >= cMagicLevelUpEXP + ( magic.mLevel * cMagicLevelUpEXPEach ) && magic.mLevel < magic.mMaxLevel ) {
          magic.mLevel++;
          magic.mEXP = 0;
          getAudio().playSE( ESeID.MagicCharge );
        }
      }
      // Slot bonuses apply only to casts that are not from the menu. Slot 1 with MahoujinBadge
      // casts one turn sooner, slot 2 with KoikoiBadge one turn later with the Koikoi flag, and
      // slot 3 with CospaBadge sets the Cospa flag.
      if ( mCurrentMagicSlot == 1 && hasBadgePower( EItemID.MahoujinBadge ) ) {
        casttime--;
      } else if ( mCurrentMagicSlot == 2 && hasBadgePower( EItemID.KoikoiBadge ) ) {
        casttime++;
        magic.setFlag( (int)EMagicFlag.Koikoi );
      } else if ( mCurrentMagicSlot == 3 && hasBadgePower( EItemID.CospaBadge ) ) {
        magic.mMagicFlag |= (int)( EMagicFlag.Cospa );
      }
    }
    // A positive cast time starts a charge and ends the turn. Otherwise the spell is cast
    // immediately through the attack state.
    if ( casttime > 0 ) {
      castCharge( magic, casttime );
      setCastAnim();                                        //詠唱アニメーション
      endTurn();
    } else {
      changeState( ECharaState.Attack );
      mIsAttacked = false;
      setAttackAnim();
    }
    mUI.updateStatusUI();
    getDungeonManager().addUsedMagic();
    mUI.clearPanel( false );
    return true;
  }
  public int getCurrentUseMP( int usemp_base, Magic magic = null, int slot = 99 ) {
    if ( magic == null ) { magic = mCurrentMagic; }
    if ( magic == null ) { return 0; }
    // 99 is a sentinel meaning the current slot.
    if ( slot == 99 ) { slot = mCurrentMagicSlot; }
    if ( magic.hasSpecial( ESpecial.Heal ) ) { return usemp_base; }
    if ( mEquipItem != EItemID.Invalid ) {
      // The cross adjustments are exclusive; only the first matching case applies. && binds
      // tighter than ||, so each equip/element pair is tested on its own.
      if ( mEquipItem == EItemID.GoukaCross && magic.hasBasicElement( EBasicElemental.Fire )
        || ( mEquipItem == EItemID.MegumiCross && magic.hasBasicElement( EBasicElemental.Water ) )
        || ( mEquipItem == EItemID.WindCross && magic.hasBasicElement( EBasicElemental.Wind ) )
        || ( mEquipItem == EItemID.MotherCross && magic.hasBasicElement( EBasicElemental.Earth ) )
        || ( mEquipItem == EItemID.SlothCross && ( magic.isSummon() || magic.hasSpecial( ESpecial.HolyField ) || magic.hasSpecial( ESpecial.Mine ) || magic.hasSpecial( ESpecial.Wall ) ) ) ) {
        usemp_base = (int)( usemp_base * cCrossMPBonus ); 
      } else if ( mEquipItem == EItemID.PrideCross ) {
        // PrideCross halves the cost of SELF spells, leaves FAN and AREA1 spells unchanged and
        // doubles all other areas.
        if ( magic.mArea == EArea.SELF ) { usemp_base /= 2; } else if ( magic.mArea != EArea.FAN && magic.mArea != EArea.AREA1 ) { usemp_base *= 2; }
      } else if ( mEquipItem == EItemID.LustCross && getStatus().HP==0f ) { usemp_base /= 2; }
      else if ( mEquipItem == EItemID.InishieCross ) { usemp_base = (int)( usemp_base * 1.4f ); }
    }
    // MPOff and the slot-3 CospaBadge stack on top of the cross. For example, a cost of 10 with
    // GoukaCross on a fire spell gives 8, and slot 3 with CospaBadge then gives 4.
    if ( isBuffed( EBuff.MPOff ) ) { usemp_base = (int)( usemp_base * cCrossMPBonus ); }
    if ( hasBadgePower( EItemID.CospaBadge ) && slot == 3 ) { usemp_base /= 2; }
    return usemp_base;
  }
  public void dropMagic( int index ) {
    mMagic.RemoveAt( index );
    adjustMagicSlot();
  }
  public void dropMagic( Magic magic ) {
    for ( int n = 0, m = mMagic.Count; n < m; n++ ) {
      // Matches on name, power, MP cost and random bonus, and removes only the first match.
      if ( magic.mName == mMagic[ n ].mName && magic.mPower == mMagic[ n ].mPower
        && magic.mUseMP == mMagic[ n ].mUseMP && magic.mRandBonus == mMagic[ n ].mRandBonus ) {
        mMagic.RemoveAt( n );
        break;
      }
    }
    adjustMagicSlot();
  }
  public override void addMagic( Magic magic ) {
    mMagic.Add( magic );
    adjustMagicSlot();
  }
  public void growMagic( int index ) {
    getMagicManager().getGenerator().growMagic( mMagic[ index ], -1 );
    mUI.addLog( openBalloon( 2018, mMagic[ index ].mName, false ), false );
  }
  public void swapMagic( int l, int r ) {
    Magic tmp = mMagic[ l ];
    mMagic[ l ] = mMagic[ r ];
    mMagic[ r ] = tmp;
    adjustMagicSlot();
  }
  public void insertMagic( int l, int r ) {
    Magic tmp = mMagic[ l ];
    mMagic.RemoveAt( l );
    // r indexes the list after the removal, so moving forward places the spell one position
    // earlier than r would in the original list.
    mMagic.Insert( r, tmp );
    adjustMagicSlot();
  }
  public void magicCreation() {
    StartCoroutine( seq_magicCreation() );
  }
  IEnumerator seq_magicCreation() {
    getWorld().setDialogFreeze( true );
    UIDialogManager dmanager = mUI.getDialogManager();
    dmanager.openDialog( EDialogType.DialogInput, 2001, mUI.getMessage( 2000 ), null, false );
    yield return new WaitWhile( dmanager.isOpened );
    string name = dmanager.getLastText();
    // An empty name, or one that Magic.IsStatic accepts, produces no spell. A Noname magicite is
    // returned instead and the dialog freeze is released.
    if ( name == string.Empty || Magic.IsStatic( name ) ) {                   //ブランク、静的に作られた魔法名
      getWorld().setDialogFreeze( false );
      addItem( getWorld().getItemManager().createItem( EItemID.NonameMagicite, null, false ) );
      yield break;
    }
    mUI.emitAkariAlterEffect( EAkariAlter.MonikeringStone );
    yield return new WaitForSeconds( 1.0f );
    getAudio().playSE( ESeID.MagicCreate );
    yield return new WaitForSeconds( 1.0f );
    Magic magic = getMagicManager().getGenerator().generateFromName( name );
    // The spell's element picks the magicite item, which is then renamed after the spell.
    Item magicite = getWorld().getItemManager().createItem( ItemManager.GetMagiciteFromElemental( magic.mElemental ), magic, false );
    magicite.data.name = magic.mName;
    addItemByEvent( magicite );
    mUI.openDescription( magic, -1, null );
    mUI.showButton2Tweet( 0 );
    // Waits, one fixed step at a time, for a touch outside the share area. While isShared reports
    // true, tweetMagic is called on every step.
    while ( true ) {
      if ( mTouchInput.isTouched() && mUI.isOutofShare( mTouchInput.getPressPositionBased() ) ) { break; }
      if ( mUI.isShared() ) {
        getMagicManager().tweetMagic( magic, true );
      }
      yield return new WaitForFixedUpdate();
    }
    getAudio().playSE( ESeID.Decide );
    mUI.hideButton2Tweet();
    mUI.closeDescription();
    mTouchInput.clearInput();
    mUI.openMenu( EMenuMode.Inventory, null, 0 );
  }
  public Magic getCurrentSlotMagic() { return mMagicSlot[ mCurrentMagicSlot ]; }
  public int getCurrentMagicSlot() { return mCurrentMagicSlot; }
  public Magic getMagicSlot( int index ) {
    return mMagicSlot[ index ];
  }
  public int getUIHP() {
    // Converts HP into whole bottles of 100, rounding up: 250 gives 3, 300 gives 3, and any amount
    // from just above 0 to 100 gives 1.
    return getStatus().HP <= 0 ? 0 : ( (int)getStatus().HP - 1 ) / 100 + 1;
  }
  public bool isIndentified( EItemID id ) {
    return mItemIdentified[ (int)id ];
  }
  public void setIdentified( EItemID id, bool b ) {
    mItemIdentified[ (int)id ] = b;
  }
  public void knowAll() {
    for ( int n = 0, m = mItemIdentified.Length; n < m; n++ ) {
      mItemIdentified[ n ] = true;
    }
  }
  public void forgetAll() {
    for ( int n = 0, m = mItemIdentified.Length; n < m; n++ ) {
      mItemIdentified[ n ] = false;
    }
  }
  public void setVillageMode( bool b ) {
    mIsVillageMode = b;
  }
  public bool hasBadgePower( EItemID badge ) {
    // Badge ids map to bit (id - 98); for example, id 100 tests bit 2.
    return ( mBadgePower & ( 1 << ( (int)badge - 98 ) ) ) > 0;
  }
  public void adjustBadgePower() {
    mBadgeNum = 0;
    mBadgePower = 0;
    // Rebuilds from the current inventory. Duplicate badges set the same bit but each adds to
    // mBadgeNum.
    for ( int n = 0, m = mItems.Count; n < m; n++ ) {
      if ( mItems[ n ].data.type == EItemType.Badge ) {
        mBadgePower |= ( 1 << ( (int)mItems[ n ].id - 98 ) );
        mBadgeNum++;
      }
    }
  }
  /// <summary>
  /// Snaps the camera offset straight to the target, without the ease that updateNonfixed applies.
  /// </summary>
  public void setCameraOffset( Vector3 offset ) {
    mCameraXOffset = offset.x;
    mCameraZOffset = offset.z;
    Vector3 target = GameUtil.GetHVFromEDirec( mDirec ).ToVec3();
    target.x *= mCameraXOffset;
    target.z *= mCameraZOffset;
    mCameraBaseOffset = target;
  }
  public void setCameraOffsetToMax() {
    mCameraXOffset = cCameraXOffsetMax;
    mCameraZOffset = cCameraZOffsetMax;
  }
  public Vector3 getCameraOffset() { return new Vector3( mCameraXOffset, 0, mCameraZOffset ); }
  public void setCameraProjection( bool orthographic ) {
    mMainCamera.orthographic = orthographic;
    if ( orthographic ) {
      mMainCamera.orthographicSize = 4.54f;
    }
  }
  public void lockCamera( Vector3 offset, float far = cCameraMobileFar ) {
    // While locked, updateNonfixed stops easing the offset; shake and mCameraFar still apply.
    mIsCameraLock = true;
    mCameraBaseOffset = offset; mCameraFar = far;
  }
  public void unlockCamera() {
    mIsCameraLock = false;
    // Unlocking always returns to a zero offset and the mobile distance, not to the values in use
    // before the lock.
    mCameraBaseOffset = Vector3.zero; mCameraFar = cCameraMobileFar;
  }
  public Transform getCameraTransform() { return mCamera; }
  public void setCameraBloom( bool b ) {
    // Does nothing when the camera has no BloomOptimized component.
    UnityStandardAssets.ImageEffects.BloomOptimized bloom = mCamera.GetComponent<UnityStandardAssets.ImageEffects.BloomOptimized>();
    if ( bloom ) { bloom.enabled = b; }
  }
  public bool isAlerted() { return mIsAlerted; }
}
