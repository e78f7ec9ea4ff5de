/*
 * Drives a dungeon enemy's turn: action() runs each turn, first going through stun, spell charging
 * and the subclass hook moveUnique (or moveFriend for allied enemies), then falls back to chasing
 * Akari with calcMoveTarget and tryMove, or wandering. Attacks are set up by
 * attack()/attackSpell(). updateAttack then plays them out frame by frame, sending the hit to the
 * magic manager once at cAttackPingFrame. setupImpl loads the status for mEnemyID and applies
 * dungeon-specific adjustments around the beforeSetupImpl/afterSetupImpl hooks, which is where
 * subclasses set the protected c* animation and timing fields. die_impl handles the loot roll, the
 * death effects and the kill log.
 */
using UnityEngine;

public class Enemy : CharaBase
{
    [SerializeField]
    protected EEnemyID mEnemyID = EEnemyID.Invalid;     // 敵ID.

    /// <summary>
    /// Distance to Akari, refreshed at the start and end of each action(); updateBuff and
    /// isCastReady read this cached value rather than measuring again.
    /// </summary>
    private int mAkariDistance = 99;
    /// <summary>
    /// A reserved destination; x &lt; 0 means no reservation. moveFriend consumes it and resets it
    /// to (-1,-1).
    /// </summary>
    protected Point2D mTempPos = new Point2D(-1,-1);    // 共鳴行動用の移動予約.

    private EMoveType mMoveType;
    /// <summary>
    /// Chosen at random in setupImpl: Random.Range(0, 2) on ints excludes 2, so the value is 0 or
    /// 1. It sets which way the wander loop rotates when blocked.
    /// </summary>
    private int mTurnDirec = 1;     // [0:Left 1:Right]
    /// <summary>
    /// Once set, this stays true for the rest of this object's life and keeps the enemy chasing,
    /// even if Akari leaves the room.
    /// </summary>
    private bool mIsRockonMode = false;
    protected Akari mpAkari = null;
    protected CharaBase mAttackTarget = null;
    /// <summary>
    /// The spell origin cell; x &lt; 0 means updateAttack aims at the target instead of casting at
    /// a fixed point.
    /// </summary>
    protected Point2D mOriginPos = new Point2D(-1, -1);  // 攻撃元
    protected int mAttackMode = 0;
    /// <summary>
    /// Holds the amount currently added to mStatus.Attack, so action() can subtract it before
    /// recomputing and avoid stacking the buff.
    /// </summary>
    private int mStrengthBonus = 0;     // 筋力強化で足している攻撃力.

	// ハードコーディング
	private const int cAnimRow = 16;
	/// <summary>
	/// The base image index and the offset to the upward-facing frames, read by setDirecAnim.
	/// Subclasses overwrite these in beforeSetupImpl.
	/// </summary>
	protected int cAnimWalk = 0;
	protected int cAnimWalkLoop = 5;
	protected bool cSecondAnimTable = false;

	/// <summary>
	/// The chase trigger distance in action(), and the square radius moveFriend scans around itself
	/// for enemies to engage.
	/// </summary>
	protected int cMaxSearchDistance = 8;
	protected int cFriendSearchDistance = 1;
	/// <summary>
	/// Attack timing in state frames: the hit is applied at cAttackPingFrame and the turn ends at
	/// cAttackFrame, so the ping value should stay below the end value.
	/// </summary>
	protected int cAttackFrame = 26;
	protected int cAttackPingFrame = 7;
	protected int cMPBarYOffset = 58;

    // 戦利品
    public const float cDropChanceNormal    = 20.0f;
    public const float cDropChanceRare      = 40.0f;
    public const float cDropChanceLegend    = 20.0f;

    /// <summary>
    /// Plain accessors. setOriginPos and setAttackTarget let outside code aim the next attack, and
    /// updateAttack clears both after the hit.
    /// </summary>
    public    EEnemyID getEnemyID()               { return mEnemyID; }
    public      int   getAkariDistance()          { return mAkariDistance; }
    public     void   setAttackTarget( CharaBase target ){ mAttackTarget = target; }
    public     void   setOriginPos( Point2D point ) { mOriginPos = point; }
    public     void   setEnemyID( EEnemyID id ){ mEnemyID = id; }

