/*
 * An enemy that never walks: moveUnique always returns true, so the shared chase and wander in
 * Enemy.action() never run. Within 6 cells it turns to Akari and charges a thrown evil-element
 * strike that adds sleep, and its attack has no forward lunge.
 */
using UnityEngine;

public class EnemyAkumaMech : Enemy
{
    // アニメーション時間.
    private const int cAttackChargeFrame = 13;

    protected override void beforeSetupImpl()
    {
        // 通常魔
        if( mEnemyID == EEnemyID.AkumaMech )
        {
            // The base frame depends on the variant and uses one image per direction, since
            // setDirecAnim below ignores loop_frame.
            cAnimWalk = 0 + ( 6 * 15 ); // 90.
        }
        // 睡魔.
        else if( mEnemyID == EEnemyID.SleepMech )
        {
            cAnimWalk = 0;              // 0.
        }
        // 悪魔
        else if( mEnemyID == EEnemyID.DevilMech )
        {
            cAnimWalk = 4;
        }
        cAnimWalkLoop = 4;
        cMaxSearchDistance = 8;
        cAttackFrame = 26;
        // The hit lands at frame 20 of 26, later than the default 7, to match this enemy's attack
        // animation.
        cAttackPingFrame = 20;
    }

    protected override void setDirecAnim( int base_frame, int loop_frame )
    {
        mImageID = base_frame;
        // Only left-facing directions flip. Up and down share the same image.
        setFlip(GameUtil.isLeft( mDirec ) );

        setCurrentAnimFrameData();
    }

    // 攻撃時に前に出ない.
    protected override void updateAttackMove()
    {
    }

    // 距離6以内で攻撃可能なら睡眠攻撃. 自分では移動しない.
    protected override bool moveUnique()
    {
        if (isCastReady(6))
        {
            // アカリの方向を向く.
            lookAkari();

            // 攻撃魔法を生成.
            Magic magic = new Magic();
            magic.setup("AkumaStrike", getStatus().Attack, 0, EArea.THROW, EGraphicType.Enemymagic, EElemental.Evil, 2);
            magic.addSpecial( ESpecial.Sleep );	// 睡眠の追加.
            attackSpell( magic, getCharaManager().getAkari() );	// 攻撃開始.
        }
        // Returns true even when the cast is not ready, so these enemies stay in place every turn.
        return true;
    }
}
