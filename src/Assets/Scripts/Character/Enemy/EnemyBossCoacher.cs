/*
 * Runs the Teacher boss fight. It uses a custom 8×8 sprite sheet, shows a two-part cross effect
 * when it attacks, and cycles through attacks using mAttackMode. Mode 0 casts SlowAll. Mode 1
 * charges a Voodoo summon while it is the only enemy. From mode 1 onward it charges a thunder
 * spell. moveUnique queues the next action, and moveCasting previews its area with the same
 * distance and MP tests that castEnemyAttack later uses to pick the spell. Defeat freezes dialogs
 * and clears the dungeon.
 */
using UnityEngine;
using System.Collections;

//===================================================================
/**
 * @brief Class : ボス敵クラス
 */
//===================================================================
public class EnemyBossCoacher : Enemy
{
    //==================================
    //      private variable
    //==================================

    /** @brief 攻撃する際のイメージ番号 */
    private const int cAnimAttack = 25;

    /** @brief めてお振り分けのためのランダム値取得用 */
    private bool select_meteor = false;

    /** @brief 眼前にでかい十字表示表示用エフェクト UV */
    private UVPatternAnim mCrossLeft;
    /// <summary>
    /// Both cross halves are shown and reset together; only the left one is polled to hide them.
    /// </summary>
    private UVPatternAnim mCrossRight;

    /** @brief ブードゥー設置位置 */
    private Point2D[] mVoodoopos = new Point2D[4];

    //==================================
    //      public function
    //==================================
    /**
     * @param
     * @brief Constructor
     */
    public EnemyBossCoacher()
    {
    }
    /**
     * @param
     * @brief セットアップ前処理
     */
    override protected void beforeSetupImpl()
    {
        // The enemy ID is forced here regardless of what was set before.
        mEnemyID = EEnemyID.Teacher;

        // 移動アニメーション
        cAnimWalk = 21;

        // アニメーションのループフレーム
        cAnimWalkLoop = 0;

        // 最大検索距離
        cMaxSearchDistance = 8;

        // 攻撃
        cAttackFrame = 64;
        // Attack lasts 64 frames, with the ping at frame 44.
        cAttackPingFrame = 44;

        // MPゲージ
        cMPBarYOffset = 170;

        // スピーチバブル
        getCharaUI().setSoulPosition(200);
        // Positions this large sprite's cast soul and wind UI higher than the defaults.
        getCharaUI().setWindPosition(40.0f);

        // 眼前にでかい十字表示
        mCrossLeft = Util.GetComponentSafe<UVPatternAnim>(getTransform(), "CrossLeft");
        // Finds both cross children by name under this object's transform.
        mCrossRight = Util.GetComponentSafe<UVPatternAnim>(getTransform(), "CrossRight");
        mCrossLeft.gameObject.SetActive(false);
        // Starts the crosses hidden; attackImpl turns them on.
        mCrossRight.gameObject.SetActive(false);

    }
    /**
     * @param
     * @brief 攻撃開始
     * @return なし
     */
    override protected void startAttack()
    {
        // Switches to the single attack image. setDirecAnim below ignores direction, so there is
        // no per-direction frame.
        mImageID = cAnimAttack;
        // Refreshes frame data after changing mImageID.
        setCurrentAnimFrameData();
    }

    /**
     * @param
     * @brief 攻撃する
     * @return なし
     */
    override protected void attackImpl()
    {
        // 画面をゆらす＆SE
        mUI.clearPanel(true);
        // The crosses are re-enabled on every attack before reset restarts their animation.
        mCrossLeft.gameObject.SetActive(true);
        mCrossRight.gameObject.SetActive(true);
        mCrossLeft.reset();
        mCrossRight.reset();
        // Shakes the camera through Akari with 0.5 and 1.5 as arguments.
        mpAkari.shakeCamera(0.5f, 1.5f, false);
        getAudio().playSE(ESeID.MeteorHit);
        // The coroutine keeps the crosses visible until their animation finishes.
        StartCoroutine(disableCross());
    }

    /**
     * @param
     * @brief アニメが終わりしだい非表示
     * @return コルーチン
     */
    private IEnumerator disableCross()
    {
        // Polls once per frame until the left cross reports done.
        while (true)
        {
            // 終わったら非表示にする
            if (mCrossLeft.isDone())
            {
                // Both halves are hidden together once the left one is done.
                mCrossLeft.gameObject.SetActive(false);
                mCrossRight.gameObject.SetActive(false);
                break;
            }
            // Waits one frame before checking again.
            yield return null;
        }
    } // disableCross

    /**
     * @param
     * @brief アニメーションのセットアップ
     * @return なし
     */
    override protected void setDirecAnim(int base_frame, int loop_frame)
    {
        // Uses base_frame as a single still image. loop_frame is ignored, so the boss does not
        // animate its walk.
        mImageID = base_frame;
        // Applies the new image immediately.
        setCurrentAnimFrameData();
    }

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

