/*
 * Runs the Cupid boss with three modes. Mode 0 chooses an attack, mode 1 counts down a delayed
 * shot, and mode 2 charges a Collector summon. The first time MP drops below half of MaxMP, it
 * summons two MajinTanks and enters full power for the rest of the fight. Full power shifts the
 * random attack pick from 0–2 to 2–4. Attacks show a banner effect that a coroutine hides when it
 * ends. moveCasting keeps a FinalArrow's aim fixed while it charges.
 */
using UnityEngine;
using System;
using System.Collections;

//===================================================================
/**
 * @brief Class : ボス敵クラス
 */
//===================================================================
public class EnemyBossCupid : Enemy
{
    //==================================
    //      private variable
    //==================================

    /** @brief 攻撃する際のモーション */
    private const int cAnimAttack = 38;

    /** @brief フルパワーになるかのブール値 */
    private bool mIsFullPower = false;

    /** @brief ショットを撃つまでの待ちフレーム */
    private int mShootingFrame = 0;

    /** @brief 画面に映す帯 用 */
    private UVPatternAnim mArrowEffect;

    //==================================
    //      public function
    //==================================
    /**
     * @param
     * @brief Constructor
     */
    public EnemyBossCupid()
    {

    }
    /**
     * @param
     * @brief セットアップ前処理
     */
    override protected void beforeSetupImpl()
    {
        // The enemy ID is forced to Cupid.
        mEnemyID = EEnemyID.Cupid;

        // 移動アニメーション
        cAnimWalk = 34;

        // 移動アニメーションのループフレーム
        cAnimWalkLoop = 4;

        // 最大検索距離
        cMaxSearchDistance = 8;

        // 攻撃
        cAttackFrame = 58;
        // Attack lasts 58 frames, with the ping at frame 43.
        cAttackPingFrame = 43;

        // MPゲージ
        cMPBarYOffset = 170;

        // スピーチバブル
        getCharaUI().setSoulPosition(200);
        // Raises the soul and wind UI for the large sprite.
        getCharaUI().setWindPosition(40.0f);

        // 画面に映す帯
        mArrowEffect = Util.GetComponentSafe<UVPatternAnim>(getTransform(), "effect_plane");
        // The banner starts hidden and is shown on each attack.
        mArrowEffect.gameObject.SetActive(false);

    }
    /**
     * @param
     * @brief 攻撃開始
     * @return なし
     */
    override protected void startAttack()
    {
        // Uses a single attack image rather than per-direction frames.
        mImageID = cAnimAttack;
        // Applies the image change immediately.
        setCurrentAnimFrameData();
    }

    /**
     * @brief shootingAnim
     * @Param なし
     * @Return なし
     */
    private void shootingAnim()
    {
        // Same as startAttack, but moveUnique can call it outside the attack state to pose before
        // a delayed shot.
        mImageID = cAnimAttack;
        setCurrentAnimFrameData();
    }


    /**
     * @param
     * @brief 攻撃する
     * @return なし
     */
    override protected void attackImpl()
    {
        // 攻撃エリアを消す
        mUI.clearPanel(true);
        // The banner is re-enabled and restarted on every attack.
        mArrowEffect.gameObject.SetActive(true);
        mArrowEffect.reset();

        // SE
        getAudio().playSE(ESeID.Bow);

        // Hides the banner once its animation finishes.
        StartCoroutine(disableEffect());
    }

    /**
     * @param
     * @brief アニメが終わりしだい非表示
     * @return コルーチン
     */
    private IEnumerator disableEffect()
    {
        // Checks the banner every frame until it finishes.
        while (true)
        {
            if (mArrowEffect.isDone())
            {
                mArrowEffect.gameObject.SetActive(false);
                break;
            }
            // Waits one frame between checks.
            yield return null;
        }
    } // disableEffect
    
    /**
     * @param
     * @brief 画像更新
     * @return なし
     */
    override protected void updateImage()
    {
        // ※チップ並び順がディレクションの並び順ではないので自分で計算する
        getMaterial().mainTextureOffset = new Vector2(0.125f * (mImageID % 8), -0.125f * (mImageID / 8));
    }

