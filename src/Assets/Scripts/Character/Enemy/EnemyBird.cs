/*
 * Configures four bird enemies, each with its own combat move in moveUnique. Kinokodori and
 * DokutsuruTori sometimes strike Akari when a cast is ready. BenitenguDori counter-attacks only
 * after taking damage. KaenTori always burns a 3×3 area when ready and otherwise stays still on
 * every second such turn. The lunge animation uses InCube easing. KaenTori also shows its attack
 * area before each wait.
 */
using UnityEngine;

//===================================================================
/**
 * @brief Class : 敵の鳥クラス
 */
//===================================================================
public class EnemyBird : Enemy
{
    //==================================
    //      private variable
    //==================================

    /** @brief 攻撃モーション発生からエフェクトが飛び出すまでのフレーム */
    private const int cAttackChargeFrame = 13;

    /** @brief ターン数 */
    private int mTurn;

    //==================================
    //      public function
    //==================================
    /**
     * @param
     * @brief Constructor
     */
    public EnemyBird()
    {

    }
    /**
     * @param
     * @brief セットアップ前処理
     */
    override protected void beforeSetupImpl()
    {
        // 鳥ごとの移動アニメーション
        if (mEnemyID == EEnemyID.Kinokodori) {
            // Walk bases differ per bird. Kinokodori starts much lower than the other three, which
            // are 8 apart.
            cAnimWalk = 18;
        } else if (mEnemyID == EEnemyID.BenitenguDori) {
            cAnimWalk = 136;
        } else if (mEnemyID == EEnemyID.DokutsuruTori) {
            // Poison-type bird walk frames.
            cAnimWalk = 144;
        } else if (mEnemyID == EEnemyID.KaenTori) {
            // Fire bird walk frames. Any unlisted ID keeps the existing cAnimWalk.
            cAnimWalk = 152;
        }

        // アニメーションのループフレーム
        cAnimWalkLoop = 4;

        // 最大検索距離
        cMaxSearchDistance = 6;

        // 攻撃
        cAttackFrame = 26;
        // The ping comes at frame 20 of 26, later than the other melee enemies' 7.
        cAttackPingFrame = 20;
    }

    /**
     * @param
     * @brief 攻撃開始
     * @return なし
     */
    override protected void startAttack()
    {
        // 鳥ごとの攻撃モーションはなし
    }

    /**
     * @param
     * @brief 攻撃時の移動量を変化させる
     * @return なし
     */
    override protected void updateAttackMove()
    {
        // InCube easing from 0 to 15 dots over the full 26 frames, driven by TurnBack01 of the
        // state frame.
        float moveVal = Ease.InCube(0, 15, Util.TurnBack01(getStateFrame(), cAttackFrame));
        // Converts the current facing into a horizontal/vertical step.
        Point2D pos = GameUtil.GetHVFromEDirec(mDirec);
        // Ground-plane offset in world units via cDotSize.
        mOuterOffset = new Vector3(pos.x * moveVal * cDotSize, 0, pos.y * moveVal * cDotSize);
    }
    /// <summary>
    /// Returns true when the bird acted this turn and false when normal movement should go ahead.
    /// The else-if chain means only the branch for this bird's ID runs.
    /// </summary>
    override protected bool moveUnique()
    {
        // ★木の子鳥の戦闘モード「くちばしアタック」

        if (mEnemyID == EEnemyID.Kinokodori)
        {
            // 魔法が使用可能なら30%の確率でくちばしアタック
            if( isCastReady(4) && Util.ODDS100(30) )
            {
                // Faces Akari before casting so the ROCKON strike is aimed at her.
                lookAkari();
                Magic magic = new Magic();
                // Fixed power 5, Earth element.
                magic.setup("Birdstrike", 5, 0, EArea.ROCKON, EGraphicType.Enemymagic, EElemental.Earth, 3);
                magic.addSpecial(ESpecial.Poison);
                // Targets Akari through the chara manager rather than mpAkari.
                attackSpell(magic, getCharaManager().getAkari());
                // Returning true skips the normal move for this turn.
                return true;
            }
        }

        // ★ベンテン鳥の戦闘モード「炎のヘディング」

        else if (mEnemyID == EEnemyID.BenitenguDori)
        {
            // ダメージを受けていた場合は
            if( getLastDamage() > 0 ){
    
                // ３×３の炎を出す
                Point2D akariPos = GameUtil.GetHVtoTarget(getPosition(), getCharaManager().getAkari().getPosition());
                // Turns by the horizontal/vertical step toward Akari instead of using lookAkari.
                changeDirec(akariPos.x, akariPos.y);
                Magic magic = new Magic();
                // A 3×3 fire burst that also carries Poison and Debuff.
                magic.setup("BenitenguStrike", 5, 0, EArea.AREA2, EGraphicType.Enemymagic, EElemental.Fire, 0);
                magic.addSpecial(ESpecial.Poison);
                magic.addSpecial(ESpecial.Debuff);
                attackSpell(magic, getCharaManager().getAkari());
                // Clearing the stored damage makes the counter fire once per hit. Without this,
                // the bird would counter on every later turn.
                mLastDamage = 0;
    
                // 移動行動をしない
                return true;
            } // ダメージを受けていなかった場合は移動を続ける
    
        }

        // ★毒鶸鳥の戦闘モード「毒爪攻撃」

        else if (mEnemyID == EEnemyID.DokutsuruTori)
        {
            // 魔法が使用可能なら30%の確率で毒爪攻撃
            if( isCastReady(4) && Util.ODDS100(30) )
            {
                lookAkari();
                Magic magic = new Magic();
                // Dark element, with the last setup argument set to 1.
                magic.setup("DokutsuruStrike", 5, 0, EArea.ROCKON, EGraphicType.Enemymagic, EElemental.Dark, 1);
                magic.addSpecial(ESpecial.Poison);
                magic.addSpecial(ESpecial.Debuff);
                magic.addSpecial(ESpecial.Death);
                // Adds Poison, Debuff and Death in one ROCKON strike.
                attackSpell(magic, getCharaManager().getAkari());
                return true;
            }
        }

        // ★火煉鳥の戦闘モード「焼き払い攻撃」

        else if (mEnemyID == EEnemyID.KaenTori)
        {
            // 魔法再使用可能ならば、確実に３ｘ３攻撃
            if (isCastReady(2))
            {
                // There is no random roll here: whenever isCastReady(2) passes, the burst is
                // certain.
                lookAkari();
                Magic magic = new Magic();
                // Power 999 with Death over AREA2.
                magic.setup("KaenStrike", 999, 0, EArea.AREA2, EGraphicType.Enemymagic, EElemental.Fire, 0);
                magic.addSpecial(ESpecial.Death);
                attackSpell(magic, getCharaManager().getAkari());
                // Skips movement after queuing the burn.
                return true;
            }

            // ２ターンに１度は移動しない
            if(((++mTurn)%2) == 0){return true;}

        }

        // Reached when nothing fired. This includes KaenTori on non-casting turns where mTurn
        // became odd. mTurn only counts those non-casting turns, so the bird moves on counts 1, 3,
        // 5 and so on, and stands still on counts 2, 4 and so on.
        return false;
    }
    override protected void onStateBeforeWait()
    {
        // Base wait handling runs before the extra area display.
        base.onStateBeforeWait();

        // 火煉鳥ならば攻撃範囲を表示する
        if (mEnemyID == EEnemyID.KaenTori) {
            // Shows the AREA2 zone around KaenTori every time it enters wait, as a warning for the
            // burst.
            mUI.showArea(getPosition(), getDirec(), EArea.AREA2, true, true);
        }
    }
}
