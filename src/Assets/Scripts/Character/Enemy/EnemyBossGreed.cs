/*
 * Runs the Reactor boss, which has two lives tracked by mLife. checkDie refills MP and resets the
 * boss's state when the first life runs out, and only dies when the second does. On each
 * moveUnique call it fills every empty neighbouring tile with a Paladin. It then alternates a
 * thunder strike at Akari's position, which gains a random ailment on the last life, with a
 * piercing cross. On death it sets a progress flag once and clears the dungeon.
 */
using UnityEngine;
using System;

//===================================================================
/**
 * @brief Class : ボス敵クラス
 */
//===================================================================
public class EnemyBossGreed : Enemy
{
    //==================================
    //      private variable
    //==================================
    /** @brief 攻撃する際のイメージ番号 */
    private const int cAnimAttack = 101;

    /** @brief ボス撃破の進行フラグ */
    private const ulong cProgressDefeatBoss = 35184372088832ul;

    /** @brief 残機 */
    private int mLife = 2;

    //==================================
    //      public function
    //==================================
    /**
     * @param
     * @brief Constructor
     */
    public EnemyBossGreed()
    {
    }
    /**
     * @param
     * @brief セットアップ前処理
     */
    override protected void beforeSetupImpl()
    {
        // The enemy ID is forced to Reactor.
        mEnemyID = EEnemyID.Reactor;

        // 移動アニメーション
        cAnimWalk = 96;

        // アニメーションのループフレーム
        cAnimWalkLoop = 6;

        // 最大検索距離
        cMaxSearchDistance = 8;

        // 攻撃
        cAttackFrame = 92;
        // Attack lasts 92 frames, with the ping at frame 57.
        cAttackPingFrame = 57;

        // MPゲージ
        cMPBarYOffset = 85;
    }
    /**
     * @param
     * @brief 攻撃開始
     * @return なし
     */
    override protected void startAttack()
    {
        // Uses a single attack image.
        mImageID = cAnimAttack;
        setCurrentAnimFrameData();
		// Plays the whip sound at the start of the attack.
		getAudio().playSE(ESeID.Whip);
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
    }