    /**
     * @param
     * @brief アニメーションのセットアップ
     * @return なし
     */
    override protected void setDirecAnim(int base_frame, int loop_frame)
    {
        // Uses the base frame as a still image and ignores loop_frame.
        mImageID = base_frame;
        setCurrentAnimFrameData();
    }

    /// <summary>
    /// Empty, so Cupid does not lunge.
    /// </summary>
    override protected void updateAttackMove()
    {

    }
    /// <summary>
    /// Always returns true, so Cupid never takes a normal move. The one-time full-power check runs
    /// first and uses up that turn.
    /// </summary>
    override protected bool moveUnique()
    {
        // 固有行動
        lookAkari();
        // Targets Akari before choosing an action.
        setAttackTarget(getCharaManager().getAkari());

        // HPが半分以下になったら
        if (!mIsFullPower && getStatus().MP < getStatus().MaxMP/2){
            // Set once, so the summon never repeats. It also removes the close-range breath
            // option.
            mIsFullPower = true;

            // Spawns tanks 3 tiles to either side. Either spawn may fail, so each result is
            // checked before use.
            Enemy enemyLeft = getCharaManager().tryCreateEnemy(EEnemyID.MajinTank, getSide(3,false));
            Enemy enemyRight = getCharaManager().tryCreateEnemy(EEnemyID.MajinTank, getSide(3,true));

            if (enemyLeft){ enemyLeft.setParam(0,0,0);}
            if (enemyRight){ enemyRight.setParam(0,0,0);}
            getAudio().playSE(ESeID.Smoke);
            // Resets to mode 0 even if the boss was in the middle of a delayed shot.
            mAttackMode = 0;
            return true;
        }

        // 攻撃
        if (mAttackMode == 0) {

            // Uses plain distance here, not the skew distance.
            int disAkari = GameUtil.GetDistance(getPosition(), mpAkari.getPosition());

            // Close range before full power always uses the breath.
            if (disAkari < 3 && !mIsFullPower) {
                // ほえる
                Magic magic0 = new Magic();
                // Power 25 LFAN Wind that pushes.
                magic0.setup("Cupid Breath", 25, 0, EArea.LFAN, EGraphicType.ShowerW, EElemental.Wind, 0);
                magic0.addSpecial(ESpecial.Push);
                attackSpell(magic0, mpAkari);
                mUI.showArea(getPosition(), getDirec(), magic0.mArea, true, false);

                shootingAnim();
            }
            else {
                // Unity's integer Random.Range excludes its upper bound, so this gives 0, 1 or 2.
                // With +2 at full power it gives 2, 3 or 4.
                int attackKind = UnityEngine.Random.Range(0,3);

                if (mIsFullPower) {
                    attackKind += 2;
                }
                // 攻撃の種類
                Magic magic = new Magic();
                switch (attackKind){
                    // Power 80 AREA4 Wind with Break and Push.
                    case 0:
                        // 動きを封じる(移動をできなくする)
                        magic.setup("Cupid Storm", 80, 0, EArea.AREA4, EGraphicType.StormW, EElemental.Wind, 3);
                        // 強力な状態異常
                        magic.addSpecial(ESpecial.Break);
                        magic.addSpecial(ESpecial.Push);
                        break;
                    case 1:
                        // Power 95 ROCKON Dark.
                        magic.setup("BlackArrow", 95, 0, EArea.ROCKON, EGraphicType.ArrowT, EElemental.Dark, 3);
                        // 強力な状態異常
                        magic.addSpecial((ESpecial)UnityEngine.Random.Range(1, 12));
                        magic.addSpecial((ESpecial)UnityEngine.Random.Range(1, 12));
                        magic.addSpecial(ESpecial.Debuff);
                        break;
                    case 2:
                        // Poses now and fires three moveUnique calls later in mode 1. No magic is
                        // set up on this path.
                        shootingAnim();
                        mShootingFrame = 3;
                        mAttackMode = 1;
                        break;
                    case 3:
                        // Power 999 WLINE Light. The 999 is what moveCasting checks for.
                        magic.setup("FinalArrow", 999, 0, EArea.WLINE, EGraphicType.ArrowT, EElemental.Light, 2);
                        break;
                    case 4:
                        // Charges a summon that castEnemyAttack completes in mode 2.
                        castCharge(null, 3);
                        mAttackMode = 2;

                        // Marks the tiles either side of Cupid where the Collectors will appear.
                        mUI.setPanel(getPosition().offset(-1, 0), false, true);
                        mUI.setPanel(getPosition().offset(1, 0), false, true);
                        break;
                }

                // Kinds 2 and 4 leave the magic unset, so they skip the cast.
                if (attackKind != 2 && attackKind != 4)
                {
                    attackSpell(magic, mpAkari);
                    // The last argument is true only for FinalArrow.
                    mUI.showArea(getPosition(), getDirec(), magic.mArea, true, attackKind==3);
                }
            }
        }
        else if( mAttackMode == 1){
            // Counts down from 3: the calls take it to 2, 1, and then 0, when it fires.
            if(--mShootingFrame <= 0){
                Magic magic = new Magic();
                // ほえる
                magic.setup("Cupid Breath", 25, 0, EArea.LFAN, EGraphicType.ArrowT, EElemental.Wind, 0);
                magic.addSpecial(ESpecial.Blind);
                magic.addSpecial(ESpecial.Push);
                magic.addSpecial(ESpecial.Debuff);
                attackSpell(magic, mpAkari);

                // Returns to choosing attacks after the shot.
                mAttackMode = 0;
            }
            // Shows the LFAN area on every countdown call.
            mUI.showArea(getPosition(), getDirec(), EArea.LFAN, true, false);
        }
        // All paths count as having acted.
        return true;
    }


