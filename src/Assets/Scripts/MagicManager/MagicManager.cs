/*
 * Resolves and presents spells and attacks on the dungeon grid. castSpell applies a spell's
 * special effects, then runs castEachSpell once per line or direction of its area. castEachSpell
 * uses checkMagicHit and calcArea to collect hit characters and tiles, deals damage to those
 * characters at once, and spawns effect prefabs through castEffect with chained impact effects
 * attached. Per-graphic bit flags, filled in Awake, decide where effects appear and which shakes
 * and screen effects fire. Camera shake and pending summon or warp requests are stored during a
 * cast and only applied when hitMagic runs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 魔法の発動・エフェクト管理
/// </summary>
public class MagicManager : MonoBehaviour 
{
    /// <summary>
    /// Taken from the same GameObject in Awake; nearly every method reaches characters, floor
    /// objects, UI and audio through it.
    /// </summary>
    World mpWorld;
    /// <summary>
    /// Cached once in Awake from the world, so the audio manager that world returns at that point
    /// is used for the lifetime of this component.
    /// </summary>
    AudioManager mpAudio;

    /// <summary>
    /// Created and initialised with the world's language in Awake and only handed out through
    /// getGenerator; nothing else in this class calls it.
    /// </summary>
    MagicGenerator mGenerator;

    /// <summary>
    /// Indexed by (int)EGraphicType; castEffect falls back to the EffectT slot when a slot is null,
    /// so the array must be longer than the highest graphic index that can occur.
    /// </summary>
    public GameObject[] pfMagicEffects = new GameObject[100];
    /// <summary>
    /// Indexed by (int)EAlterEffectID with no null fallback; chainEffect and emitAlterEffectRaw
    /// instantiate straight from it.
    /// </summary>
    public GameObject[] pfAlterEffects = new GameObject[16];

    /// <summary>
    /// Instantiated lazily, at most once per slot of the mEXPParticles ring.
    /// </summary>
    public GameObject pfEXPParticles;

    /// <summary>
    /// Shared by summon and warp reservations, so when both are reserved in one cast they land on
    /// whichever tile was reserved last.
    /// </summary>
    Point2D mReservedPos;
    /// <summary>
    /// Invalid means nothing pending; reserveSummon sets it and hitMagic consumes it and resets it
    /// to Invalid.
    /// </summary>
    EEnemyID mReservedEnemy = EEnemyID.Invalid;
    /// <summary>
    /// Same lifecycle as mReservedEnemy, but hitMagic moves an existing friend instead of creating
    /// one.
    /// </summary>
    EEnemyID mReservedWarp = EEnemyID.Invalid;

    /// <summary>
    /// Written by setupShake from the main line of each cast and read by hitMagic; hitMagic does
    /// not clear these, so each further hitMagic call shakes again with the same values until the
    /// next setupShake.
    /// </summary>
    float mShakePower;
    float mShakeSec;

    // グラフィックごとの特性フラグ
    int[] mGraphicProperty = new int[(int)EGraphicType.Max];
    const int cIsStand = 1;      // 敵を中心に出現するか
    /// <summary>
    /// castEachSpell sets the effect destination to its source; secondary lines spawn no effect of
    /// their own and reuse the main one; AREA2-4 hit checks report the origin as the hit point.
    /// </summary>
    const int cIsSingleton = 2;  // 単一エフェクトで発射地点＝着弾地点であるもの
    const int cIsGroundShake = 4; //　地上で効果があり、指向参照になるもの
    /// <summary>
    /// IsBreath makes the line scan in checkMagicHit record every tile it crosses, and
    /// castEachSpell then spawns a fresh effect on each recorded or hit tile except the end point.
    /// </summary>
    const int cIsBreath = 8; // 全体に作用したあと着弾地点で攻撃といったエフェクトが発生する
    const int cIsQuake = 16; // 地震が発生 
    const int cHasScreen = 32; // 画面エフェクトが発生 オーバーレイにする

    /// <summary>
    /// Longest reach in tiles for line hit scans, addLine calls made by calcArea, and the ROCKON
    /// search.
    /// </summary>
    const int cMaxLength = 6;
    /// <summary>
    /// cMaxSizeX and cMaxSizeY only build the whole-map rectangle that the SleepTime random effect
    /// buffs.
    /// </summary>
    const int cMaxSizeX = 60;
    const int cMaxSizeY = 50;

    /// <summary>
    /// Next slot of the EXP particle ring; it always stays in 0..cMaxEXPParticle-1.
    /// </summary>
    int mCurrentEXPParticle = 0;
    const int cMaxEXPParticle = 7;
    /// <summary>
    /// Ring of reusable particle instances; once all 7 exist, the eighth call reuses the first one.
    /// </summary>
    EXPParticle[] mEXPParticles = new EXPParticle[cMaxEXPParticle];
 
    public World getWorld() { return mpWorld; }
    public MagicGenerator getGenerator() { return mGenerator; }

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
    {
        // Requires a World component on this GameObject; without one, every later mpWorld access
        // fails.
        mpWorld = GetComponent<World>();
        mpAudio = mpWorld.getAudio();
        mGenerator = new MagicGenerator();
        mGenerator.init(mpWorld.getLang());

        // Must run before any IsStand/IsBreath/IsSingleton/IsGroundShake/IsQuake/HasScreen query,
        // because those only read mGraphicProperty.
        setupGraphicProperty();
    }

    /// <summary>
    /// Rebuilds the flag table from scratch. For example Thunder ends up as cIsStand|cIsBreath =
    /// 1|8 = 9, and Quake as 1|2|16 = 19.
    /// </summary>
    void setupGraphicProperty()
    {
        // Zeroes every entry so the |= assignments below start from a clean state even if this
        // method runs more than once.
        for (int i = 0, imax = (int)EGraphicType.Max; i < imax; i++)
        {
            mGraphicProperty[i] = 0;
        }
        mGraphicProperty[(int)EGraphicType.Smoke] |= cIsStand;
        mGraphicProperty[(int)EGraphicType.Cchain] |= cIsStand;
        mGraphicProperty[(int)EGraphicType.Wind] |= cIsStand;
        mGraphicProperty[(int)EGraphicType.Effect] |= cIsStand;
        mGraphicProperty[(int)EGraphicType.EffectT] |= cIsStand;
        mGraphicProperty[(int)EGraphicType.Mount] |= cIsStand;
        mGraphicProperty[(int)EGraphicType.MountI] |= cIsStand;
        // Thunder is the only graphic with both cIsStand and cIsBreath, so it gets per-character
        // effects and, through the breath path, extra effects on other hit tiles.
        mGraphicProperty[(int)EGraphicType.Thunder] |= cIsStand | cIsBreath;
        mGraphicProperty[(int)EGraphicType.Ctarai] |= cIsStand;
        mGraphicProperty[(int)EGraphicType.Freeze] |= cIsStand;

        // WideLaser and Explosion spawn one effect at the source and trigger the strong cast-time
        // camera shake in castSpell.
        mGraphicProperty[(int)EGraphicType.WideLaser] |= cIsSingleton | cIsGroundShake;
        mGraphicProperty[(int)EGraphicType.Explosion] |= cIsSingleton | cIsGroundShake;
        mGraphicProperty[(int)EGraphicType.Blade] |= cIsSingleton;
        mGraphicProperty[(int)EGraphicType.Fog] |= cIsSingleton | cHasScreen;

        // Each storm is 2|4|32 = 38: a single effect at the source, the ground shake at cast time,
        // and a UI screen effect.
        mGraphicProperty[(int)EGraphicType.StormF] |= cIsSingleton | cIsGroundShake | cHasScreen;
        mGraphicProperty[(int)EGraphicType.StormI] |= cIsSingleton | cIsGroundShake | cHasScreen;
        mGraphicProperty[(int)EGraphicType.StormW] |= cIsSingleton | cIsGroundShake | cHasScreen;
        mGraphicProperty[(int)EGraphicType.StormH] |= cIsSingleton | cIsGroundShake | cHasScreen;
        mGraphicProperty[(int)EGraphicType.StormD] |= cIsSingleton | cIsGroundShake | cHasScreen;

        // Quakes are not cIsGroundShake, so castSpell reaches its IsQuake branch and shakes with
        // 0.7 for 2.0 seconds instead of 0.5 for 1.5.
        mGraphicProperty[(int)EGraphicType.Quake] |= cIsStand | cIsSingleton | cIsQuake;
        mGraphicProperty[(int)EGraphicType.QuakeS] |= cIsStand | cIsSingleton | cIsQuake;
        mGraphicProperty[(int)EGraphicType.QuakeW] |= cIsStand | cIsSingleton | cIsQuake;

        // Showers carry only cIsBreath, so they travel as normal projectile effects but record
        // every tile on their line for extra impact effects.
        mGraphicProperty[(int)EGraphicType.ShowerB] |= cIsBreath;
        mGraphicProperty[(int)EGraphicType.ShowerF] |= cIsBreath;
        mGraphicProperty[(int)EGraphicType.ShowerW] |= cIsBreath;
    }

    /// <summary>
    /// Maps a shake level to the power and duration later used by hitMagic, for example Weak gives
    /// 0.2 for 0.5 seconds. An enum value not listed here leaves the previous values unchanged.
    /// </summary>
    public void setupShake(EShakePower shake)
    {
        switch(shake )
        {
            case EShakePower.None:
                mShakePower = 0.0f;
                mShakeSec = 0.0f;
                break;
            case EShakePower.Ping:
                mShakePower = 0.05f;
                mShakeSec = 0.4f;
                break;
            case EShakePower.Weak:
                mShakePower = 0.2f;
                mShakeSec = 0.5f;
                break;
            case EShakePower.Strong:
                mShakePower = 0.3f;
                mShakeSec = 0.7f;
                break;
        }
    }

    /// <summary>
    /// Instantiates the effect prefab for the spell's graphic, adjusts the start point for certain
    /// graphics, then initialises the effect with this manager, facing, start and end. The caller's
    /// src is discarded for the graphics handled below and for SingleTopDown effects.
    /// </summary>
    public EffectBase castEffect(Magic magic, EDirec10 direc, Vector3 src, Vector3 dest)
    {
        EGraphicType type = magic.mGraphic ;
        // A graphic without an assigned prefab falls back to the EffectT prefab.
        UnityEngine.Object obj = Instantiate(pfMagicEffects[(int)type ] != null ? pfMagicEffects[(int)type ] : pfMagicEffects[(int)EGraphicType.EffectT]);
        if (obj == null) return null;

        // The prefab root is expected to carry an EffectBase component.
        EffectBase effect = ((GameObject)obj).GetComponent<EffectBase>();

        // エフェクトによるデフォルトのsrc
        switch (type )
        {
            case EGraphicType.Meteor:
                // Meteors start 3 units along x, 2 up and 3 along z from the target, so they fall
                // in on a slant no matter where the caster is.
                src = dest + new Vector3(3.0f, 2.0f, 3.0f);
                break;

            case EGraphicType.BigIce:
            case EGraphicType.BigRock:
                // Big ice and rock start 3 units directly above the target.
                src = dest + new Vector3(0.0f, 3.0f, 0.0f);
                break;

            case EGraphicType.Ctarai:
                // Ctarai starts 4 units directly above the target.
                src = dest + new Vector3(0.0f, 4.0f, 0.0f);
                break;

            case EGraphicType.WideLaser:
                // 膨張するブレス系
                {
                    int adjust_col;
                    // Colour step for the widening beam: power above 40 gives step 2 whatever the
                    // element; otherwise Light or Holy gives 1; anything else gives 0 and leaves
                    // the animation untouched.
                    if (magic.mPower > 40)
                    {
                        adjust_col = 2;
                    }
                    else if (magic.mElemental == EElemental.Light || magic.mElemental == EElemental.Holy)
                    {
                        adjust_col = 1;
                    }
                    else
                    {
                        adjust_col = 0;
                    }
                    if (adjust_col > 0)
                    {
                        // Both meshes under the "plane" child shift their UV frame range by 8
                        // frames per step; with power 50 the step is 2, so cBegin and cEnd each
                        // grow by 16.
                        Transform objMesh = effect.transform.Find("plane");
                        UVPatternAnim anim0 = Util.GetComponentSafe<UVPatternAnim>(objMesh, "mesh0");
                        anim0.cBegin += adjust_col * 8;
                        anim0.cEnd += adjust_col * 8;
                        UVPatternAnim anim1 = Util.GetComponentSafe<UVPatternAnim>(objMesh, "mesh1");
                        anim1.cBegin += adjust_col * 8;
                        anim1.cEnd += adjust_col * 8;
                    }
                }
                break;
        }
        // 発射地点と着弾地点が同じケース
        if (effect.getEffectType() == EEffectType.SingleTopDown)
        {
            // This runs after the per-graphic cases, so a SingleTopDown effect always starts on
            // its target even for Meteor, BigIce, BigRock or Ctarai.
            src = dest;
        }

        // init receives the final src, so every adjustment above has to happen before this call.
        effect.init(this, direc, src, dest );

        return effect;
    }

    /// <summary>
    /// Spawns one alter effect at the chain's stored position and plays the hit sound for its ID.
    /// An Invalid ID does nothing at all.
    /// </summary>
    public void chainEffect(EffectChain chain, bool no_hitsound = false)
    {
        if (chain.mEffectID == EAlterEffectID.Invalid)
        {
            return;
        }

        GameObject obj = Instantiate(pfAlterEffects[(int)chain.mEffectID ]);
        EffectBase effect = obj.GetComponent<EffectBase>();

        // Uses the position-only init overload; no facing or source is passed to alter effects.
        effect.init(this, chain.mPosition);

        if (!chain.mIsShared)
        {
            effect.inuseSharedMaterial();
        }

        // Suppresses only the sound; the effect has already been created.
        if (no_hitsound)
        {
            return;
        }

        // Light, Dark and Ground hits reuse the generic Hit sound like Fire; IDs with no case
        // here, such as WeakHit or the smoke effects, play no sound.
        switch (chain.mEffectID )
        {
            case EAlterEffectID.HitFire:
                mpAudio.playSE(ESeID.Hit);
                break;
            case EAlterEffectID.HitWater:
                mpAudio.playSE(ESeID.HitWater);
                break;
            case EAlterEffectID.HitIce:
                mpAudio.playSE(ESeID.HitIce);
                break;
            case EAlterEffectID.HitEarth:
                mpAudio.playSE(ESeID.HitEarth);
                break;
            case EAlterEffectID.HitWeapon:
                mpAudio.playSE(ESeID.HitMetal);
                break;
            case EAlterEffectID.HitWind:
                mpAudio.playSE(ESeID.HitWind);
                break;
            case EAlterEffectID.HitThunder:
                mpAudio.playSE(ESeID.HitThunder);
                break;
            case EAlterEffectID.HitLight:
                mpAudio.playSE(ESeID.Hit );
                break;
            case EAlterEffectID.HitDark:
                mpAudio.playSE(ESeID.Hit);
                break;
            case EAlterEffectID.HitGround:
                mpAudio.playSE(ESeID.Hit);
                break;
        }
    }

    /// <summary>
    /// Chooses the impact effect for an element. Metal shares HitEarth, and any element not listed
    /// (None, Light, Holy, Dark and so on) falls back to HitFire, so this mapping never yields
    /// HitLight or HitDark.
    /// </summary>
    public EAlterEffectID getHitEffect(EElemental element)
    {
        switch(element )
        {
            case EElemental.Fire:
                return EAlterEffectID.HitFire;
            case EElemental.Weapon:
                return EAlterEffectID.HitWeapon;
            case EElemental.Water:
                return EAlterEffectID.HitWater;
            case EElemental.Ice:
                return EAlterEffectID.HitIce;
            case EElemental.Wind:
                return EAlterEffectID.HitWind;
            case EElemental.Thunder:
                return EAlterEffectID.HitThunder;
            case EElemental.Earth:
                return EAlterEffectID.HitEarth;
            case EElemental.Metal:
                return EAlterEffectID.HitEarth;
        }
        return EAlterEffectID.HitFire;
    }

    public EAlterEffectID getGroundHitEffect()
    {
        // The same ID every time; castEachSpell uses it for tile impacts of fire-based magic.
        return EAlterEffectID.HitGround;
    }

    // not chained
    public void emitAlterEffect(EAlterEffectID id, Vector3 position)
    {
        // Wraps the ID and position in a one-off, non-shared EffectChain so the effect goes
        // through chainEffect and plays its matching hit sound.
        EffectChain chain = new EffectChain(-1, id, position, false);
        chainEffect(chain);
    }

    public void emitAlterEffectRaw(EAlterEffectID id, Vector3 position)
    {
        // Unlike emitAlterEffect, the instance is parented under the world's effect root and
        // placed by transform only: EffectBase.init is not called and no sound plays.
        GameObject obj = Instantiate(pfAlterEffects[(int)id], getWorld().getRootEffect());
        obj.transform.position = position;
    }

    public void emitEXPParticles(Vector3 position)
    {
        // Creates the slot's instance on first use only, parented under the world's effect root
        // and turned -90 degrees about X once.
        if (mEXPParticles[mCurrentEXPParticle] == null )
        {
            GameObject obj = Instantiate(pfEXPParticles, getWorld().getRootEffect());

            mEXPParticles[mCurrentEXPParticle] = obj.GetComponent<EXPParticle>();
            obj.transform.rotation = Quaternion.Euler(-90.0f,0.0f,0.0f);
        }

        mEXPParticles[mCurrentEXPParticle].invoke(position);

        // Advances the ring; from slot 6 the next call goes to (6+1)%7 = 0.
        mCurrentEXPParticle = (mCurrentEXPParticle + 1) % cMaxEXPParticle;
    }

    // 魔法をヒットさせたときに各種演出を行う
    public void hitMagic()
    {
        // Applies the shake chosen by the most recent main castEachSpell call; a value of 0 (None)
        // skips the shake.
        if (mShakePower > 0.0f)
        {
            mpWorld.getCharaManager().getAkari().shakeCamera(mShakePower, mShakeSec);
        }
        // Summon runs before warp, and both read the single mReservedPos; each reservation is
        // cleared after use so it fires once.
        if (mReservedEnemy != EEnemyID.Invalid)
        {
            mpWorld.getCharaManager().createFriend(mReservedEnemy, mReservedPos);
            mReservedEnemy = EEnemyID.Invalid;
        }
        if (mReservedWarp != EEnemyID.Invalid)
        {
            mpWorld.getCharaManager().warpFriend(mReservedWarp, mReservedPos);
            mReservedWarp = EEnemyID.Invalid;
        }
        // Floor-object removal and the character manager's doneWaiting run on every call, whether
        // or not anything was reserved.
        mpWorld.getFloorObjManager().removeReserved();
        mpWorld.getCharaManager().doneWaiting();
    }

    // メインの魔法検索処理
    public void castSpell(CharaBase caster, Magic magic, int originx = -1, int originy = -1)
    {
        // Starts from a long attack wait of 300; the Counter and empty-Random paths shorten it to
        // 30, and swing and placeObj set their own waits.
        mpWorld.getCharaManager().setAttackWait(300);

        CharaBase attacker = caster;
        EffectBase effect = null;

        EDirec10 dir = attacker.getDirec();
        // An originx of 0 or more moves both the grid origin and the effect start to that tile.
        // Otherwise the caster's tile and its magic start point for its current facing are used.
        Point2D pos = originx >= 0 ? new Point2D (originx, originy ) : attacker.getPosition();
        Vector3 src_pos = originx >= 0 ? pos.ToVec3 () : caster.getMagicStartPos(dir);
        
        // 物理攻撃なら範囲にいる奴に攻撃する
        if (magic.mGraphic == EGraphicType.Invalid )
        {
            // A spell with no graphic is a melee hit on the tile in front, handled entirely by
            // swing.
            swing(caster, magic);
            return;
        }

        // 特殊系 特殊加工が必要な場合はここですべて派生しとくんだゾ
        for (int i = 0; i < magic.mSpecialNum; i++)
        {
            // Specials are checked in slot order: Mine, Wall, HolyField and Counter return at
            // once, so specials in later slots never run. Random swaps magic in mid-loop, and the
            // loop then carries on over the new spell's slots from the same index.
            ESpecial special = magic.mSpecial[i];
            if (special == ESpecial.Mine)
            {
                placeObj(EObjType.Mine , caster, magic);
                // 何もできないように
                return;
            }
            if (special == ESpecial.Wall )
            {
                placeObj(EObjType.Wall, caster, magic);
                // 何もできないように
                return;
            }
            if (special == ESpecial.HolyField )
            {
                placeObj(EObjType.HolyField , caster, magic);
                // 何もできないように
                return;
            }
            if (special == ESpecial.Counter )
            {
                caster.setCounter(magic);
                mpWorld.getCharaManager().setAttackWait(30);
                mpAudio.playSE(ESeID.M_Barrier);
                return;
            }
            if (special == ESpecial.Random )
            {
                magic = castRandomEffect(ERandomType.Magic , caster);
                // noneで作られたら何もしない
                if (magic == null)
                {
                    // A random effect that already did its work (or nothing) returns null; the
                    // caster's turn ends here with a short wait and no spell is cast.
                    mpWorld.getCharaManager().setAttackWait(30);
                    caster.endTurn();
                    return;
                }
            }
            if (special == ESpecial.Suicide)
            {
                // 村でなければ
                if (!mpWorld.isVillage())
                {
                    // Suicide empties the caster's current MP by adding its negative, except in
                    // the village.
                    caster.gainMP(-caster.getStatus().MP,false);
                }
            }
            if (special == ESpecial.World || special == ESpecial.Heaven )
            {
                // World and Heaven each request one UI inversion before any line is cast.
                mpWorld.getUIManager().invertOnce();
            }
        }

        // 地上エフェクトによる振動
        if (IsGroundShake(magic.mGraphic))
        {
            // Cast-time shakes are separate from the hit shake in hitMagic; ground shake wins over
            // quake, and with the current flag table no graphic has both.
            mpWorld.getCharaManager().getAkari().shakeCamera(0.5f, 1.5f, true);
        }
        else if (IsQuake(magic.mGraphic))
        {
            mpWorld.getCharaManager().getAkari().shakeCamera(0.7f, 2.0f, true);
        }

        // 画面エフェクト
        if (HasScreen(magic.mGraphic))
        {
            // The UI screen effect is keyed by the graphic type itself.
            mpWorld.getUIManager().emitMagicEffect(magic.mGraphic);
        }
        // 広範囲の3WAY範囲系
        if (magic.mArea == EArea.WLINE)
        {
            // Side lines are offset one tile to each side of the facing. For a diagonal facing
            // each side offset is also moved one step back against the facing.
            Point2D right = GameUtil.GetHVFromEDirec(GameUtil.TurnRight(attacker.getDirec()));
            Point2D left = GameUtil.GetHVFromEDirec(GameUtil.TurnLeft(attacker.getDirec()));
            if (GameUtil.isSkew(attacker.getDirec()))
            {
                Point2D revdir = GameUtil.GetHVFromEDirec(attacker.getDirec()) * -1;
                right += revdir;
                left += revdir;
            }

            // The centre line is cast first as the main line; the two side lines reuse its effect
            // and shift the visual start by the same offset as the grid origin.
            effect = castEachSpell(pos, dir, src_pos, attacker, magic);
            castEachSpell(pos + right, dir, src_pos + right.ToVec3(), attacker, magic, false, effect);
            castEachSpell(pos + left, dir, src_pos + left.ToVec3(), attacker, magic, false, effect);
        }
        else if (magic.mArea == EArea.FBLINE)
        {
            // Front and back lines share one origin and start point; only the back one is
            // secondary.
            effect = castEachSpell(pos, attacker.getDirec(), src_pos, attacker, magic , true);
            dir = GameUtil.Reverse(dir);
            castEachSpell(pos, dir, src_pos, attacker, magic, false, effect);
        }
        else if (magic.mArea == EArea.CROSS || magic.mArea == EArea.SELFCROSS || magic.mArea == EArea.AREA2 || magic.mArea == EArea.AREA3)
        {
            // Four lines two rotations apart cover the facing, both perpendiculars and the
            // reverse. AREA2 and AREA3 also take this path, but their hit checks only scan on the
            // main call.
            EDirec10 right = GameUtil.RotateRightTwice(dir);
            EDirec10 left = GameUtil.RotateLeftTwice(dir);
            EDirec10 rev = GameUtil.Reverse(dir);
            effect = castEachSpell(pos, attacker.getDirec(), src_pos, attacker, magic , true );
            castEachSpell(pos, right, src_pos, attacker, magic, false, effect);
            castEachSpell(pos, left, src_pos, attacker, magic, false, effect);
            castEachSpell(pos, rev, src_pos, attacker, magic, false, effect);
        }
        else if (magic.mArea == EArea.WAY3)
        {
            // Three lines: the facing plus one rotation each way.
            EDirec10 right = GameUtil.RotateRight(dir);
            EDirec10 left = GameUtil.RotateLeft(dir);
            effect = castEachSpell(pos, attacker.getDirec(), src_pos, attacker, magic , true );
            castEachSpell(pos, right, src_pos, attacker, magic, false, effect);
            castEachSpell(pos, left, src_pos, attacker, magic, false, effect);
        }
        // 直線の魔法
        else
        {
            // Every other area is cast as one main line in the caster's facing.
            effect = castEachSpell(pos, caster.getDirec(), src_pos, caster, magic );
        }
        // Cast sounds depend on the graphic. Falling rocks, ice and meteors also give the main
        // effect a chained impact sound.
        switch (magic.mGraphic)
        {
            case EGraphicType.FireBall:
                mpAudio.playSE(ESeID.M_FireShot);
                break;
            case EGraphicType.Explosion :
                mpAudio.playSE(ESeID.M_Explosion);
                break;
            case EGraphicType.WideLaser:
                mpAudio.playSE(ESeID.M_WideBeam);
                break;
            case EGraphicType.Laser:
                mpAudio.playSE(ESeID.Laser);
                break;
            case EGraphicType.Missile:
                mpAudio.playSE(ESeID.Missiles);
                break;
            case EGraphicType.Thunder:
                mpAudio.playSE(ESeID.M_Thunder);
                break;
            case EGraphicType.TBall:
                mpAudio.playSE(ESeID.LightningBall);
                break;
            case EGraphicType.Blade:
                mpAudio.playSE(ESeID.Sabre);
                break;
            case EGraphicType.Ctarai:
                mpAudio.playSE(ESeID.Result);
                break;
            case EGraphicType.Potion:
                mpAudio.playSE(ESeID.ThrowBottle);
                break;
            case EGraphicType.StormF :
                mpAudio.playSE(ESeID.WindNoise);
                break;
            case EGraphicType.StormI:
                mpAudio.playSE(ESeID.WindNoise);
                break;
            case EGraphicType.StormW:
                mpAudio.playSE(ESeID.WindNoise);
                break;
            case EGraphicType.StormH:
                mpAudio.playSE(ESeID.WindNoise);
                break;
            case EGraphicType.StormD:
                mpAudio.playSE(ESeID.WindNoise);
                break;
            case EGraphicType.Quake:
                mpAudio.playSE(ESeID.M_Quake);
                break;
            case EGraphicType.QuakeS:
                mpAudio.playSE(ESeID.M_Quake);
                break;
            case EGraphicType.QuakeW:
                mpAudio.playSE(ESeID.M_Quake);
                break;
            case EGraphicType.Bubble:
                mpAudio.playSE(ESeID.M_Barrier);
                break;
            case EGraphicType.BubbleB:
                mpAudio.playSE(ESeID.M_Barrier);
                break;
            case EGraphicType.BubbleS:
                mpAudio.playSE(ESeID.M_Barrier);
                break;
            case EGraphicType.Shield:
                mpAudio.playSE(ESeID.M_Barrier);
                break;
            case EGraphicType.BigIce:
                mpAudio.playSE(ESeID.MeteorFall);
                effect.setChainSound(ESeID.MeteorHit);
                break;
            case EGraphicType.BigRock:
                mpAudio.playSE(ESeID.MeteorFall);
                effect.setChainSound(ESeID.MeteorHit);
                break;
            case EGraphicType.Meteor:
                mpAudio.playSE(ESeID.MeteorFall);
                effect.setChainSound(ESeID.MeteorHit);
                break;
            default:
                // Graphics without a dedicated sound use the fire-shot sound unless the spell
                // targets only the caster's own tile.
                if (magic.mArea != EArea.SELF)
                {
                    mpAudio.playSE(ESeID.M_FireShot);
                }
                break;
        }
        // ボスは壁を残します
        if (caster.isBoss() && magic.hasSpecial(ESpecial.AfterWall))
        {
            // After the spell, a boss with AfterWall places walls with a fresh physical spell
            // named Firewall that uses the original spell's area. placeObj therefore fills the
            // same calcArea tiles around the cast origin.
            Magic wall = new Magic();
            wall.setup("Firewall", 10, 0, magic.mArea, EGraphicType.Invalid, EElemental.None, 0);
            placeObj(EObjType.Wall, caster, wall, pos);
        }
    }

    /// <summary>
    /// Resolves one line or direction of a spell and returns the effect that chained impacts were
    /// attached to. For secondary calls that spawn no effect (singletons), the passed main_effect
    /// is returned so callers keep attaching to the main one; null is returned if no effect exists.
    /// </summary>
    EffectBase castEachSpell(Point2D origin, EDirec10 direc, Vector3 src_pos, CharaBase caster, Magic magic, bool is_main = true, EffectBase main_effect = null)
    {
        EHitType ongrid;
        Point2D endpos;

        List<Point2D> hit_pos = new List<Point2D>();
        List<CharaBase> hit_chara = new List<CharaBase>();

        // 範囲に対してそのような判定を返すか
        ongrid = checkMagicHit(origin, direc, magic , out endpos, ref hit_pos, ref hit_chara, is_main , IsBreath(magic.mGraphic ));
        int powerless = magic.isPowerless() ? 1 : 0;

        // endpos is the grid hit point; dest_pos is its world position and may be changed below
        // for visual placement only.
        Vector3 dest_pos = endpos.ToVec3();

        // 飛翔系のエフェクトならレイブロックとして壁の手前に表示
        if (!IsStand (magic.mGraphic) && ongrid == EHitType.HitWall )
        {
            // Projectile-type effects that hit a wall are pulled back so they stop at the wall
            // face instead of inside it.
            dest_pos = mpWorld.getDungeonManager().getWallHitOffset(dest_pos, direc );
        }
        if (IsSingleton(magic.mGraphic))
        {
            // Singletons override the wall adjustment and play entirely at their start point.
            dest_pos = src_pos;
        }

        // 揺れ設定
        if (is_main)
        {
            // Only the main line sets the shake. A miss or a powerless spell means no shake;
            // otherwise power above 20 gives Weak (0.2 for 0.5 s) and 20 or less gives Ping, for
            // example power 25 gives Weak.
            setupShake((ongrid == EHitType.NoHit || powerless == 1) ? EShakePower.None : (magic.mPower > 20 ? EShakePower.Weak : EShakePower.Ping));
        }

        // ボスの魔法は魔物に当たらない
        if (caster.isBoss() && hit_chara.Count > 0 )
        {
            if (magic.mArea == EArea.SELF)
            {
                // A boss's self-area spell drops only enemy characters; other areas drop enemies
                // and bosses, so a boss never damages monsters.
                hit_chara.RemoveAll((chara) => chara.isEnemy());
            }
            else
            {
                hit_chara.RemoveAll((chara) => chara.isEnemy() || chara.isBoss());
            }
        }
        // power less時は範囲内は味方のみ
        if (magic.isPowerless () && caster.isEnemy() && magic.mArea != EArea.AREA1 )
        {
            // A powerless spell cast by an enemy outside AREA1 skips Akari and friends and affects
            // only the remaining characters.
            hit_chara.RemoveAll((chara) => chara.isAkari() || chara.isFriend());
        }

        // キャラクター全体魔法
        if (IsStand(magic.mGraphic) && hit_chara.Count > 0)
        {
            // Each hit character takes damage immediately and gets its own effect at its tile. The
            // first one becomes the main effect. If IsStand holds but nobody was hit, the else
            // branch below spawns a single effect at dest_pos instead.
            for (int i = 0, imax = hit_chara.Count; i < imax; i++)
            {
                hit_chara[i].dealDamage(caster, magic);

                EffectBase et = castEffect(magic, direc, src_pos, hit_chara[i].getPosition().ToVec3());
                if (i == 0)
                {
                    et.setAsMainAttack();
                    main_effect = et;
                }
                if (magic.isPowerless())
                {
                    // Powerless effects are tied to a target character rather than given an impact
                    // chain.
                    et.setAsPowerLess();
                    et.setTargetChara(hit_chara[i]);
                }
                else
                {
                    et.setChainEffect(getHitEffect(magic.mElemental), hit_chara[i]);
                    // A match on the target's weak element against either of the spell's two
                    // elements adds a second WeakHit chain on top of the normal hit.
                    if (GameUtil.isSameElemental(hit_chara[i].getStatus().WeakElement, magic.mElemental,magic.mElemental2 ))
                    {
                        et.setChainEffect(EAlterEffectID.WeakHit , hit_chara[i]);
                    }
                }
            }   
        }
        else
        {
            // セカンダリは何もしない
            if (IsSingleton(magic.mGraphic) && !is_main )
            {
            }
            // 通常範囲
            else
            {
                // main_effect is replaced here even on secondary calls, so each non-singleton line
                // attaches its chains to its own effect.
                main_effect = castEffect(magic, direc, src_pos, dest_pos);
                if (is_main)
                {
                    main_effect.setAsMainAttack();
                }
                if (magic.isPowerless())
                {
                    main_effect.setAsPowerLess();
                }
                // 壁との着弾効果
                if (ongrid == EHitType.HitWall && !IsSingleton(magic.mGraphic) )
                {
                    // The wall impact is a position chain at the adjusted point with its flag
                    // false, and is added only for non-singleton effects.
                    main_effect.setChainEffect(getHitEffect(magic.mElemental), dest_pos, false);
                }
            }
            if (main_effect == null )
            {
                // Returns before damage is dealt, so hit characters are only damaged when some
                // effect exists to carry their chains.
                return null;
            }

            // Damage lands now, at cast time; the chained effects only show it later.
            for (int i = 0, imax = hit_chara.Count; i < imax; i++)
            {
                hit_chara[i].dealDamage(caster, magic);
                if (magic.isPowerless())
                {
                    main_effect.setTargetChara(hit_chara[i]);
                }
                else
                {
                    main_effect.setChainEffect(getHitEffect(magic.mElemental), hit_chara[i]);
                    if (GameUtil.isSameElemental(hit_chara[i].getStatus().WeakElement, magic.mElemental,magic.mElemental2 ))
                    {
                        main_effect.setChainEffect(EAlterEffectID.WeakHit, hit_chara[i]);
                    }
                }
            }
        }

        // 召喚魔法の場合
        if (magic.isSummon())
        {
            // Summons show black smoke and a sound at the grid end point.
            main_effect.setChainEffect(EAlterEffectID.SmokeBlack, endpos.ToVec3 ());
            main_effect.setChainSound(ESeID.Smoke);
            // 召喚チェイン
            for (int i = 0; i < Magic.cSpecialMax; i++)
            {
                // Scans every special slot up to Magic.cSpecialMax, not just mSpecialNum. A later
                // summon special overwrites an earlier reservation of the same kind, and Golem or
                // Kotarou are warped if already a friend.
                switch (magic.mSpecial[i])
                {
                    case ESpecial.S_angora:
                        reserveSummon(EEnemyID.SiberiaChild, endpos);
                        break;
                    case ESpecial.S_golem:
                        if (!getWorld().getCharaManager().hasFriend(EEnemyID.Golem))
                        {
                            reserveSummon(EEnemyID.Golem, endpos);
                        }
                        else
                        {
                            reserveWarp(EEnemyID.Golem, endpos);
                        }
                        break;
                    case ESpecial.S_skelton:
                        reserveSummon(EEnemyID.Skelton, endpos);
                        break;
                    case ESpecial.S_slime:
                        reserveSummon(EEnemyID.Slime, endpos);
                        break;
                    case ESpecial.S_paradin:
                        reserveSummon(EEnemyID.Paladin, endpos);
                        break;
                    case ESpecial.S_spirit:
                        reserveSummon(EEnemyID.Spirit, endpos);
                        break;
                    case ESpecial.S_tank:
                        reserveSummon(EEnemyID.Tank, endpos);
                        break;
                    case ESpecial.S_shikigami:
                        reserveSummon(EEnemyID.Shikigami, endpos);
                        break;
                    case ESpecial.S_kotarou:
                        if (!getWorld().getCharaManager().hasFriend(EEnemyID.Kotarou))
                        {
                            reserveSummon(EEnemyID.Kotarou, endpos);
                        }
                        else
                        {
                            reserveWarp(EEnemyID.Kotarou, endpos);
                        }
                        break;
                }
            }
            // *除外*
            hit_pos.Clear();
        }

        // ブレス系の場合ヒット位置にチェイン着弾エフェクトを表示
        // *これに対し指定すると確発生するので注意
        if (hit_pos.Count > 0)
        {
            // Breath spawns a new standalone effect on every recorded tile and every hit
            // character's tile except the end point; hit_pos is extended first, and the loop bound
            // is read afterwards so those additions are included.
            if (IsBreath (magic.mGraphic))
            {
                for (int i = 0, imax = hit_chara.Count; i < imax; i++)
                {
                    hit_pos.Add(hit_chara[i].getPosition());
                }
                for (int i = 0, imax = hit_pos.Count; i < imax ; i++)
                {
                    // 元データに対する着弾は作らない
                    if (hit_pos[i] != endpos)
                    {
                        Vector3 place = hit_pos[i].ToVec3();
                        castEffect(magic, direc, place, place);
                    }
                }
            }
            else
            {
                // Fire-based magic marks plain tiles with the ground impact; other elements reuse
                // their character hit effect. The flag passed along is is_main.
                EAlterEffectID alter = MagicGenerator.GetBasicElemental(magic.mElemental) == EBasicElemental.Fire ? getGroundHitEffect() : getHitEffect(magic.mElemental);
                for (int i = 0, imax = hit_pos.Count; i < imax; i++)
                {
                    main_effect.setChainEffect(alter , hit_pos[i].ToVec3 (), is_main);
                }
            }
        }

        // ウォーターランパート
        FloorObjManager objman = mpWorld.getFloorObjManager();
        // If the floor has a burning wall and the spell has a water element, every Wall-type floor
        // object inside this line's calcArea is marked for removal, not only burning ones.
        if (objman.hasBurningWall () && magic.hasBasicElement(EBasicElemental.Water ))
        {
            List<Point2D> area = calcArea(origin, direc, magic.mArea);
            for (int i = 0, imax = area.Count; i < imax; i++)
            {
                FloorObj obj = objman.getFloorObjSafe(area[i]);
                if (obj && obj.getType() == EObjType.Wall)
                {
                    obj.reserveDestroy();
                }
            }
        }

        return main_effect;
    }

    void reserveSummon(EEnemyID id, Point2D pos)
    {
        // The tile is shared with reserveWarp; only hitMagic applies and clears the ID.
        mReservedEnemy = id;
        mReservedPos = pos;
    }

    void reserveWarp(EEnemyID id, Point2D pos)
    {
        // Overwrites mReservedPos too, so a warp reserved after a summon moves both to this tile.
        mReservedWarp = id;
        mReservedPos = pos;
    }

    // エフェクトの到着地点を取得
    public EHitType checkMagicHit(Point2D origin, EDirec10 direc, Magic magic, out Point2D hit_pos, ref List<Point2D> hit_area, ref List<CharaBase> hit_chara, bool is_main, bool cover_all )
    {
        // Fills hit_area and hit_chara (appending to the caller's lists), sets hit_pos and returns
        // the strongest hit type found. Each area family uses its own scan, and several of them
        // compare EHitType values by enum order.
        EHitType result = EHitType.NoHit;
        // 自分固定・前方地点・WAY3も直線で判定していい1
        if (magic.mArea == EArea.Front || magic.mArea == EArea.WLINE  || magic.mArea == EArea.FBLINE || magic.mArea == EArea.WAY3 || magic.mArea == EArea.CROSS  || magic.mArea == EArea.SELFCROSS)
        {
            // 1マスごとに汎用ラインチェック
            Point2D hv = GameUtil.GetHVFromEDirec(direc);
            // With Pierce the scan continues past characters, but a wall always stops it.
            bool isPierce = magic.hasSpecial(ESpecial.Pierce);
            // SELFCROSSで自分判定も行う
            if (magic.mArea == EArea.SELFCROSS && is_main)
            {
                // Stepping back one tile first makes the first step land on the origin, so
                // SELFCROSS also tests the caster's own tile.
                origin -= hv;
            }

            // Walks up to cMaxLength tiles. For example, with Pierce and characters at steps 2 and
            // 4 and no wall, both are added, result stays HitChara, and hit_pos ends on step 6.
            for (int i = 0; i < cMaxLength; i++)
            {
                origin += hv;
                // 半端を除くためのオリジナル
                if (cover_all)
                {
                    // Breath records every tile crossed, including ones holding characters or
                    // walls.
                    hit_area.Add(origin);
                }

                EHitType hit = mpWorld.hitAny(origin);
                if (hit != EHitType.NoHit)
                {
                    if (hit == EHitType.HitChara)
                    {
                        hit_chara.Add(mpWorld.findChara(origin));
                    }
                    result = hit;
                    hit_pos = origin;
                    if (!isPierce || result == EHitType.HitWall)
                    {
                        return result;
                    }
                }
            }
            // Reached when the scan did not stop early: hit_pos is the last tile walked, even if
            // earlier hits were recorded.
            hit_pos = origin;
            return result;
        }
        // 範囲系扇　前方3x3はloopで処理
        else if (magic.mArea == EArea.FAN || magic.mArea == EArea.LFAN || magic.mArea == EArea.FORWARD || magic.mArea == EArea.THROW )
        {
            // result starts at HitGround so an empty fan still counts as ground and floor objects
            // react.
            result = EHitType.HitGround ; // 特殊 何もない場合もfloorobjのためにhitgroundにする

            List<Point2D> pos = calcArea(origin, direc, magic.mArea);
            for (int i = 0, imax = pos.Count; i < imax; i++)
            {
                EHitType hit = mpWorld.hitAny(pos[i]);
                if (hit == EHitType.HitChara)
                {
                    hit_chara.Add(mpWorld.findChara(pos[i]));
                }
                else
                {
                    // Any tile without a character, walls included, goes into hit_area.
                    hit_area.Add(pos[i]);
                }

                if (hit > result)
                {
                    result = hit;
                }
            }

            int dist;
            // Reported end distance: FAN and FORWARD 2, LFAN and THROW 3, and one less on a
            // diagonal except FORWARD; a diagonal LFAN ends 2 steps out.
            if (magic.mArea == EArea.FAN || magic.mArea == EArea.FORWARD )
            {
                dist = 2;
            }
            else
            {
                dist = 3;
            }
            if (magic.mArea != EArea.FORWARD && GameUtil.isSkew(direc))
            {
                dist--;
            }
            hit_pos = origin + GameUtil.GetHVFromEDirec(direc) * dist;
        }
        // 自分指定
        else if (magic.mArea == EArea.SELF)
        {
            // Self-targeting always reports a character hit on the origin.
            hit_chara.Add(mpWorld.findChara(origin));
            hit_pos = origin;
            return EHitType.HitChara;
        }
        // 前方１か
        else if (magic.mArea == EArea.AREA1 )
        {
            // Reports HitChara even when the tile is empty; an empty tile is recorded in hit_area
            // instead.
            Point2D pos = origin + GameUtil.GetHVFromEDirec(direc);
            CharaBase chara = mpWorld.findChara(pos);
            if (chara)
            {
                hit_chara.Add( chara );
            }
            else
            {
                hit_area.Add(pos);
            }
            hit_pos = pos;
            return EHitType.HitChara ;
        }
        // 前方2か
        else if (magic.mArea == EArea.AREA2 || magic.mArea == EArea.AREA3 || magic.mArea == EArea.AREA4 )
        {
            // AREA2 reports its end 2 tiles ahead, AREA3 and AREA4 4 tiles ahead.
            Point2D dest = origin + GameUtil.GetHVFromEDirec(direc)* (magic.mArea == EArea.AREA2 ? 2 : 4);

            // 判定用　メインのみ
            if (is_main)
            {
                // Only the main call scans, skipping the origin tile and leaving walls out of
                // hit_area. Secondary CROSS-style calls for AREA2 and AREA3 therefore report NoHit
                // and add nothing.
                List<Point2D> pos = calcArea(origin, direc, magic.mArea);
                for (int i = 0, imax = pos.Count; i < imax; i++)
                {
                    if (pos[i] == origin)
                    {
                        continue;
                    }
                    EHitType hit = mpWorld.hitAny(pos[i]);
                    if (hit == EHitType.HitChara)
                    {
                        hit_chara.Add(mpWorld.findChara(pos[i]));
                    }
                    else if (hit != EHitType.HitWall )
                    {
                        hit_area.Add(pos[i]);
                    }

                    if (hit > result)
                    {
                        result = hit;
                    }
                }
            }
            else
            {
                result = EHitType.NoHit;
            }

            // メテオ系はencounter回避
            if (IsSingleton(magic.mGraphic ))
            {
                // Singletons report the origin as their hit point and turn any non-character
                // result into HitGround.
                hit_pos = origin;
                if (result != EHitType.HitChara )
                {
                    result = EHitType.HitGround;
                }
            }
            else
            {
                hit_pos = dest;
            }
            return result;
        }
        else if (magic.mArea == EArea.ROCKON)
        {
            // ROCKON's area holds only occupied tiles; the first that hitAny reports as a
            // character becomes the hit point and target.
            List<Point2D> area = calcArea(origin, direc, magic.mArea);
            for (int i = 0, imax = area.Count; i < imax; i++)
            {
                hit_pos = area[i];
                EHitType hit = mpWorld.hitAny(area[i]);
                if (hit > result)
                {
                    result = hit;
                }
                if (hit == EHitType.HitChara)
                {
                    hit_chara.Add(mpWorld.findChara(area[i]));
                    return result;
                }
            }

            // 誰もいなければ壁まで直進
            hit_pos = origin;
            // With nobody found, the end point walks up to cMaxLength tiles and stops on the first
            // solid wall tile itself, not in front of it.
            Point2D hv = GameUtil.GetHVFromEDirec(direc);
            for (int i = 0; i < cMaxLength; i++)
            {
                hit_pos = hit_pos + hv;
                if (mpWorld.isSolidWall(hit_pos))
                {
                    break;
                }
            }
            return result;
        }
        else
        {
            // Areas with no case here hit nothing and end at the origin.
            hit_pos = origin;
            return EHitType.NoHit;
        }
        return result;
    }

    // エネミーの攻撃処理
    public void enemyAttack(CharaBase attacker, CharaBase target, Magic magic)
    {
        // A null spell means the enemy does nothing.
        if (magic == null) return;
        // 物理
        if (magic.mGraphic == EGraphicType.Invalid )
        {
            // G軸で2以上は届かない
            if (GameUtil.GetDistanceSkew(attacker.getPosition(), target.getPosition()) > 1)
            {
                // Physical attacks reach only targets at most 1 apart by GetDistanceSkew.
                return;
            }

            target.dealDamage(attacker, magic );
            target.showHit(true);

            // The impact effect follows the attacker's element through getHitEffect and appears at
            // the target's direct position.
            emitAlterEffect(getHitEffect(attacker.getStatus().Element ), target.getPositionDirect());
            mpAudio.playSE(ESeID.Hit2);

            if (attacker.isFriend())
            {
                // Only friends get the short wait; other physical attackers leave the wait as it
                // was.
                mpWorld.getCharaManager().setAttackWait(30);
            }
        }
        else
        {
            // Non-physical enemy attacks go through the full spell path from the attacker's own
            // tile and facing.
            castSpell(attacker, magic);
        }
    }


    // 指定地点を直線に剣激を行う
    void swing( CharaBase caster, Magic magic)
    {
        // Sets a short wait before checking anything, so even a swing at empty air takes that
        // time.
        mpWorld.getCharaManager().setAttackWait(10);

        // Casters with Attack 0 or less only play the swing sound.
        if (caster.getStatus().Attack> 0 )
        {
            CharaBase target = mpWorld.getCharaManager().findChara(caster.getFront(1));
            if (target != null)
            {
                target.dealDamage(caster, magic );
                target.showHit(true);

                // Element None falls through getHitEffect to HitFire.
                emitAlterEffect(getHitEffect(EElemental.None) , target.getPositionDirect());
                mpAudio.playSE(ESeID.Hit2);
            }
        }

        mpAudio.playSE(ESeID.Whip);
    }

    // 指定配置を配置する
    void placeObj(EObjType type, CharaBase caster, Magic magic)
    {
        // Uses the caster's own tile as the centre of the placement area.
        placeObj(type, caster, magic, caster.getPosition());
    }
    // 場所指定
    void placeObj(EObjType type, CharaBase caster, Magic magic, Point2D origin)
    {
        // The area follows calcArea for the spell's area shape and the caster's facing, around the
        // given origin.
        List<Point2D> area = calcArea(origin, caster.getDirec(), magic.mArea);
        foreach (var pos in area)
        {
            // Wall tiles are skipped entirely; other tiles get white smoke even when a floor
            // object already stands there.
            if (!mpWorld.isWall(pos))
            {
                if (mpWorld.getFloorObjManager().getFloorObj(pos) == null)
                {
                    // Only free tiles get a new object; the spell is stored on it so its later
                    // effect uses the spell's data.
                    FloorObj obj = mpWorld.getFloorObjManager().createFloorObj(type, pos, false, EFloorTheme.City);
                    if (obj != null)
                    {
                        obj.setMagic(magic);
                    }
                }
                emitAlterEffect(EAlterEffectID.SmokeWhite , pos.ToVec3());
            }
        }

        mpWorld.getCharaManager().setAttackWait(30);
        mpAudio.playSE(ESeID.Weaponset);
    }

    // ランダム効果
    public Magic castRandomEffect(ERandomType random_type, CharaBase caster )
    {
        // Picks one entry at random from the pool for the given type. Entries that yield a spell
        // return it for castSpell to cast; the rest act at once and return null, and null also
        // comes back for entries that do nothing.
        Magic magic = null;

        ERandomEffect[] ids = null;
        // Normal, Lucky and Unlucky have their own pools; any other type, including the Magic type
        // castSpell passes, uses the last pool.
        if (random_type == ERandomType.Normal)
        {
            ids = new ERandomEffect[]{
                ERandomEffect.MamonoHouse,
                ERandomEffect.MineHouse,
                ERandomEffect.Dummy,
                ERandomEffect.ItemFever,
                ERandomEffect.EveryoneHasone ,
                ERandomEffect.BeSnacks,
                ERandomEffect.LevelUp,
                ERandomEffect.Satisfied ,
                ERandomEffect.MaxRelax,
                ERandomEffect.SleepTime,
                ERandomEffect.Forbidden
            };
        }
        else if (random_type == ERandomType.Lucky)
        {
            ids = new ERandomEffect[]{
                ERandomEffect.LevelUp,
                ERandomEffect.Satisfied ,
                ERandomEffect.MaxRelax,
                ERandomEffect.SleepTime,
                ERandomEffect.BlitzUp,
                ERandomEffect.SlowLife,
                ERandomEffect.Refresh
            };
        }
        else if (random_type == ERandomType.Unlucky)
        {
            ids = new ERandomEffect[]{
                ERandomEffect.Forbidden ,
                ERandomEffect.Disappointed,
                ERandomEffect.Headache,
                ERandomEffect.LoveStorm,
                ERandomEffect.Daydream
            };
        }
        else
        {
            ids = new ERandomEffect[]{
                ERandomEffect.BlitzUp ,
                ERandomEffect.SlowLife,
                ERandomEffect.Refresh,
                ERandomEffect.Headache,
                ERandomEffect.LoveStorm,
                ERandomEffect.Daydream,
                ERandomEffect.Fluseason,
                ERandomEffect.Wilfire,
                ERandomEffect.Meteorstorm,
                ERandomEffect.SummonRandom,
                ERandomEffect.SummonEnemy,
                ERandomEffect.Diamonddust,
                ERandomEffect.Magiccopy,
                ERandomEffect.BeMilk,
                ERandomEffect.Tarai
            };
        }

        // Random.Range with int arguments excludes the upper bound, so each entry of the pool has
        // equal chance.
        switch (ids[UnityEngine.Random.Range(0, ids.Length)])
        {
            case ERandomEffect.MamonoHouse:
                break;
            case ERandomEffect.MineHouse:
                break;
            case ERandomEffect.Dummy:
                break;
            case ERandomEffect.ItemFever:
                break;
            case ERandomEffect.EveryoneHasone:
                break;
            case ERandomEffect.BeSnacks:
                break;
            case ERandomEffect.LevelUp:
                {
                    // Level up applies only when the caster is Akari; for anyone else this entry
                    // does nothing.
                    if (caster.isAkari ())
                    {
                        mpWorld.getAkari().levelUp();
                    }
                }
                break;
            case ERandomEffect.Satisfied:
                {
                    caster.gainHP(3, false);
                    caster.openBalloon(2418);
                }
                break;
            case ERandomEffect.MaxRelax:
                {
                    caster.gainMP(caster.getStatus().MaxMP, false);
                    caster.openBalloon(2419);
                }
                break;
            case ERandomEffect.SleepTime:
                {
                    // The rectangle spans the whole map size, so sleep reaches every character the
                    // area buff covers.
                    mpWorld.getCharaManager().areaBuff(EBuff.Sleep, new Rect2D(0, 0, cMaxSizeX, cMaxSizeY));
                    caster.openBalloon(2412);
                }
                break;
            case ERandomEffect.Forbidden:
                {
                    // A Revenger is attempted at Akari's getFront(-1) tile, whoever the caster is.
                    mpWorld.getCharaManager().tryCreateEnemy(EEnemyID.Revenger, mpWorld.getAkari().getFront(-1));
                    mpAudio.playSE(ESeID.Smoke);
                }
                break;
            case ERandomEffect.Disappointed:
                {
                    // Integer division: with 7 MP the caster loses 3.
                    caster.gainMP( - caster.getStatus().MP / 2, false);
                    caster.openBalloon(2420);
                }
                break;
            case ERandomEffect.BlitzUp:
                {
                    caster.addBuff(EBuff.Blitz, 0);
                }
                break;
            case ERandomEffect.SlowLife:
                {
                    // Curse is applied over an 11 by 11 Rect2D built from the caster's position.
                    mpWorld.getCharaManager().areaBuff(EBuff.Curse, new Rect2D(caster.getPosition(), 11, 11));
                    caster.openBalloon(2413);
                }
                break;
            case ERandomEffect.Refresh:
                {
                    caster.cure(EBuff.Max);
                }
                break;
            case ERandomEffect.Headache:
                {
                    caster.gainHP(-1,false);
                    caster.openBalloon(2421 );
                }
                break;
            case ERandomEffect.LoveStorm:
                {
                    caster.dealSpecial(ESpecial.Escape, null, null );
                }
                break;
            case ERandomEffect.Daydream:
                {
                    caster.addBuff(EBuff.Sleep, 0);
                }
                break;
            case ERandomEffect.Fluseason:
                {
                    mpWorld.getCharaManager().areaBuff(EBuff.Poison, new Rect2D(caster.getPosition(), 11, 11), true);
                }
                break;
            case ERandomEffect.Wilfire:
                {
                    mpWorld.getCharaManager().areaBuff(EBuff.Burned, new Rect2D(caster.getPosition(), 11, 11), true);
                }
                break;
            case ERandomEffect.Meteorstorm:
                {
                    magic = new Magic();
                    magic.setup(mpWorld.getUIManager().getMessage(9002), 40, 0, EArea.AREA3, EGraphicType.Meteor, EElemental.Fire, 0);
                    return magic;
                }
            case ERandomEffect.SummonRandom:
                {
                    magic = new Magic();
                    magic.setup(mpWorld.getUIManager().getMessage(9004), 0, 0, EArea.AREA1, EGraphicType.Smoke, EElemental.Earth, 0);
                    // The summon special is drawn from S_angora up to, but not including, S_tank,
                    // so this relies on the enum order of those specials.
                    magic.addSpecial((ESpecial)UnityEngine.Random.Range((int)ESpecial.S_angora, (int)ESpecial.S_tank));
                    return magic;
                }
            case ERandomEffect.SummonEnemy:
                {
                    Point2D place = mpWorld.getAkari().getFront(-1);
                    // Falls back to Akari's getFront(1) tile when isAny is false for the
                    // getFront(-1) tile.
                    if (!mpWorld.isAny(place))
                    {
                        place = mpWorld.getAkari().getFront(1);
                    }
                    mpWorld.getCharaManager().tryCreateEnemy(mpWorld.getCharaManager().createRandomEnemy(), place);
                    mpAudio.playSE(ESeID.Smoke);
                }
                break;
            case ERandomEffect.Diamonddust:
                {
                    magic = new Magic();
                    magic.setup(mpWorld.getUIManager().getMessage(9005), 10, 0, EArea.AREA3, EGraphicType.StormI, EElemental.Ice, 0);
                    magic.addSpecial(ESpecial.Freeze);
                    magic.addSpecial(ESpecial.Debuff);

                    return magic;
                }
            case ERandomEffect.Magiccopy:
                {
                    // Tries up to 100 random picks for a spell with a graphic; if none is found,
                    // the last pick is returned even if it is physical.
                    for (int i = 0; i < 100; i++)
                    {
                        magic = caster.getMagic(UnityEngine.Random.Range(0, caster.getMagicNum()));
                        if (magic.mGraphic != EGraphicType.Invalid)
                        {
                            break;
                        }
                    }
                    caster.openBalloon(2417);
                    return magic;
                }
            case ERandomEffect.BeMilk:
                {
                    Enemy target = mpWorld.getCharaManager().findNearEnemy(caster.getPosition(), 4, -1);
                    // Only a non-boss enemy found by findNearEnemy from the caster is removed from
                    // the manager and destroyed, leaving a milk item on its tile; otherwise the
                    // caster shows a balloon.
                    if (target != null && !target.isBoss ())
                    {
                        target.openBalloon(2416);
                        emitAlterEffect(EAlterEffectID.SmokeWhite , target.getPosition().ToVec3());
                        mpWorld.getItemManager().dropItem(mpWorld.getItemManager().createItem(EItemID.Milk), target.getPosition());
                        mpWorld.getCharaManager().removeEnemy(target.getID());
                        target.destroy();

                        mpAudio.playSE(ESeID.Smoke);
                    }
                    else
                    {
                        caster.openBalloon ( 2414 );
                    }
                }
                break;
            case ERandomEffect.Tarai:
                {
                    magic = new Magic();
                    magic.setup(mpWorld.getUIManager().getMessage(9003), 10, 0, EArea.SELF, EGraphicType.Ctarai, EElemental.Metal, 0);
                    return magic;
                }
        }
        return null;
    }

    // 範囲計算
    // 指定したギリギリの位置を取得するライン
    void addLine(Point2D origin, Point2D offset, int range, ref List<Point2D> array, int begin = 0)
    {
        // Walks range tiles starting at origin itself (i = 0). The first solid wall ends the line
        // with nothing beyond it, and tiles before begin are walked and wall-checked but not
        // added. With begin 1 and range 6 at most 5 tiles are added, none of them the origin.
        for (int i = 0; i < range; i++)
        {
            Point2D pos = origin.offset(offset.x * i, offset.y * i);

            if (mpWorld.isSolidWall(pos))
            {
                break;
            }
            if (i >= begin)
            {
                array.Add(pos);
            }
        }
    }

    // 横x縦の範囲
    void addBox(Point2D origin, int width, int height, ref List<Point2D> array)
    {
        // Arguments are half-extents plus one: width 3 covers offsets -2..2, so addBox(origin, 3,
        // 3) adds 25 tiles and (6, 6) adds 121. Walls are not checked here.
        width--;
        height--;

        for (int top = -height; top <= height; top++)
        {
            for (int sid = -width; sid <= width; sid++)
            {
                array.Add(origin.offset(sid, top));
            }
        }
    }

    // 指定の魔法からその着弾効果を取得
    public List<Point2D> calcArea(Point2D origin, EDirec10 direc, EArea area)
    {
        // Returns the tiles a spell area covers from origin and facing, possibly with duplicates;
        // addLine stops at solid walls but addBox does not.
        List<Point2D> pos = new List<Point2D>();

        // Odd enum values of EDirec10 are treated as diagonal facings.
        bool isskew = (((int)direc) % 2 == 1);
        // 前方１直線
        if (area == EArea.Front)
        {
            // Starts one tile ahead, so the caster's tile is excluded.
            Point2D hv = GameUtil.GetHVFromEDirec(direc);
            addLine(origin + hv, hv, cMaxLength, ref pos);
        }
        else if (area == EArea.WLINE )
        {
            Point2D front = GameUtil.GetHVFromEDirec(direc);
            addLine(origin + front ,front, cMaxLength, ref pos);

            // On an orthogonal facing the side lines start one tile ahead; on a diagonal they
            // start beside the caster.
            if (!isskew)
            {
                origin += front;
            }
            addLine(origin + GameUtil.GetHVFromEDirec (GameUtil.TurnRight(direc )), front, cMaxLength, ref pos);
            addLine(origin + GameUtil.GetHVFromEDirec(GameUtil.TurnLeft(direc)), front, cMaxLength, ref pos);
        }
        else if (area == EArea.FBLINE )
        {
            Point2D hv = GameUtil.GetHVFromEDirec(direc);
            addLine(origin + hv, hv, cMaxLength, ref pos);
            hv.set(-hv.x, -hv.y);
            addLine(origin + hv, hv, cMaxLength, ref pos);
        }
        else if (area == EArea.CROSS)
        {
            // Four arms, each turned by two left rotations; begin 1 keeps the origin out, so each
            // arm adds at most 5 tiles.
            for (int i = 0; i < 4; i++)
            {
                Point2D hv = GameUtil.GetHVFromEDirec(direc);
                addLine(origin, hv, cMaxLength, ref pos,1);
                direc = GameUtil.RotateLeft(GameUtil.RotateLeft(direc));
            }
        }
        else if (area == EArea.SELFCROSS )
        {
            pos.Add(origin);
            for (int i = 0; i < 4; i++)
            {
                Point2D hv = GameUtil.GetHVFromEDirec(direc);
                addLine(origin, hv, cMaxLength, ref pos,1 );
                direc = GameUtil.RotateLeft(GameUtil.RotateLeft(direc));
            }
        }
        // viper副属性　肉壁撃ち
        else if (area == EArea.WAY3)
        {
            Point2D front = GameUtil.GetHVFromEDirec(direc);
            // Each of the three lines uses begin 0, so the origin is added by every call unless it
            // is a solid wall.
            addLine(origin, front, cMaxLength, ref pos, 0);
            addLine(origin, GameUtil.GetHVFromEDirec(GameUtil.RotateRight(direc)), cMaxLength, ref pos, 0);
            addLine(origin, GameUtil.GetHVFromEDirec(GameUtil.RotateLeft(direc)), cMaxLength, ref pos, 0);
        }
        // 前方二段扇
        // wyvern予知ブレス 横に1マスずつ進行した後直線（1 3 5 3 1 想定
        else if (area == EArea.FAN || area == EArea.LFAN)
        {
            // FAN reaches 2 tiles forward and LFAN 3.
            int max_front = area == EArea.FAN ? 2 : 3;
            // タテ系（反転
            if (!isskew)
            {
                // Orthogonal shape with no walls: for FAN, 2 tiles ahead, 1 more each side of the
                // first forward tile, plus 2 tiles each side of the caster, 8 tiles in all.
                Point2D front = GameUtil.GetHVFromEDirec(direc);
                Point2D right = GameUtil.GetHVFromEDirec(GameUtil.RotateRight(direc));
                Point2D left = GameUtil.GetHVFromEDirec(GameUtil.RotateLeft(direc));
                Point2D newpos = origin + front;

                // 前方が壁でなければ
                if (!mpWorld.isSolidWall(origin + front))
                {
                    addLine(newpos, front, max_front, ref pos, 0);
                    addLine(newpos, right, max_front, ref pos, 1);
                    addLine(newpos, left, max_front, ref pos, 1);

                    // 大型扇型なら両端もつなげる
                    if (area == EArea.LFAN)
                    {
                        // LFAN widens the second forward row by one tile on each side.
                        addLine(newpos + front, right, 2, ref pos, 1);
                        addLine(newpos + front, left, 2, ref pos, 1);
                    }
                }

                // 横
                addLine(origin + right, right, 2, ref pos, 0);
                addLine(origin + left, left, 2, ref pos, 0);
            }
            else
            {
                Point2D front = GameUtil.GetHVFromEDirec(direc);
                // Diagonal shape: one tile ahead, plus max_front tiles along each turned
                // direction.
                addLine(origin , front, 2, ref pos, 1);
                Point2D toRight = GameUtil.GetHVFromEDirec(GameUtil.TurnRight (direc));
                Point2D toLeft = GameUtil.GetHVFromEDirec(GameUtil.TurnLeft(direc));
                addLine(origin, toRight, max_front + 1, ref pos, 1);
                addLine(origin, toLeft, max_front + 1, ref pos, 1);

                // 大型扇型なら両端もつなげる
                if (area == EArea.LFAN)
                {
                    addLine(origin  + front, toRight, 2, ref pos, 1);
                    addLine(origin + front, toLeft, 2, ref pos, 1);
                }
            }
        }
        else if (area == EArea.FORWARD )
        {
            Point2D hv = GameUtil.GetHVFromEDirec(direc);
            // A 3 by 3 block centred two tiles ahead.
            addBox(origin + hv * 2, 2, 2, ref pos );
        }
        else if (area == EArea.THROW)
        {
            Point2D hv = GameUtil.GetHVFromEDirec(direc);
            // A 3 by 3 block centred three tiles ahead, or two on a diagonal.
            addBox(origin + hv * (isskew  ? 2 : 3), 2, 2, ref pos);
        }
        // 自分
        else if (area == EArea.SELF)
        {
            pos.Add(origin);
        }
        // 前方１マス
        else if (area == EArea.AREA1)
        {
            Point2D hv = GameUtil.GetHVFromEDirec(direc);
            pos.Add(origin + hv);
        }
        // 前方２のエリア
        else if (area == EArea.AREA2)
        {
            addBox(origin, 3, 3, ref pos);
        }
        else if (area == EArea.AREA3)
        {
            addBox(origin, 6, 6, ref pos);
        }
        else if (area == EArea.AREA4)
        {
            // Centred on the fixed tile (8, 9) whatever the origin, as an 11 by 11 block.
            addBox(new Point2D(8, 9), 6, 6, ref pos);
        }
        // コロッサスはじめ
        else if (area == EArea.ROCKON)
        {
            // Scans a widening triangle ahead and adds only occupied tiles. right is the
            // perpendicular, two rotations from the facing, and left uses its negative.
            Point2D front = GameUtil.GetHVFromEDirec(direc);
            Point2D right = GameUtil.GetHVFromEDirec(GameUtil.RotateRightTwice(direc));
            int maxfront = 1;
            int maxright = cMaxLength;
            int maxleft = cMaxLength;
            if (!isskew)
            {
                // Row dist checks sides 0..dist-1, so row 0 checks nothing and rows widen by one
                // each step.
                for (int dist = 0; dist < cMaxLength; dist++)
                {
                    Point2D target = origin + front * dist;
                    for (int side = 0; side < dist; side++)
                    {
                        // Side 0 is the centre column; a wall there stops further centre checks,
                        // and a wall on the first row returns an empty list.
                        if (side == 0)
                        {
                            if (maxfront > 0)
                            {
                                if (mpWorld.isSolidWall(target))
                                {
                                    maxfront = 0;
                                    if (dist == 1)
                                    {
                                        return pos;
                                    }
                                }
                                else if (!mpWorld.getCharaManager().isEmpty(target))
                                {
                                    pos.Add(target);
                                }
                            }
                        }
                        else
                        {
                            // A wall at side s caps that side's reach to s, so later rows never
                            // look past it.
                            if (maxright > side)
                            {
                                Point2D hit = target + right * side;
                                if (mpWorld.isSolidWall(hit))
                                {
                                    maxright = side;
                                }
                                else if (!mpWorld.getCharaManager().isEmpty(hit))
                                {
                                    pos.Add(hit);
                                }

                            }
                            if (maxleft > side)
                            {
                                Point2D hit = target - right * side;
                                if (mpWorld.isSolidWall(hit))
                                {
                                    maxleft = side;
                                }
                                else if (!mpWorld.getCharaManager().isEmpty(hit))
                                {
                                    pos.Add(hit);
                                }

                            }
                        }
                    }
                }
            }
            else
            {
                Point2D toleft = GameUtil.GetHVFromEDirec(GameUtil.RotateLeft(direc));
                Point2D toright = GameUtil.GetHVFromEDirec(GameUtil.RotateRight(direc));
                for (int dist = 0; dist <= cMaxLength; dist++)
                {
                    // Even steps are rows dist/2 tiles ahead; odd steps fill the gap diagonally
                    // beside that row, since diagonal rows do not line up on the grid.
                    Point2D target = origin + front * (dist / 2);
                    // 通常マス
                    if (dist % 2 == 0)
                    {
                        for (int side = 0; side < dist / 2; side++)
                        {
                            if (side == 0)
                            {
                                if (maxfront > 0)
                                {
                                    if (mpWorld.isSolidWall(target))
                                    {
                                        maxfront = 0;
                                        if (dist == 2)
                                        {
                                            return pos;
                                        }
                                    }
                                    else if (!mpWorld.getCharaManager().isEmpty(target))
                                    {
                                        pos.Add(target);
                                    }
                                }
                            }
                            else
                            {
                                if (maxright > side)
                                {
                                    Point2D hit = target + right * side;
                                    if (mpWorld.isSolidWall(hit))
                                    {
                                        maxright = side;
                                    }
                                    else if (!mpWorld.getCharaManager().isEmpty(hit))
                                    {
                                        pos.Add(hit);
                                    }
                                }
                                if (maxleft > side)
                                {
                                    Point2D hit = target - right * side;
                                    if (mpWorld.isSolidWall(hit))
                                    {
                                        maxleft = side;
                                    }
                                    else if (!mpWorld.getCharaManager().isEmpty(hit))
                                    {
                                        pos.Add(hit);
                                    }

                                }
                            }
                        }
                    }
                    // 横付け
                    else
                    {
                        // Filler tiles start from the row's tile nudged one rotation each way and
                        // share the same per-side wall caps.
                        Point2D toptoleft = target + toleft;
                        Point2D toptoright = target + toright;

                        for (int side = 0; side < dist / 2; side++)
                        {
                            if (maxright > side)
                            {
                                Point2D hit = toptoright + right * side;
                                if (mpWorld.isSolidWall(hit))
                                {
                                    maxright = side;
                                }
                                else if (!mpWorld.getCharaManager().isEmpty(hit))
                                {
                                    pos.Add(hit);
                                }

                            }
                            if (maxleft > side)
                            {
                                Point2D hit = toptoleft - right * side;
                                if (mpWorld.isSolidWall(hit))
                                {
                                    maxleft = side;
                                }
                                else if (!mpWorld.getCharaManager().isEmpty(hit))
                                {
                                    pos.Add(hit);
                                }

                            }
                        }
                    }
                }
            }
        }
        return pos;
    }

    // このキャラのこの行動は他の魔法エフェクトが不要
    public bool IsStand(EGraphicType g)
    {
        // Each helper returns whether its bit is set in the graphic's flag entry; they all read
        // mGraphicProperty, which setupGraphicProperty fills.
        return (mGraphicProperty[(int)g] & cIsStand) > 0;
    }
    public bool IsBreath(EGraphicType g)
    {
        return (mGraphicProperty[(int)g] & cIsBreath) > 0;
    }
    public bool IsSingleton(EGraphicType g)
    {
        return (mGraphicProperty[(int)g] & cIsSingleton) > 0;
    }
    public bool IsGroundShake(EGraphicType g)
    {
        return (mGraphicProperty[(int)g] & cIsGroundShake) > 0;
    }

    public bool IsQuake(EGraphicType g)
    {
        return (mGraphicProperty[(int)g] & cIsQuake) > 0;
    }

    public bool HasScreen(EGraphicType g)
    {
        return (mGraphicProperty[(int)g] & cHasScreen) > 0;
    }

    // 魔法をツイートする
    public void tweetMagic(Magic magic, bool is_nowcreated = false)
    {
        // Builds a shareable text summary of the spell and hands it, with a screenshot, to
        // UIDungeonScore's share coroutine.
        UIManager ui = getWorld().getUIManager();

        System.Text.StringBuilder builder = new System.Text.StringBuilder();

        // The header message depends on level: level 1 or below picks by whether the spell was
        // just created, higher levels use one fixed message.
        builder.Append(ui.getMessage( magic.mLevel <= 1 ? (is_nowcreated ? 1311 : 1312 ) : 1313 ));
        if (getWorld().getLang() == ELanguage.JP)
        {
            builder.Append("【" + magic.mName + "】\n");
        }
        else
        {
            builder.Append(" \"" + magic.mName + "\"\n");
        }
        builder.Append(ui.getMessage(401) + ": " + magic.mPower + " / ");
        // Healing spells show a different label for their MP cost value.
        builder.Append(ui.getMessage(magic.hasSpecial(ESpecial.Heal) ? 412 : 402) + ": " + magic.mUseMP + " / ");
        if (magic.mCastTime > 0 )
        {
            builder.Append(ui.getMessage(403) + ":" + magic.mCastTime + " / ");
        }
        builder.Append(ui.getMessage(404) + ": " + ui.getMessage(MagicName.GetElementalName(magic.mElemental)));
        // A second element is appended directly after the first, with no separator.
        if (magic.mElemental2 != EElemental.Invalid)
        {
            builder.Append(ui.getMessage(MagicName.GetElementalName(magic.mElemental2)));
        }

        builder.Append(" / ");
        builder.Append(ui.getMessage(405) + ": " + ui.getMessage(MagicName.GetAreaName(magic.mArea)) + " / ");
        builder.Append(ui.getMessage(406) + ": ");
        // With no specials a single placeholder message is written; otherwise each special's name
        // follows, one space each.
        if (magic.mSpecialNum == 0 )
        {
            builder.Append(ui.getMessage(300));
        }
        else
        {
            for (int i = 0; i < magic.mSpecialNum; i++)
            {
                // The loop ends early if the first slot is None.
                if (magic.mSpecial[0] == ESpecial.None)
                {
                    break;
                }
                int message = MagicName.GetSpecialName(magic.mSpecial[i]);
                // Specials whose name lookup returns 9999 are left out of the text.
                if (message == 9999)
                {
                    continue;
                }
                builder.Append(ui.getMessage(message ) + " ");
            }
        }

        // The StringBuilder is joined with the closing message by string concatenation, which
        // turns it into text before the coroutine starts.
        getWorld().getAudio().playSE(ESeID.Weaponset);

        // スクリーンショットと共に共有する
        StartCoroutine(UIDungeonScore.seq_ShareScreen(builder + getWorld().getUIManager().getMessage(1400 )));
    }

}
