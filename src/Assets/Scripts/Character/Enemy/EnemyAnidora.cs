/*
 * Configures the three Anidoragora variants on top of the shared Enemy behaviour. beforeSetupImpl
 * picks a walk-animation base frame per variant and sets the common timing and search values.
 * During an attack, updateAttackMove waits out a 13-frame charge and then slides the sprite toward
 * its facing direction and back. castEnemyAttack builds the hit as a Magic; the B variant adds
 * Blind and the S variant adds Silent.
 */
using UnityEngine;

//===================================================================
/**
 * @brief Class : 敵のアニドラゴラクラス
 */
//===================================================================
public class EnemyAnidora : Enemy
{
    //==================================
    //      private variable
    //==================================
    private const int cAttackChargeFrame = 13;
    //==================================
    //      public function
    //==================================
    /**
     * @param
     * @brief Constructor
     */
    public EnemyAnidora()
    {

    }
    /**
     * @param
     * @brief セットアップ前処理
     */
    override protected void beforeSetupImpl()
    {
        // アニドラゴラごとの移動アニメーション
        if (mEnemyID == EEnemyID.Anidoragora) {
            // Base walk frame for the plain variant. Any other ID keeps whatever cAnimWalk already
            // held.
            cAnimWalk = 16;
        }
        else if (mEnemyID == EEnemyID.AnidoragoraB) {
            // Each variant starts its walk frames 8 further on: 16, 24, 32.
            cAnimWalk = 24;
        } else if (mEnemyID == EEnemyID.AnidoragoraS) {
            cAnimWalk = 32;
        }

        // アニメーションのループフレーム
        cAnimWalkLoop = 4;

        // 最大検索距離
        cMaxSearchDistance = 5;

        // 攻撃
        cAttackFrame = 26;
        // The ping frame of 7 falls well inside the 26-frame attack.
        cAttackPingFrame = 7;
    }

    /**
     * @param
     * @brief 移動
     * @return なし
     */
    override protected void updateAttackMove()
    {
        // Caps the animation wait at 2 while the attack move runs.
        if (mAnimWaitFrame > 2) { mAnimWaitFrame = 2; }

        // 攻撃時の移動量変化
        int stateElapsed = Mathf.Max(0, getStateFrame() - cAttackChargeFrame);
        // stateElapsed is clamped to 0 for the first 13 charge frames, so the offset stays at the
        // TurnBack01 value for 0. After that, TurnBack01 runs over the remaining 26 − 13 = 13
        // frames, and Lerp maps its 0–1 result onto 0–15 dots.
        float moveVal = Mathf.Lerp(0.0f, 15.0f, Util.TurnBack01(stateElapsed, cAttackFrame - cAttackChargeFrame));
        // Converts the facing direction into a horizontal/vertical step so the lunge follows the
        // way the enemy faces.
        Point2D pos = GameUtil.GetHVFromEDirec(mDirec);
        // Applies the step on the ground plane: x to X and y to Z. cDotSize turns dots into world
        // units, so 15 dots is the furthest reach.
        mOuterOffset = new Vector3(pos.x * moveVal * cDotSize, 0, pos.y * moveVal * cDotSize);
    }

    /// <summary>
    /// The base attack is Attack-strength, AREA1, non-elemental magic. Only the variant IDs below
    /// change it.
    /// </summary>
    override protected Magic castEnemyAttack()
    {
        // 魔法攻撃
        Magic magic = new Magic();
        // Damage comes straight from the current Attack stat.
        magic.setup("AnidoraAttack", getStatus().Attack, 0, EArea.AREA1, EGraphicType.Invalid, EElemental.None, 0);

        // ※アニドラゴラBとアニドラゴラSだけ固有の追加設定がある
        if (mEnemyID == EEnemyID.AnidoragoraB) { magic.addSpecial(ESpecial.Blind); }
        // The two checks are independent ifs on exclusive IDs, so each variant adds at most one
        // special.
        if (mEnemyID == EEnemyID.AnidoragoraS) { magic.addSpecial(ESpecial.Silent); }

        // Returns a fresh Magic on every call.
        return magic;
    }
}