    override protected void moveCasting()
    {
        // A charging WLINE spell keeps its direction; anything else keeps turning to Akari.
        if ( mCurrentMagic == null || mCurrentMagic.mArea != EArea.WLINE ) { lookAkari(); }

        if (mCurrentMagic != null){
            // The last argument is true for spells with power 999 or more, which matches
            // FinalArrow.
            mUI.showArea(getPosition(), getDirec(), mCurrentMagic.mArea, true, mCurrentMagic.mPower >= 999);
        }
    }
    override protected Magic castEnemyAttack()
    {
        // A completed summon charge spawns two Collectors beside Cupid instead of casting.
        if (mAttackMode == 2) {
            // Either spawn may fail, so each result is null-checked before setParam.
            Enemy enemyLeft = getCharaManager().tryCreateEnemy(EEnemyID.Collector, getPosition().offset(-1, 0));
            Enemy enemyRight = getCharaManager().tryCreateEnemy(EEnemyID.Collector, getPosition().offset(1, 0));
            if (enemyLeft) { enemyLeft.setParam(0, 0, 0); }
            if (enemyRight) { enemyRight.setParam(0, 0, 0); }

            getAudio().playSE(ESeID.Smoke);

            // Returns to attack selection and casts nothing.
            mAttackMode = 0;
            return null;
        }
        // Any other mode casts through the base class.
        return base.castEnemyAttack();
    }

    override protected void die_impl()
    {
        // イベント：ダイアログを動かなくする
        getWorld().setDialogFreeze(true);
        // Freezes dialogs, then plays the death sound and effect.
        getAudio().playSE(ESeID.WitchDeath);
        getMagicManager().emitAlterEffectRaw(EAlterEffectID.BossEnd, getPositionDirect());

        // Clears the current dungeon.
        getWorld().getDungeonManager().gameclear(getDungeonManager().getDungeonID());
    }
    override public void destroy()
    {
        // Guarded so that repeated calls do nothing.
        if (mIsDied) { return; }
        mIsDied = true;
        getCharaUI().destroy();
        // Destroyed after a 5-second delay.
        GameObject.Destroy(getEntity(), 5.0f);
    }
}