    /// <summary>
    /// Empty, so the boss does not lunge.
    /// </summary>
    override protected void updateAttackMove()
    {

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
    /// Always returns true. Each call first summons into free neighbouring tiles, then queues the
    /// next magic of the alternating pair.
    /// </summary>
    override protected bool moveUnique()
    {
        // 固有行動
        lookAkari();
        // Targets Akari before summoning.
        setAttackTarget(getCharaManager().getAkari());
        // 周囲８方向に部下を生む

        bool summoned = false;
        // Walks the EDirec10 values from LeftBottom to TopRight in enum order and skips Neutral.
        // It relies on that order of the enum.
        for (EDirec10 direc = EDirec10.LeftBottom; direc <= EDirec10.TopRight; ++direc)
        {
            if (direc == EDirec10.Neutral) { continue; }

            // Turns each direction into a neighbouring tile offset.
            Point2D offset = GameUtil.GetHVFromEDirec(direc);
            Point2D target = getPosition() + offset;
           
            // 周囲が空いているなら召喚
            if (!getWorld().isAny(target))
            {
               // Summons only where getWorld().isAny reports nothing on the tile.
               Enemy newSlave = getCharaManager().tryCreateEnemy(EEnemyID.Paladin, target);
               // Calls setParam(0, 0, 0) on every Paladin it summons.
               newSlave.setParam(0, 0, 0);
               summoned = true;
            }
            
        }

        if (summoned)
        {
            // Plays one smoke sound per call, however many Paladins appeared.
            getAudio().playSE(ESeID.Smoke);
        }

        // 攻撃
        Magic magic = new Magic();
        if (mAttackMode == 0 ) {
            // On the first life it is a plain thunder strike.
            if (mLife == 2) {
                lookAkari();

                // Power 15 SELF Thunder, centred on Akari's position via setOriginPos below.
                magic.setup("Greed Thunder", 15, 0, EArea.SELF, EGraphicType.Thunder, EElemental.Thunder, 2);
                mAttackMode = 1;
            }
            else if (mLife == 1) {
                lookAkari();

                // On the last life it adds one of five ailments chosen at random, plus Debuff.
                ESpecial[] spetial = new ESpecial[]{ESpecial.Poison, ESpecial.Blind, ESpecial.Curse, ESpecial.Bind, ESpecial.Smell};
                magic.setup("Greed Thunder", 15, 0, EArea.SELF, EGraphicType.EffectT, EElemental.Thunder, 2);
                // Random.Range with the array length as its exclusive bound picks indices 0–4.
                magic.addSpecial(spetial[UnityEngine.Random.Range(0,spetial.Length)]);
                magic.addSpecial(ESpecial.Debuff);
                mAttackMode = 1;
            }
            // Fixes the strike's centre at where Akari stands now.
            setOriginPos(mpAkari.getPosition());
        }
        else if (mAttackMode == 1 ) {
            // Faces Bottom so the cross keeps a fixed orientation.
            changeDirec(EDirec10.Bottom);
            // Power 100 SELFCROSS with Pierce, also centred on Akari.
            magic.setup("Greed Cross", 100, 0, EArea.SELFCROSS, EGraphicType.Thunder, EElemental.Thunder, 2);
            magic.addSpecial(ESpecial.Pierce);
            setOriginPos(mpAkari.getPosition());
            // Returns to the strike next time.
            mAttackMode = 0;
        }
        // Shows the area around mOriginPos when its x is 0 or more, and otherwise around the boss.
        // The last argument is true only right after the Cross was queued.
        mUI.showArea(mOriginPos.x >= 0 ? mOriginPos : getPosition(), getDirec(), magic.mArea, true, mAttackMode == 0);
        // Queues the magic built above.
        attackSpell(magic, mpAkari);
        // The boss never makes a normal move.
        return true;
    }

    /// <summary>
    /// Called when a life is lost. It cancels any charging spell and cast gauge, clears the panels,
    /// returns to the strike mode, removes ailments through cureAllImpl(false), and plays the
    /// flash, smoke and sound.
    /// </summary>
    private void resetAct() {
        mCurrentMagic = null;
        mCastingTime = 0;
        getCharaUI().setCastSoul(0);
        mUI.clearPanel(true);
        mAttackMode = 0;

        cureAllImpl(false);

        getMagicManager().emitAlterEffect(EAlterEffectID.Flash, getPositionDirect());
        getMagicManager().emitAlterEffect(EAlterEffectID.SmokeBlack, getPositionDirect());
        getAudio().playSE(ESeID.GirlDeath);
    }

    override protected void moveCasting()
    {
        if (mCurrentMagic != null) {
            if (mAttackMode == 1) {
                // While a strike is charging, its centre follows Akari.
                setOriginPos(mpAkari.getPosition());
           }
            // Uses the same area-origin and last-argument rule as moveUnique.
            mUI.showArea(mOriginPos.x >= 0 ? mOriginPos : getPosition(), getDirec(), mCurrentMagic.mArea, true, mAttackMode == 0);
        }
    }
    /// <summary>
    /// Casts the queued magic through the base class.
    /// </summary>
    override protected Magic castEnemyAttack()
    {
        // 通常の魔法
        return base.castEnemyAttack();
    }
    /// <summary>
    /// Returns false while MP is above 0. At 0 or below it spends a life: going from 2 to 1 revives
    /// with full MP, and going from 1 to 0 dies and returns true.
    /// </summary>
    override public bool checkDie()
    {
        // MP acts as this boss's health.
        if (mStatus.MP > 0) { return false; }
        // The decrement happens before the check, so the first depletion leaves mLife at 1 and the
        // boss alive.
        mLife--;
        if (mLife <= 0) {
            // Only the final life leads to die().
            die();
            return true;
        }
        else
        {
            // Refills MP to MaxMP and updates the bar to match.
            getStatus().MP = getStatus().MaxMP;
            getMaterial().EnableKeyword("_EMISSION");
            // Enables the emission keyword with a black emission colour, which clears any glow.
            getMaterial().SetColor("_EmissionColor", Color.black);
            mCharaUI.setMPBar(getStatus().MP, getStatus().MaxMP);
            // Clears whatever the boss was doing before the second life starts.
            resetAct();
        }
        // Surviving the lost life reports false.
        return false;
    }
    override protected void die_impl()
    {
        // イベント:ダイアログの描写を止める
        getWorld().setDialogFreeze(true);
        // Freezes dialogs, then plays the death sound and effect.
        getAudio().playSE(ESeID.WitchDeath);
        getMagicManager().emitAlterEffectRaw(EAlterEffectID.BossEnd, getPositionDirect());
        
        // The progress flag is set only if it is not already marked.
        if ( !getWorld().checkProgress(cProgressDefeatBoss) ){
            getWorld().doneProgress(cProgressDefeatBoss);
        }

        // Clears the current dungeon.
        getWorld().getDungeonManager().gameclear(getDungeonManager().getDungeonID());
    }
    override public void destroy()
    {
        // Destroys the UI and schedules removal after 5 seconds, with no mIsDied check.
        getCharaUI().destroy();
        GameObject.Destroy(getEntity(), 5.0f);
    }
}
