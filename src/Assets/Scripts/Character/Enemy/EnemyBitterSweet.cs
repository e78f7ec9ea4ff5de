/*
 * Configures the BitterSweet family. Its walk frames step by 10 and use a 5-frame loop.
 * dealDamageImpl cancels elemental damage unless the enemy is blinded, silenced, asleep or frozen.
 */
using UnityEngine;

//===================================================================
/**
 * @brief Class : 敵のビタースウィーツクラス
 */
//===================================================================
public class EnemyBitterSweet : Enemy
{
    //==================================
    //      public function
    //==================================
    /**
     * @param
     * @brief Constructor
     */
    public EnemyBitterSweet()
    {

    }
    /**
     * @param
     * @brief セットアップ前処理
     */
    override protected void beforeSetupImpl()
    {
        // ビタースウィーツごとの移動アニメーション
        if (mEnemyID == EEnemyID.BitterSweet) {
            // Walk bases are 136, 146, 156, which leaves room for the 5-frame loop below.
            cAnimWalk = 136;
        }
        else if (mEnemyID == EEnemyID.TeenAge) {
            // Variant walk frames. Any unlisted ID keeps the current cAnimWalk.
            cAnimWalk = 146;
        } else if (mEnemyID == EEnemyID.BlueBlossom) {
            cAnimWalk = 156;
        }

        // アニメーションのループフレーム
        cAnimWalkLoop = 5;

        // 最大検索距離
        cMaxSearchDistance = 5;

        // 攻撃
        cAttackFrame = 26;
        // Ping frame 7 of a 26-frame attack.
        cAttackPingFrame = 7;
    }

     /// <summary>
     /// Any elemental magic does 0 damage unless one of the four listed buffs is active.
     /// Non-elemental magic is passed through unchanged. For example, a Fire hit of 40 becomes 0
     /// normally but stays 40 while Sleep is on.
     /// </summary>
     override protected float dealDamageImpl(Magic magic, float damage, CharaBase caster)
     {
        // ★状態異常でなければ属性のある魔法を無効にする
        if ((magic.mElemental != EElemental.None) && !isBuffed(EBuff.Blind) && !isBuffed(EBuff.Silence) && !isBuffed(EBuff.Sleep) && !isBuffed(EBuff.Freeze))
        {
            // Zeroes the damage rather than returning early, so the single return handles both
            // paths.
            damage = 0;
        }
        return damage;
    }
}
