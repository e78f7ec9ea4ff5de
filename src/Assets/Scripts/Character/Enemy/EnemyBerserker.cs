/*
 * Configures the berserker family: Berserker, Berserk and Revenger. Each variant gets its own walk
 * frames. moveUnique attacks Akari outright once she is within distance 2. castEnemyAttack makes a
 * fan blade attack that hits 1.5 times harder while the enemy has a bad status. inBlitz decides
 * per variant whether the enemy counts as blitzing. A Berserker that kills something levels up and
 * has its walk animation and glow reset.
 */
using UnityEngine;

//===================================================================
/**
 * @brief Class : 敵の狂戦士クラス
 */
//===================================================================
public class EnemyBerserker : Enemy
{
    //==================================
    //      private variable
    //==================================
    
    /** @brief 攻撃モーション発生からエフェクトが飛び出すまでのフレーム */
    private const int cAttackChargeFrame = 0;

    //==================================
    //      public function
    //==================================
    /**
     * @param
     * @brief Constructor
     */
    public EnemyBerserker()
    {

    }
    /**
     * @param
     * @brief セットアップ前処理
     */
    override protected void beforeSetupImpl()
    {
        // バーサーカーごとの移動アニメーション
        if (mEnemyID == EEnemyID.Berserker) {
            // Walk frames for the three variants are 8 apart: 168, 176, 184.
            cAnimWalk = 168;
        } else if (mEnemyID == EEnemyID.Berserk) {
            cAnimWalk = 176;
        } else if (mEnemyID == EEnemyID.Revenger) {
            cAnimWalk = 184;
        }

        // アニメーションのループフレーム
        cAnimWalkLoop = 4;

        // 最大検索距離
        cMaxSearchDistance = 5;

        // 攻撃
        cAttackFrame = 26;
        // Ping frame 7 of a 26-frame attack.
        cAttackPingFrame = 7;

        // MPゲージ
        cMPBarYOffset = 85;
    }

    /// <summary>
    /// Returns true only when it has already attacked this turn. At distance 3 or more it returns
    /// false.
    /// </summary>
    override protected bool moveUnique()
    {
        // ★バーサーカーはアカリが近くまでやってきたらランダムの迷いをやめて攻撃してくる

        // アカリとの距離が2以下
        if (getAkariDistance() <= 2) {
            // Turns to face Akari first so the attack goes toward her.
            lookAkari();
            // Attacks mpAkari directly with false as the second argument.
            attack(mpAkari, false);
            // Returning true tells the caller that this turn's action has been taken.
            return true;
        }

        // そうでなければ行動しない
        return false;
    }

    

    /**
     * @param
     * @brief 移動
     * @return なし
     */
    override protected void updateAttackMove()
    {
        // 攻撃時の移動量変化
        float moveVal = UITween.TweenFloat(ETweenType.OutCube, 0, 15, Util.TurnBack01(getStateFrame(), cAttackFrame));
        // The lunge runs over the full 26 frames with no charge delay. TurnBack01 drives an
        // OutCube tween from 0 to 15 dots.
        Point2D pos = GameUtil.GetHVFromEDirec(mDirec);
        // Same ground-plane offset as the other melee enemies: x to X, y to Z, scaled by cDotSize.
        mOuterOffset = new Vector3(pos.x * moveVal * cDotSize, 0, pos.y * moveVal * cDotSize);
    }

    /// <summary>
    /// The damage bonus is applied here at cast time, so status changes during the charge still
    /// count.
    /// </summary>
    override protected Magic castEnemyAttack()
    {
        // 魔法攻撃
        int attackval = getStatus().Attack;

        // 状態異常なら攻撃増加
        if( isBadStatus() ){ attackval = (int)(attackval * 1.5f); }
    
        // The multiplied value is truncated by the int cast. Attack 7 gives (int)10.5 = 10, and
        // attack 10 gives 15.
        Magic magic = new Magic();
        // FAN area with the Blade graphic, non-elemental.
        magic.setup("BerserkCrow", attackval, 0, EArea.FAN, EGraphicType.Blade, EElemental.None, 0);
        // Returns a new Magic on every call.
        return magic;
    }
    /// <summary>
    /// Checked in order. Berserker always returns false, even with a Blitz buff. Revenger always
    /// returns true. Berserk returns true while moving within distance 9. Anything else, including
    /// a Berserk outside those conditions, falls back to the Blitz buff.
    /// </summary>
    override public bool inBlitz()
    {
        // Berserker is answered first, so the buff check at the end never applies to it.
        if (mEnemyID == EEnemyID.Berserker) { return false; }
        else if (mEnemyID == EEnemyID.Revenger) { return true; }
        else if (mEnemyID == EEnemyID.Berserk && getState() == ECharaState.Move && getAkariDistance() < 10) { return true; }
        // Fallback for Berserk when not closing in, and for any other ID.
        return isBuffed(EBuff.Blitz);
    }
    /// <summary>
    /// Only forwards to the base handler.
    /// </summary>
    override protected void onStateBeforeWait()
    {
        // Base wait-state setup runs unchanged.
        base.onStateBeforeWait();
    }
    /// <summary>
    /// The victim's type and level are not used. Only this enemy's own variant matters.
    /// </summary>
    override protected void killedEnemy(ECharacterType type, int level)
    {
        // バーサーカーならレベルアップ
        if (mEnemyID == EEnemyID.Berserker)
        {
            // Only a plain Berserker levels up. Berserk and Revenger ignore kills.
            levelUp();
            // キャラ更新
            setDirecAnim(cAnimWalk, cAnimWalkLoop);
            // 発光解除
            getMaterial().EnableKeyword("_EMISSION");
            // Enables the emission keyword and sets the emission colour to black, so any existing
            // glow disappears.
            getMaterial().SetColor("_EmissionColor", Color.black);
        }
    }
}
