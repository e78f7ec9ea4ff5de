/*
 * A family of enemies that spawn copies of themselves. moveUnique sometimes starts a short charge
 * with mAttackMode set. When the charged attack lands, castEnemyAttack spawns the copies for that
 * mode instead of returning damage magic. Siberia copies are marked through setParam so they
 * cannot split again. On death they may also drop an extra magicite.
 */
using UnityEngine;

public class EnemyAngora : Enemy
{
    /// <summary>
    /// Cleared through setParam on spawned Siberia copies and checked before a Siberia starts a
    /// split.
    /// </summary>
    private bool mIsBreakable = true;   // 分身は分裂しないように.

    protected override void beforeSetupImpl()
    {
        if( mEnemyID == EEnemyID.Angora )
        {
            cAnimWalk = 0;      // 0.
        }
        else if( mEnemyID == EEnemyID.Alaska )
        {
            cAnimWalk = 106;    // 106.
        }
        else if( mEnemyID == EEnemyID.Siberia )
        {
            cAnimWalk = 116;    // 116.
        }
        else if( mEnemyID == EEnemyID.SiberiaChild )
        {
            cAnimWalk = 126;    // 126.
        }
        cAnimWalkLoop = 5;
        cMaxSearchDistance = 8;
        cAttackFrame = 26;
        cAttackPingFrame = 7;
    }

    // 攻撃開始時の絵を設定.
    protected override void startAttack()
    {
        // 攻撃アニメの上の1枚目の絵を強制.
        mImageID = cAnimWalk + (GameUtil.isTop( mDirec ) ? cAnimWalkLoop : 0);
        mNextAnim = -1;
        setCurrentAnimFrameData();
        mAnimWaitFrame = 2; // ダミーアニメの後、うまくコマ送りさせる.
    }

    // 距離6+攻撃可能.で、20%. 分裂.
    protected override bool moveUnique()
    {
        // アラスカパターン.
        if( mEnemyID == EEnemyID.Alaska )
        {
            if( isCastReady(6) && Util.ODDS100(20) )
            {
                // Alaska has a 20 percent chance, when ready within 6, to charge for 2 turns and
                // then spawn one Alaska in front of itself.
                mAttackMode = 1;
                castCharge( null, 2 );
                return true;
            }
        }
        else if( mEnemyID == EEnemyID.Siberia )
        {
            // Siberia needs a 30 percent roll and must still be breakable. Half the time it
            // charges 2 turns for two side copies, otherwise 3 turns for a full ring.
            if (isCastReady(6) && Util.ODDS100(30) && mIsBreakable )
            {
                if( Util.ODDS100(50) )
                {
                    mAttackMode = 2;
                    castCharge( null, 2 );
                }
                else
                {
                    mAttackMode = 3;
                    castCharge( null, 3 );
                }
                return true;
            }
        }

        return false;
    }

    // 攻撃時に分身を作る処理
    protected override Magic castEnemyAttack()
    {
        if( mAttackMode == 0 )
        {
            return base.castEnemyAttack();
        }
        else if( mAttackMode == 1 )	// アラスカ系.
        {
            // tryCreateEnemy may return null; the result is not used here.
            getCharaManager().tryCreateEnemy( EEnemyID.Alaska, getFront( 1 ) );
            getAudio().playSE( ESeID.Smoke );
        }
        else if( mAttackMode == 2 )	// シベリア系.
        {
            Enemy enemy = getCharaManager().tryCreateEnemy( EEnemyID.Siberia, getSide( 1, false ) );
            if( enemy != null )
            {
                // Any call to setParam marks the copy as non-breakable; the argument value is
                // ignored.
                enemy.setParam( 0 );
            }
            enemy = getCharaManager().tryCreateEnemy( EEnemyID.Siberia, getSide( 1, true ) );
            if( enemy != null )
            {
                enemy.setParam( 0 );
            }
            getAudio().playSE( ESeID.Smoke );
        }
        else if( mAttackMode == 3 )	// シベリア(分身.)
        {
            EDirec10 direc = getDirec();
            // Walks all 8 directions clockwise from the current facing and spawns a copy in each
            // cell where isAny reports nothing. Example: facing Top with only the Right cell
            // blocked gives 7 copies.
            for( int i = 0; i < 8; i ++ )
            {
                Point2D pos = getPosition() + GameUtil.GetHVFromEDirec( direc );
                if( !getWorld().isAny( pos ) )
                {
                    Enemy enemy = getCharaManager().createEnemy( EEnemyID.Siberia, pos );
                    if( enemy != null )
                    {
                        enemy.setParam( 0 );
                    }
                }
                direc = GameUtil.RotateRight( direc );
            }
            getAudio().playSE( ESeID.Smoke );
        }

        // The mode resets after spawning. A null return means the spawn replaced damage magic for
        // this hit.
        mAttackMode = 0;
        return null;
    }

    // 分身は分裂できないようにする.
    public override void setParam( int param0, int param1 = 0, int param2 = 0 )
    {
        mIsBreakable = false;
    }

    protected override void die_impl()
    {
        base.die_impl();

        // 凍結状態で倒すと追加ドロップ.
        if( SaveDataManager.getReputation( ETalkCharacter.Wanderer ) >= 30 && isBuffed( EBuff.Freeze ) )
        {
            Magic magic = new Magic();
            magic.setup( mUI.getMessage( 9017 ), 10, 0, EArea.SELF, EGraphicType.Ctarai, EElemental.Earth );
            Item item = getWorld().getItemManager().createItem( EItemID.LightMagicite, magic );
            getWorld().getItemManager().dropItem( item, getPosition() );
        }
    }
}
