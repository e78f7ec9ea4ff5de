/*
 * A fire enemy that picks one of three spells at setup and keeps it for life. When Akari is within
 * 4 cells and it is free to cast, it has a 50 percent chance each turn to turn and cast. Otherwise
 * it returns false and moves like a normal enemy. Spell power scales with the variant: 10, 20 or
 * 40.
 */
using UnityEngine;

// 火炎柱敵
public class EnemyAnedora : Enemy
{
    /// <summary>
    /// Fixed in beforeSetupImpl with Random.Range(0, 3), giving 0, 1 or 2. Evolution through
    /// levelUp rerolls it.
    /// </summary>
    private int mMagicType = 0;

    protected override void beforeSetupImpl()
    {
        if( mEnemyID == EEnemyID.Anedoragora )
        {
            cAnimWalk = 0 + ( 6 * 14 + 4 ); // 88.
        }
        else if( mEnemyID == EEnemyID.AnedoragoraB )
        {
            cAnimWalk = 8 + ( 6 * 14 + 4 ); // 96.
        }
        else if( mEnemyID == EEnemyID.AnedoragoraS )
        {
            cAnimWalk = 16 + ( 6 * 14 + 4 );// 104.
        }
        cAnimWalkLoop = 4;
        // A shorter lock-on distance than the base 8, so these enemies chase less eagerly.
        cMaxSearchDistance = 5;
        cAttackFrame = 26;
        cAttackPingFrame = 7;

        mMagicType = Random.Range( 0, 3 );          // [0:Pierce 1:Bomb 2:Burn]
    }

    // エネミー魔法のランダム選択( 火属性だけだし、どれも距離4ロックオンなので共通化 )
    protected override bool moveUnique()
    {
        if( isCastReady( 4 ) && Util.ODDS100( 50 ) )
        {
            lookAkari();

            Magic magic = new Magic();
            int attackValue = 10;
            if( mEnemyID == EEnemyID.AnedoragoraB ) attackValue = 20;
            if( mEnemyID == EEnemyID.AnedoragoraS ) attackValue = 40;
            switch( mMagicType )
            {
                case 0:
                    // The pierce line deals double power: 20, 40 or 80 by variant.
                    magic.setup( "AnedoraSpike", attackValue * 2, 0, EArea.LINE, EGraphicType.ArrowF, EElemental.Fire, 1 );
                    magic.addSpecial( ESpecial.Pierce );
                    break;

                case 1:
                    // The thrown bomb uses 1.5 times power, truncated: 15, 30 or 60.
                    magic.setup( "AnedoraBomb", (int)(attackValue * 1.5f), 0, EArea.THROW, EGraphicType.Bomb, EElemental.Fire, 2 );
                    break;

                case 2:
                    // The burn uses the base power and also adds the Burn special.
                    magic.setup( "AnedoraBurn", attackValue, 0, EArea.ROCKON, EGraphicType.Burn, EElemental.Fire, 1 );
                    magic.addSpecial( ESpecial.Burn );
                    break;
            }

            attackSpell( magic, getCharaManager().getAkari() );
            return true;
        }

        return false;
    }
}