    protected override void setupImpl()
    {
        // Runs before the status copy so subclasses can set animation and timing fields based on
        // mEnemyID. levelUp calls setupImpl again, so these hooks run again on evolution.
        beforeSetupImpl();

        // 右回りか左回りか?
        mTurnDirec = UnityEngine.Random.Range( 0, 2 );

        // 敵データ構造体から初期値を取得する.
        mStatus.copyFrom( getCharaManager().getEnemyData( mEnemyID ) );
        // Clears the buff bookkeeping because mStatus.Attack has just been reloaded without any
        // bonus in it.
        mStrengthBonus = 0;

		// ゾーン補正ステータス.
		if( (getDungeonManager().getDungeonID() == 3) && (getDungeonManager().getFloor() > 30) && !isFriend() )
		{
            // 99に収まる範囲の中からボーナスを計算する.
            int diff = 99 - mStatus.Level;
            // The bonus level gain is whatever room is left below 99, but at most 50, and the stat
            // multiplier is capped at 5. Example: Level 20 gives diff 79, capped to 50, so level
            // 70 and ratio 3.5, and Attack 12 becomes 42. Level 10 gives level 60 and a ratio of
            // 6, clamped to 5. Level 99 gives ratio 1.
            if( diff > 50 ) diff = 50; 
			int level = mStatus.Level + diff;
			float ratio = ((float)level / (float)mStatus.Level);
            if (ratio > 5.0f) ratio = 5.0f;
            
			mStatus.MaxMP = Mathf.RoundToInt( mStatus.MaxMP * ratio );
			mStatus.Attack  = Mathf.RoundToInt( mStatus.Attack  * ratio );
			// MP is refilled to the scaled maximum so a boosted enemy does not start below full.
			mStatus.MP = mStatus.MaxMP;
			
			mStatus.Level = level;
		}

        // ダンジョン4の敵は固定ステータスで動かない.
        if( getDungeonManager().getDungeonID() == 4 && isEnemy() )
        {
            // Dungeon 4 enemies get the same fixed stats. A fire weakness is cleared because their
            // element is now fire.
            mStatus.MP = mStatus.MaxMP = 10;
            mStatus.Defense = 999;
            mStatus.Element = EElemental.Fire;
            if( mStatus.WeakElement == EElemental.Fire ) mStatus.WeakElement = EElemental.None;

            // Observer makes action() skip the random wandering branch. The chase branch can still
            // run.
            mMoveType = EMoveType.Observer;
        }
        else if( getDungeonManager().getFloorData().isBigRoom() )
        {
            // Blind stops the same-room chase trigger, so in big rooms these enemies only chase
            // once lock-on mode is on.
            mMoveType = EMoveType.Blind;
        }

        // Cached here and dereferenced without a null check in action(), calcMoveTarget and
        // lookAkari.
        mpAkari = getCharaManager().getAkari();

        afterSetupImpl();
    }

    protected virtual void beforeSetupImpl() {}
    protected virtual void afterSetupImpl() {}

    protected override void bindUIImpl()
    {
        mCharaUI.setMPBarYOffset( cMPBarYOffset );
    }

    // ハードコーディング
    public void setAnimData( int animdata_index )
    {
        // Clamps the index to at most 5 before looking up the enemy animation set.
        if( animdata_index > 5 ) animdata_index = 5;
        mAnimData = getCharaManager().getEnemyAnimData( animdata_index );
        setDirecAnim( cAnimWalk, cAnimWalkLoop );
    }