    /// <summary>
    /// Empty, so the boss does not lunge while attacking.
    /// </summary>
    override protected void updateAttackMove()
    {

    }

    /// <summary>
    /// Always returns true, so the boss never takes an ordinary move. Mode 0, or Akari having
    /// Blitz, casts SlowAll and moves to mode 1. Mode 1 with no other enemies left charges a Voodoo
    /// summon. Any mode above 0 otherwise picks meteor or not and charges a thunder spell.
    /// </summary>
    override protected bool moveUnique()
    {
        // 固有行動
        lookAkari();
        // Sets the attack target to Akari before any branch runs.
        setAttackTarget(getCharaManager().getAkari());
        // Akari's Blitz buff sends the boss back to SlowAll from any mode.
        if (mAttackMode == 0 || getCharaManager().getAkari().isBuffed(EBuff.Blitz)) {
            // 高速化解除
            Magic magic = new Magic();
            // AREA4 Thunder fog carrying Curse and Debuff.
            magic.setup("SlowAll", 0, 0, EArea.AREA4, EGraphicType.Fog, EElemental.Thunder, 1);
            magic.addSpecial(ESpecial.Curse);
            magic.addSpecial(ESpecial.Debuff);
            attackSpell(magic, getCharaManager().getAkari());
            // Shows SlowAll's area straight away, since it is cast immediately.
            mUI.showArea(getPosition(), getDirec(), magic.mArea, true, false);
            // Sets mode 1 even if the cast came from the Blitz override.
            mAttackMode = 1;
        }
        else if (mAttackMode == 1 && getCharaManager().getEnemyNum() == 1)
        {	// 取り巻きが居ないときのみ
            // ブードゥー人形召喚
            castCharge(null, mpAkari.isBuffed(EBuff.Curse) ? 2 : 1);

            // HPが半分以下になったら4つ召喚
            if (getStatus().MP < getStatus().MaxMP / 2) {
                // The outer pair of doll spots, 3 tiles either side of Akari, is only used once MP
                // falls below half of MaxMP. For example, with MaxMP 200 the limit is below 100.
                mVoodoopos[2] = mpAkari.getPosition().offset(3, 0);
                mVoodoopos[3] = mpAkari.getPosition().offset(-3, 0);
                // Marks each planned doll tile on the panel ahead of the summon.
                mUI.setPanel(mVoodoopos[2], false, true);
                mUI.setPanel(mVoodoopos[3], false, true);
            }
            // The inner pair of spots, 2 tiles to each side of Akari and offset −1 vertically, is
            // always used.
            mVoodoopos[0] = mpAkari.getPosition().offset(2, -1);
            mVoodoopos[1] = mpAkari.getPosition().offset(-2, -1);
            mUI.setPanel(mVoodoopos[0], false, true);
            mUI.setPanel(mVoodoopos[1], false, true);
        }
        else if (mAttackMode > 0) {
            // Leaving mode 1 here, when other enemies are still present, jumps straight to the
            // spell cycle.
            if (mAttackMode == 1) {
                mAttackMode = 2;
            }

            // メテオもしくはサンダー
            select_meteor = Util.ODDS100(50);
            // Charges with 3 for the spell picked at cast time.
            castCharge(null, 3);
        }
        return true;
    }

    