    // trueで行動ターンを進める.
    public override bool action()
    {
        // ダメージ状態のジャンプ中断.
        if( isDamaged() ) return false;

        // 基本行動.
        if( base.action() ) return true;

		changeState( ECharaState.Idle );
        EDirec10 last_direc = mDirec;
        // Measured before any movement, so lock-on and cast checks this turn use the starting
        // positions.
        mAkariDistance = GameUtil.GetDistance( mpAkari.getPosition(), getPosition() );

        // スタン処理
        if( inStun() )
        {
            endTurn();
            return true;
        }

        // キャスト処理
        if( isCasting() )
        {
            // Counts down one per turn. The cast-soul UI shows the remaining count, and at zero
            // the stored mAttackTarget is attacked. Non-boss enemies turn to face it first.
            mCastingTime--;
			getCharaUI().setCastSoul( mCastingTime );
            moveCasting();
			if( mCastingTime <= 0 )
			{
				mCastingTime = 0;
				attack( mAttackTarget, !isBoss() );
				return true;
			}
			else
			{
				endTurn();
				return true;
			}
        }

        // 敵の独特な動き( ちょっとだけ優先 )
        bool is_moved;
        if( isFriend() )
        {
            // フレンドは共鳴で移動.
            is_moved = moveFriend();
        }
        else
        {
            // A true result from the subclass means it already acted, which skips the shared chase
            // and wander logic below.
            is_moved = moveUnique();
        }

        // ここから先は共通ルーチン.
        if( !is_moved )
        {
            // ちょっと近づいたら逃さない.
            if (mAkariDistance < cMaxSearchDistance || getStatus().MP < getStatus().MaxMP )
            {
                mIsRockonMode = true;
            }

            // アカリと同じルームか? もしくは追従モードの場合は追いかける.
            if( mIsRockonMode || (mpAkari.getRoomID() == getRoomID()) && (getRoomID() >= 0) && (mMoveType != EMoveType.Blind) )
            {
                // アカリ追跡ルーチン
                CharaBase target;
                Point2D move_point = calcMoveTarget( out target );
                tryMove( move_point.x, move_point.y, target );
            }
            else if( mMoveType != EMoveType.Observer )
            {
                // 15%で方向を変える.
                if (Util.ODDS100(15))
                {
                    mDirec = Util.ODDS100(50) ? GameUtil.TurnLeft(mDirec) : GameUtil.TurnRight(mDirec);
                }

                // 壁にぶつかれば4回まで方向を変えて抜ける通常ルーチン
                for (int i = 0; i < 4; i++)
                {
                    Point2D hv = GameUtil.GetHVFromEDirec(mDirec);
                    bool result = beginMove(hv.x, hv.y);
                    if (!result)
                    {
                        mDirec = ((mTurnDirec == 0) ? GameUtil.TurnLeft(mDirec) : GameUtil.TurnRight(mDirec));
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        // 歩行アニメ
        if (mAnimState != EAnimState.Walk || mDirec != last_direc)
        {
            // The walk animation is reset only when it is not already playing or the facing
            // changed, so an ongoing walk cycle keeps running.
            setWalkAnim();
        }

        if (getState() == ECharaState.Idle)
        {
            // If nothing this turn moved the state out of Idle (no step or attack began), the turn
            // is ended here.
            endTurn();
        }

        // アカリとの距離取得.　行動によって座標が変わるので再度取る.
        mAkariDistance = GameUtil.GetDistance( mpAkari.getPosition(), getPosition() );

        // バフ補正. 前に足した分を戻してから足し直す.
        mStatus.Attack -= mStrengthBonus;
        mStrengthBonus = 0;
        if (isBuffed( EBuff.Strength ) )
        {
            mStrengthBonus = mStatus.BuffState[(int)EBuff.Strength] / 2;
            mStatus.Attack += mStrengthBonus;
        }

        return true;
    }

    // アカリ追跡移動. 答えはh,vで返る.
    protected virtual Point2D calcMoveTarget( out CharaBase target )
    {
        Point2D targetPos;

        // アカリと自分のどちらかが部屋の外にいる場合は、部屋の入口を目的地候補とする.
        if( (mpAkari.getRoomID() != getRoomID()) &&
            ((mpAkari.getRoomID() < 0) || (getRoomID() < 0)) &&
			(getWorld().getCellType( getPosition() ) != ECellType.Entrance && getWorld().getCellType( mpAkari.getPosition() ) != ECellType.Entrance) )
        {
            // アカリやアカリ召喚キャラではなく、部屋だけに向かって移動.
	        var info = getWorld().getDungeonManager().getFloorData().getEntranceUnSafe( (getRoomID() >= 0) ? getRoomID() : mpAkari.getRoomID() );
	        var t0 = new Point2D(info.left, info.top);
	        var t1 = new Point2D(info.right, info.bottom);

            // 近い方に向かって移動する.
            targetPos = (GameUtil.GetDistance(getPosition(), t0) < GameUtil.GetDistance(getPosition(), t1))
            			   ? t0 : t1;
			target = null;
        }
		else
		{
	        // 通常はアカリをターゲットにする.        
	        targetPos = mpAkari.getPosition();
	        target = mpAkari;

			// ただしアカリと距離1より離れていて、フレンドがいる場合はターゲットを変更.
			if( GameUtil.GetDistanceSkew( targetPos, getPosition() ) > 1 && getCharaManager().getFriendNum() > 0 )
			{
				// A friend within range 1 of this enemy takes priority over a distant Akari. If
				// there is none, the Akari target is kept.
				target = getCharaManager().findNearFriend( getPosition(), 1 );
				if( target != null ) targetPos = target.getPosition();
			}
		}

        int h = targetPos.x - getPosition().x;
        int v = targetPos.y - getPosition().y;
        Point2D result = new Point2D();
        // Reduces the offset to its sign. Example: self (2,7) and target (5,3) give h=3 and v=-4,
        // so the step is (1,-1).
        result.x = (h < 0) ? -1 : ((h > 0) ? 1 : 0);
        result.y = (v < 0) ? -1 : ((v > 0) ? 1 : 0);
        return result;
    }

    // アカリを追いかける動き.
    protected bool tryMove( int h, int v, CharaBase target, bool is_force = false )
    {
		// ターゲット場所と移動方向一致すれば攻撃してターン終了.
		if( target != null )
		{
			// If the step lands exactly on the target's cell, this attacks instead of moving and
			// returns true, the only true result.
			if( target.getPosition() == getPosition().offset(h,v) )
			{
				changeDirec( h,v );
				attack( target, false );
				return true;
			}
		}

		// バインド処理.
		if( isBuffed( EBuff.Bind ) ) return false;
		
        // When the direct step fails, one sidestep is tried into a cell where isAny reports
        // nothing. A blocked diagonal tries its horizontal part, then its vertical part. A blocked
        // straight move tries the two diagonals beside it. Both paths return false whether the
        // sidestep began or not.
        bool result = beginMove( h,v,is_force );
        if (!result)
        {
			// 進めるならもう一度だけ進む
			if( (h * v) != 0 )
			{
				if( !getWorld().isAny( getPosition().offset(h,0) ) )
				{
					beginMove( h, 0, false );
				}
				else if( !getWorld().isAny( getPosition().offset(0,v) ) )
				{
					beginMove( 0, v, false );
				}
			}
			else
			{
				if( h != 0 )
				{
					if( !getWorld().isAny( getPosition().offset(h,1) ) )
					{
						beginMove(  h, 1, false );
					}
					else if( !getWorld().isAny( getPosition().offset(h,-1) ) )
					{
						beginMove( h, -1, false );
					}
				}
				else
				{
					if( !getWorld().isAny( getPosition().offset(1,v) ) )
					{
						beginMove( 1, v, false );
					}
					else if( !getWorld().isAny( getPosition().offset(-1,v) ) )
					{
						beginMove( -1, v, false );
					}
				}
			}
        }
		
		// 敵は引っかかったら諦める.
		return false;
    }

    // 攻撃が行われます.
    protected void attack(CharaBase target, bool change_direc = false)
    {
        mAttackTarget = target;
        // A null target falls back to Akari, so mAttackTarget is non-null when the facing is
        // computed below.
        if( mAttackTarget == null ) mAttackTarget = getCharaManager().getAkari();

        if( change_direc )
        {
            Point2D hv = GameUtil.GetHVtoTarget( getPosition(), mAttackTarget.getPosition() );
            changeDirec( hv.x, hv.y );
        }
        changeState(ECharaState.Attack);
        // Re-arms the single hit that updateAttack applies at cAttackPingFrame.
        mIsAttacked = false;
        setAttackAnim();
    }

    // スペルで攻撃をする場合はこちらを使う
    protected void attackSpell( Magic magic, CharaBase target )
    {
        mAttackTarget = target;

        // キャストが必要な魔法の場合は、チャージして攻撃.
        if( magic.mCastTime > 0 )
        {
            // Magic with a cast time is charged and the turn ends. action() then counts
            // mCastingTime down and calls attack on the mAttackTarget stored here.
            castCharge( magic );
            endTurn();
        }
        else
        {
            // An instant spell is stored as mCurrentMagic, which updateAttack uses instead of
            // castEnemyAttack.
            mCurrentMagic = magic;
            attack( mAttackTarget, false );
        }
    }

    protected override void onStateBeforeWait()
    {
        // 基本動作
        base.onStateBeforeWait();
        endDash();

        // 乗ると罠
        FloorObj floor_obj = getWorld().getFloorObj( getPosition() );
        // Enemies trigger floor traps on the cell where they stop, after the base wait handling
        // and endDash.
        if( floor_obj != null ) checkFloorTrap( floor_obj );
    }

    // 各キャラごとに動作系が違うもの.
    protected virtual bool moveUnique()
    {
        // The default has no special behaviour, which lets action() and moveFriend fall through to
        // the shared movement.
        return false;
    }
    protected virtual void moveCasting() {}

    public virtual void setParam( int param0, int param1 = 0, int param2 = 0 ) {}
    public virtual int getParam( int param0 ) { return 0; }
    public virtual void setTempPos( Point2D pos ){ mTempPos = pos; }

    // 攻撃アニメの進行具合に合わせて動作する.
    protected override void updateAttack()
    {
        // Frame 0 is the first frame of the Attack state, used once for the subclass startAttack
        // hook.
        if( getStateFrame() == 0 )
        {
            startAttack();
        }

        updateAttackMove();
        updatePosition();

        // 攻撃判定
        if( (getStateFrame() >= cAttackPingFrame) && !mIsAttacked )
        {
            mIsAttacked = true;
            if( mAttackTarget != null && mAttackTarget.getState() != ECharaState.Dead )
            {
                // 出現座標"-1"の共通の意味は座標引数を使わない(相対座標を使う).
                if( mOriginPos.x >= 0 && mCurrentMagic != null )
                {
                    getMagicManager().castSpell( this, mCurrentMagic, mOriginPos.x, mOriginPos.y );
                }
                else
                {
                    getMagicManager().enemyAttack( this, mAttackTarget, (mCurrentMagic != null) ? mCurrentMagic : castEnemyAttack() );
                }
            }
            // Attack data is cleared even when the target was dead or null, so the next attack
            // starts from the defaults.
            mAttackTarget = null;
            mCurrentMagic  = null;
            mOriginPos = new Point2D(-1, -1);
            attackImpl();
        }

        if( getStateFrame() >= cAttackFrame )
        {
            endTurn();
        }
    }

    protected virtual void startAttack(){}
    protected virtual void attackImpl(){}
    protected virtual void updateAttackMove()
    {
        // Mathf.Lerp clamps its factor to 0..1, so the lunge stays between 0 and 15 dots along the
        // facing direction.
        float length = Mathf.Lerp( 0, 15, Util.TurnBack01( getStateFrame(), cAttackFrame ) );
        Point2D hv = GameUtil.GetHVFromEDirec( mDirec );
        mOuterOffset = new Vector3( hv.x * length * cDotSize, 0, hv.y * length * cDotSize );
    }
 
    protected virtual Magic castEnemyAttack()
    {
        Magic magic = new Magic();
        // The default melee uses the current Attack, so the strength bonus folded into
        // mStatus.Attack counts here.
        magic.setup( "EnemyAttack", getStatus().Attack, 0, EArea.AREA1, EGraphicType.Invalid, EElemental.None );
        return magic;
    }

    // アカリから離れている間はバフを更新しない.
    protected override void updateBuff ()
    {
        // Uses the cached distance from action(). At 8 or more, buff timers are frozen, not only
        // hidden.
        if (getAkariDistance() >= 8) return;
        base.updateBuff ();
    }

    protected override void die_impl()
    {
        Item drop_item = null;
        int index = -1;

        // ドロップなし
        if (UnityEngine.Random.Range (0, 100) >= cDropChanceNormal )
        {
            index = -1;
        }
        else
        {
            // テーブルからランダムに選択.
            index = (UnityEngine.Random.Range (0, 100) >= cDropChanceRare) ? 0 :
                (UnityEngine.Random.Range (0, 100) >= cDropChanceNormal) ? 1 : 2;
        }

        if( index >= 0 )
        {
            // 規定位置からアイテム逆変換.下位から検索して見つけたらやめる.
            for (int i = index; i >= 0; i--)
            {
                if (getStatus().DropItem[i] >= 0)
                {
                    drop_item = getWorld().getItemManager().createItem( (EItemID)getStatus().DropItem[i], null );
                    break;
                }
            }
        }

        // ダンジョンにアイテムを落とす.
        if( drop_item != null ) getWorld().getItemManager().dropItem( drop_item, getPosition() );

        if( !isFriend() )
        {
            // Only hostile enemies play the death sound and emit EXP particles. Friends still
            // count as defeated and are logged.
            getAudio().playSE( ESeID.EnemyDeath );

            // E.X.P.パーティクルを出す.
            getMagicManager().emitEXPParticles( getPositionDirect() );
        }

        getDungeonManager().addDefeatedEnemy();

        mUI.addLog( mUI.getReplacedMessage( 2020, mName ), false );
    }

    protected virtual void setDirecAnim( int base_frame, int loop_frame )
    {
        // Down-facing and side-facing directions use base_frame. Up-facing directions add
        // loop_frame. Left-facing directions flip the sprite. Example: base 0, loop 5 facing
        // TopLeft gives image 5, flipped.
        switch( mDirec )
        {
            case EDirec10.Bottom : mImageID = base_frame + (0); break;
            case EDirec10.RightBottom : mImageID = base_frame + (0); setFlip( false ); break;
            case EDirec10.Right:    mImageID = base_frame + (0); setFlip( false ); break;
            case EDirec10.TopRight: mImageID = base_frame + (loop_frame); setFlip( false ); break;
            case EDirec10.Top:      mImageID = base_frame + (loop_frame); break;
            case EDirec10.TopLeft:  mImageID = base_frame + (loop_frame); setFlip( true ); break;
            case EDirec10.Left:     mImageID = base_frame + (0); setFlip( true ); break;
            case EDirec10.LeftBottom: mImageID = base_frame + (0); setFlip( true ); break;
            case EDirec10.Neutral: setFlip( false ); break;
            case EDirec10.Flip: setFlip( true ); break;
        }
        setCurrentAnimFrameData();
    }
    
    protected virtual void setWalkAnim()
    {
        setDirecAnim( cAnimWalk, cAnimWalkLoop );
        setAnimState( EAnimState.Walk );
    }

    protected virtual void setAttackAnim()
    {
        setDirecAnim( cAnimWalk, cAnimWalkLoop );
        setAnimState( EAnimState.Attack );
    }

    protected override void setDamageImage()
    {
        setDirecAnim( cAnimWalk, cAnimWalkLoop );
        // The damage pose is the current direction's first frame, frozen while updateDamageMotion
        // shakes it.
        freezeAnimation();
    }

    // 座標、方向さえ設定してやれば、あとはこれが取得できるように.
    protected override void updateDrawImpl()
    {
        if( isDamaged() ) updateDamageMotion();
    }

    // ダメージ中の動作を制御する
    private void updateDamageMotion()
    {
        // The shake amplitude fades from cDamageShake to 0 over cDamageMotionFrame. Integer
        // Random.Range(-1, 2) gives -1, 0 or 1 per axis, so the jitter is zero, full left or full
        // right.
        float damage = Mathf.Lerp( cDamageShake, 0, Util.GetRatio( (cDamageFrame-mDamageTime), cDamageMotionFrame ) );
        mOuterOffset = new Vector3( damage * Random.Range( -1, 2 ), 0, damage * Random.Range( -1, 2 ) );
        updatePosition();

        mDamageTime --;
        if( mDamageTime <= 0 )
        {
            // Once the damage timer runs out, a short wait is set before the animation advances
            // again.
            mAnimWaitFrame = 2;
        }
    }

    // 指定距離内にアカリがおり、
    // 詠唱中でなく、沈黙してない時
    protected bool isCastReady( int distance )
    {
        // Depends on mAkariDistance as last cached by action().
        return getAkariDistance() <= distance && !isCasting() && !isBuffed( EBuff.Silence );
    }

    // アカリ方向を向く.
    protected void lookAkari()
    {
        Point2D hv = GameUtil.GetHVtoTarget( getPosition(), mpAkari.getPosition() );
        changeDirec( hv.x, hv.y );
    }

    // 進化.
    public override void levelUp()
    {
        // もし進化先が無指定なら進化しない.
        if( mStatus.Evolusion == EEnemyID.Invalid ) return;

        // Evolution replaces the ID and reruns setupImpl, which copies the new ID's enemy data
        // into mStatus and reruns the subclass hooks. The MP bar is refreshed afterward to match.
        mEnemyID = mStatus.Evolusion;

        setupImpl();

        // 演出
        getMagicManager().emitAlterEffect( EAlterEffectID.SmokeBlack, getTransform().position );
        mUI.emitAkariAlterEffect( EAkariAlter.LevelUp, getCharaUI().getTransform() );

        setMotionWait( 60 );
        getAudio().playSE( ESeID.Cure );
        mCharaUI.setMPBar( getStatus().MP, getStatus().MaxMP );
    }

    // 移動の共鳴.移動を予約しているときは先に移動.
    protected virtual bool moveFriend()
    {
        // 移動予約を処理.
        if( mTempPos.x >= 0 )
        {
            int dx = mTempPos.x - getPosition().x;
            int dy = mTempPos.y - getPosition().y;
            int h = (dx < 0) ? -1 : ( (dx > 0) ? 1 : 0 );
            int v = (dy < 0) ? -1 : ( (dy > 0) ? 1 : 0 );
            tryMove( h, v, null );
            mTempPos.set( -1, -1 );
            return true;
        }

        // 敵独自ルーチン.
        if( moveUnique() ) return true;

        // まず近くの敵をチェック.
        Enemy enemy = null;

        // 探索範囲計算.
        Point2D pos0 = getPosition().offset( -cFriendSearchDistance, -cFriendSearchDistance );
        Point2D pos1 = getPosition().offset( cFriendSearchDistance, cFriendSearchDistance );

        // Scans a square of cFriendSearchDistance around this one for a living enemy. When several
        // are inside, the last one in list order is kept.
        for( int i = 0; i < getCharaManager().getEnemyNum(); i ++ )
        {
            // 死んでない敵で、探索範囲の中.
            if( getCharaManager().getEnemy( i ).isState( ECharaState.Dead ) ) continue;
            Point2D temp = getCharaManager().getEnemy( i ).getPosition();
            if( temp.x >= pos0.x && temp.x <= pos1.x &&
                temp.y >= pos0.y && temp.y <= pos1.y )
            {
                enemy = getCharaManager().getEnemy( i );
            }
        }

        if( enemy != null )
        {
            int dx = enemy.getPosition().x - getPosition().x;
            int dy = enemy.getPosition().y - getPosition().y;
            int h = (dx < 0) ? -1 : ( (dx > 0) ? 1 : 0 );
            int v = (dy < 0) ? -1 : ( (dy > 0) ? 1 : 0 );
            tryMove( h, v, enemy, false );
        }
        else
        {
            // アカリの隣にいる場合は移動しない.
            int dx = getCharaManager().getAkari().getPosition().x - getPosition().x;
            int dy = getCharaManager().getAkari().getPosition().y - getPosition().y;
            // Within one cell of Akari on both axes, the friend holds position. It still returns
            // true so action() skips the shared hostile logic.
            if( Mathf.Abs( dx ) <= 1 && Mathf.Abs( dy ) <= 1 ) return true;

            int h = (dx < 0) ? -1 : ( (dx > 0) ? 1 : 0 );
            int v = (dy < 0) ? -1 : ( (dy > 0) ? 1 : 0 );
            tryMove( h, v, null, false );
        }

        return true;
    }
}