    /// <summary>
    /// While charging, keeps facing Akari and previews the area. A known non-ROCKON spell shows its
    /// own area. In mode 2 or higher, the area is predicted with the same test order as
    /// castEnemyAttack.
    /// </summary>
    override protected void moveCasting()
    {
        // Turns toward Akari every casting frame.
        lookAkari();

        // UI表示
        if ( (mCurrentMagic != null) && (mCurrentMagic.mArea != EArea.ROCKON) )
        {
            // Shows the area of the magic already chosen.
            mUI.showArea(getPosition(), getDirec(), mCurrentMagic.mArea, true, false);
        } else if (mAttackMode >= 2 ) {
            // Skew distance, the same measure castEnemyAttack uses.
            int distance = GameUtil.GetDistanceSkew(getPosition(), mpAkari.getPosition());
            // The tests must stay in the same order as in castEnemyAttack. For example, at
            // distance 3 with select_meteor false, the first two tests fail and the third gives
            // THROW, which matches Bomb.
            if (distance <= 2 && !select_meteor) {
                mUI.showArea(getPosition(), getDirec(), EArea.AREA2, true, false);
            }
            else if (distance <= 3 && select_meteor) {
                // Matches Meteor's FORWARD area.
                mUI.showArea(getPosition(), getDirec(), EArea.FORWARD, true, false);
            }
            else if (distance <= 4) {
                // Matches Bomb's THROW area.
                mUI.showArea(getPosition(), getDirec(), EArea.THROW, true, false);
            }
			else if (getStatus().MP < getStatus().MaxMP / 3)
            {
                // Matches Storm's AREA4, used below a third of MaxMP.
                mUI.showArea(getPosition(), getDirec(), EArea.AREA4, true, false);
            }
			else
            {
                // Otherwise matches Laser's ROCKON.
                mUI.showArea(getPosition(), getDirec(), EArea.ROCKON, true, false);
            }

        }
    }
    /// <summary>
    /// In mode 1 it spawns Voodoo dolls and returns null. In mode 2 or higher it builds a thunder
    /// spell based on distance and select_meteor, then advances 2 to 3 or 3 to 0. Explosion and
    /// Meteor also call attackSpell here before the magic is returned.
    /// </summary>
    override protected Magic castEnemyAttack()
    {
        // Measured at cast time, so Akari's movement during the charge can change which spell
        // comes out.
        int distance = GameUtil.GetDistanceSkew(getPosition(), mpAkari.getPosition());
        if (mAttackMode == 1) {
            // HPが半分以下になったら4つ召喚
            if (getStatus().MP < getStatus().MaxMP / 2) { 
                // MP is checked again here, separately from the check in moveUnique.
                getCharaManager().tryCreateEnemy(EEnemyID.Voodoo, mVoodoopos[2]); 
                getCharaManager().tryCreateEnemy(EEnemyID.Voodoo, mVoodoopos[3]);
            }
            getCharaManager().tryCreateEnemy(EEnemyID.Voodoo, mVoodoopos[0]);
            // Each tryCreateEnemy uses a spot saved when the summon was queued.
            getCharaManager().tryCreateEnemy(EEnemyID.Voodoo, mVoodoopos[1]);

            getAudio().playSE(ESeID.Smoke);
            // After summoning, the next charge takes the spell path.
            mAttackMode = 2;
        }
        else if (mAttackMode >= 2) {
            // A fresh Magic is set up by exactly one branch below.
            Magic magic = new Magic();

            // ２ｘ２
            if (distance <= 2 && !select_meteor) {
                // Within distance 2 and not meteor: power 85 AREA2 with Burn.
                magic.setup("Explosion", 85, 0, EArea.AREA2, EGraphicType.Thunder, EElemental.Thunder, 0);
                magic.addSpecial(ESpecial.Burn);
                attackSpell(magic, getCharaManager().getAkari());
            }
            // メテオ
            else if (distance <= 3 && select_meteor) {
                // Within 3 with the meteor flag set: power 50 FORWARD with no special.
                magic.setup("Meteor", 50, 0, EArea.FORWARD, EGraphicType.Thunder, EElemental.Thunder, 0);
                attackSpell(magic, getCharaManager().getAkari());
            }
            // アカリの後ろのみに当たる魔法
            else if (distance <= 4) {
                // Within 4: power 55 THROW with Burn.
                magic.setup("Bomb", 55, 0, EArea.THROW, EGraphicType.Cbullet, EElemental.Thunder, 0);
                magic.addSpecial(ESpecial.Burn);
            }
            // HPが3分の1以下になったらストーム
            else if (getStatus().MP < getStatus().MaxMP / 3)
            {
                // Far away and below a third of MaxMP: power 100 AREA4 with Burn and Debuff.
                magic.setup("Storm", 100, 0, EArea.AREA4, EGraphicType.StormW, EElemental.Thunder, 0);
                magic.addSpecial(ESpecial.Burn);
                magic.addSpecial(ESpecial.Debuff);
            }
            else
            {
                // Far away with MP at or above a third: power 40 ROCKON with Blind.
                magic.setup("Laser", 40, 0, EArea.ROCKON, EGraphicType.TBall, EElemental.Thunder, 0);
                magic.addSpecial(ESpecial.Blind);
            }

            // ２回攻撃したら最初の行動に戻る
            mAttackMode = mAttackMode == 2 ? 3 : 0;
            // Two spells are cast per cycle: mode 2 moves to 3, and mode 3 returns to 0 and
            // SlowAll.
            return magic;
        }
        // Mode 0 reaches here and casts nothing.
        return null;
    }
    override protected void die_impl()
    {
        // イベント：ダイアログを動かなくする
        getWorld().setDialogFreeze(true);
        // Freezes dialogs first, then plays the death sound and the boss-end effect at the boss's
        // raw position.
        getAudio().playSE(ESeID.WitchDeath);
        getMagicManager().emitAlterEffectRaw(EAlterEffectID.BossEnd, getPositionDirect());

        // Clears the dungeon the boss is in.
        getWorld().getDungeonManager().gameclear(getDungeonManager().getDungeonID());
    }
    override public void destroy()
    {
        // The mIsDied flag makes repeated calls do nothing.
        if (mIsDied) { return; }
        mIsDied = true;
        getCharaUI().destroy();
        // The object is destroyed after 5 seconds, which leaves time for the death effects.
        GameObject.Destroy(getEntity(), 5.0f);
    }
}
