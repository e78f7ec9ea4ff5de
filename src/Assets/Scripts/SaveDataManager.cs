/*
 * Saves and loads the player's progress and the game settings as binary files under the persistent
 * data path, holding both in static fields that other code reads and edits directly. Score data is
 * written field by field in a fixed order that loadScoreData reads back identically, led by a
 * version number and carrying a checksum over a few key fields. A missing, wrong-version or
 * checksum-failing file is replaced by freshly initialized data. Each save rotates two backup
 * copies, and separate calls copy the file to and from a sub file. Config data follows the same
 * pattern with its own version.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

// スコア板
public struct ItemScore
{
    public EItemID id;
    /// <summary>
    /// Written and read only for items where ItemManager.IsMagicMagicite is true; for other items
    /// it stays unset.
    /// </summary>
    public Magic magic;

    public ItemScore(EItemID _id, Magic _magic)
    {
        id = _id;
        magic = _magic;
    }
};

// コンフィグ
public struct ConfigData
{
    public int mVersion;
    public int mLanguage;
    public int mBGMVolume;
    public int mSEVolume;
    public bool mIsFullScreen;
    public int mResolusionWidth;
    public int mResolusionHeight;
    public int mGraphicQuality;
    public int mSaveDataNum;
    public string mJoyStickSetting;
    public string mKeySettings;
    public bool mIsInitialized;
    /// <summary>
    /// Indexed by (int)EConfig; being an array, copies of the struct still share the same flags.
    /// </summary>
    public bool[] mMisc;
    public const int cMiscMax = 99;

    public bool isMiscOn(EConfig term) { return mMisc[(int)term]; }
    public void setMisc(EConfig term, bool b) { mMisc[(int)term] = b; }
    public void toggleMisc(EConfig term)
    {
        const bool Alt = true;
        // XOR with true flips the flag.
        mMisc[(int)term] ^= Alt;
    }
};

public class SaveDataManager
{
    /// <summary>
    /// Written first in every save; a file carrying any other value is discarded on load.
    /// </summary>
    public const int cCurrentSaveDataVersion = 101;
    static public ScoreData score_data;
    static public ConfigData config_data;

    /// <summary>
    /// Top of the config volume scale; AudioManager multiplies by 0.05, so 20 maps to full volume.
    /// </summary>
    public const int cMaxVolume = 20;
    public const int cConfigVersion = 101;

    //--- score_dataの初期化，ハッシュを作る
    static public void initScoreData()
    {
        // 設定
        score_data.mVersion = cCurrentSaveDataVersion;
        score_data.mProgress = 0;
        score_data.mProgress2 = 0;
        score_data.mTotalTime = 0.0f;
        score_data.mTotalTurn = 0;
        score_data.mDungeonID = 0;
        score_data.mFloor = 1;
        score_data.mMaxFloor = 1;

        score_data.mDungeonTurn = 0;
        score_data.mMoney = 0;
        score_data.mAkariLevel = 1;
        score_data.mAkariEXP = 0;
        score_data.mAkariHP = 300;
        score_data.mAkariMP = 40;
        score_data.mAkariEquipItem = -1;  // -1: なし
        // The score arrays and lists are allocated here, so loadScoreData must call this before
        // reading into them.
        score_data.mItemIdentified = new bool[(int)EItemID.UnknownItemMax];
        // Every hashed field has been set above, so this hash matches the defaults.
        score_data.mHash = getHash();

        score_data.mReputation = new int[ScoreData.cCharacterMax];
        score_data.mReservedGoods = -1; // -1:なし  
        score_data.mThrowMagics = 0;
        score_data.mDepositItem = 0;

        score_data.mGreedSeed = 0;
        score_data.mGreedBought = 0;

        score_data.mDefeatedEnemy = 0;
        score_data.mUsedMagics = 0;
        score_data.mUsedItems = 0;

        score_data.mUnknownReserved = new int[ScoreData.cReserveMax];

        score_data.mItems = new List<ItemScore>();
        score_data.mMagics = new List<Magic>();

        DebugEngine.SYS_REPORT("initScoreData...");
    }

    // データのハッシュ値
    static int getHash()
    {
        // Only progress, dungeon ID, floor, money and HP (cast to int) feed the value. For fresh
        // data: 0 + (0 + 49) % 62 + (0 + 300 * 29) % 41 = 0 + 49 + 8 = 57.
        return (int)((score_data.mProgress << 4) % 754)
            + (score_data.mDungeonID * 97 + score_data.mFloor * 49) % 62
            + (score_data.mMoney * 68 + (int)score_data.mAkariHP * 29) % 41;
    }

    // データファイルの名前
    static string getScoreDatName()
    {
        // The slot number follows "score0", so slot 0 gives score00.dat.
        return Application.persistentDataPath + "/score0" + config_data.mSaveDataNum + ".dat";
    }

    // データを保存する
    static public void saveScoreData()
    {
        // The backup runs before File.Create truncates the current file.
        backupScoreData();

        using (var w = new BinaryWriter(File.Create(getScoreDatName())))
        {
            // バージョンが最優先 
            // ---Version 101(0820 Ver.)
            score_data.mVersion = cCurrentSaveDataVersion;
            w.Write(score_data.mVersion);

            // メインデータ
            w.Write(score_data.mProgress);
            w.Write(score_data.mProgress2);
            w.Write(score_data.mTotalTime);
            w.Write(score_data.mTotalTurn);
            w.Write(score_data.mDungeonID);
            w.Write(score_data.mFloor);
            w.Write(score_data.mMaxFloor);

            w.Write(score_data.mDungeonTurn);
            w.Write(score_data.mMoney);

            w.Write(score_data.mAkariLevel);
            w.Write(score_data.mAkariEXP);
            w.Write(score_data.mAkariHP);
            w.Write(score_data.mAkariMP);
            w.Write(score_data.mAkariEquipItem); //-1: なし
            // The count is written so the reader knows how many flags follow.
            w.Write((int)EItemID.UnknownItemMax);  // アイテムの総数
            for (int i = 0, i_max = (int)EItemID.UnknownItemMax; i < i_max; ++i)
            {
                w.Write(score_data.mItemIdentified[i]);
            }
            // Recomputed at save time, so the stored hash matches the fields written with it.
            score_data.mHash = getHash();
            w.Write(score_data.mHash);

            for (int i = 0; i < ScoreData.cCharacterMax; ++i)
            {
                w.Write(score_data.mReputation[i]);
            }
            w.Write(score_data.mReservedGoods);
            w.Write(score_data.mThrowMagics);
            w.Write(score_data.mDepositItem);

            w.Write(score_data.mGreedSeed);
            w.Write(score_data.mGreedBought);

            w.Write(score_data.mDefeatedEnemy);
            w.Write(score_data.mUsedMagics);
            w.Write(score_data.mUsedItems);

            for (int i = 0; i < ScoreData.cReserveMax; ++i)   // Ver.101
            {
                w.Write(score_data.mUnknownReserved[i]);
            }

            // Each item writes its id and, only for magicite items, a full magic record;
            // loadScoreData applies the same test to know whether a record follows.
            w.Write(score_data.mItems.Count);
            for (int i = 0, i_max = score_data.mItems.Count; i < i_max; ++i)
            {
                w.Write((int)score_data.mItems[i].id);
                if (ItemManager.IsMagicMagicite(score_data.mItems[i].id))
                {
                    WriteMagic(w, score_data.mItems[i].magic);
                }
            }

            // Spells are written as a count followed by that many magic records.
            w.Write(score_data.mMagics.Count);
            for (int i = 0, i_max = score_data.mMagics.Count; i < i_max; ++i)
            {
                WriteMagic(w, score_data.mMagics[i]);
            }

            DebugEngine.SYS_REPORT("[SaveDataManager] Successfully saved.");
        }
    }

    // バックアップを作る
    static void backupScoreData()
    {
        // Keeps two generations: the old .bak moves to .bak2, then the current file becomes .bak;
        // missing files are skipped.
        string path = getScoreDatName();
        string backup = path + ".bak";
        if (File.Exists(backup))
        {
            File.Copy(backup, path + ".bak2", true);
        }

        if (File.Exists(path))
        {
            File.Copy(path, backup, true);
        }
    }

    // 全滅セーブなどの為に現在のデータを複製する
    static public void copyCurrent2Subdata()
    {
        string dat = getScoreDatName();
        // File.Copy throws if the main file does not exist; any earlier .sub file is overwritten.
        File.Copy(dat, dat + ".sub", true);
    }
    // 全滅セーブから復帰する為に複製したデータを元に戻す
    static public void resumeSub2Current()
    {
        string dat = getScoreDatName();
        // Only the file is restored; score_data stays unchanged until loadScoreData runs.
        File.Copy(dat + ".sub", dat, true);
    }

    // スコアデータを読む
    static public void loadScoreData()
    {
        string path = getScoreDatName();

        // Resets the fields and allocates the arrays and lists that the reads below fill, so a
        // missing or rejected file leaves defaults.
        initScoreData();

        if (!File.Exists(path))
        {
            // No file yet: the defaults are written as a new save.
            saveScoreData();
            return;
        }

        using (var r = new BinaryReader(File.OpenRead(path)))
        {
            score_data.mVersion = r.ReadInt32();
            if (score_data.mVersion != cCurrentSaveDataVersion)
            {
                // Closing the reader releases the file so saveScoreData can recreate it;
                // backupScoreData then keeps the rejected file as .bak.
                r.Close();
                initScoreData();
                saveScoreData();
                DebugEngine.SYS_REPORT("[SaveDataManager] Version is invalid. ScoreData is initialized.");
                return;
            }

            // Types and order mirror saveScoreData exactly; a change to one must be made in the
            // other.
            score_data.mProgress = r.ReadUInt64();
            score_data.mProgress2 = r.ReadUInt64();
            score_data.mTotalTime = r.ReadSingle();
            score_data.mTotalTurn = r.ReadInt32();
            score_data.mDungeonID = r.ReadInt32();
            score_data.mFloor = r.ReadInt32();
            score_data.mMaxFloor = r.ReadInt32();

            score_data.mDungeonTurn = r.ReadInt32();
            score_data.mMoney = r.ReadInt32();
            score_data.mAkariLevel = r.ReadInt32();
            score_data.mAkariEXP = r.ReadInt32();
            score_data.mAkariHP = r.ReadSingle();
            score_data.mAkariMP = r.ReadInt32();
            score_data.mAkariEquipItem = r.ReadInt32();
            // The flag count comes from the file, not from the current enum size.
            int item_max = r.ReadInt32();
            for (int i = 0; i < item_max; ++i)
            {
                score_data.mItemIdentified[i] = r.ReadBoolean();
            }
            score_data.mHash = r.ReadInt32();

            for (int i = 0, i_max = ScoreData.cCharacterMax; i < i_max; ++i)
            {
                score_data.mReputation[i] = r.ReadInt32();
            }
            score_data.mReservedGoods = r.ReadInt32();
            score_data.mThrowMagics = r.ReadInt32();
            score_data.mDepositItem = r.ReadInt32();
            score_data.mGreedSeed = r.ReadInt32();
            score_data.mGreedBought = r.ReadInt32();

            score_data.mDefeatedEnemy = r.ReadInt32();
            score_data.mUsedMagics = r.ReadInt32();
            score_data.mUsedItems = r.ReadInt32();

            for (int i = 0; i < ScoreData.cReserveMax; ++i)   // Ver.101
            {
                score_data.mUnknownReserved[i] = r.ReadInt32();
            }

            int item_count = r.ReadInt32();
            for (int i = 0; i < item_count; ++i)
            {
                ItemScore itemScore = new ItemScore();
                itemScore.id = (EItemID)r.ReadInt32();
                if (ItemManager.IsMagicMagicite(itemScore.id))
                {
                    itemScore.magic = new Magic();
                    ReadMagic(r, itemScore.magic);
                }
                score_data.mItems.Add(itemScore);
            }

            int magic_count = r.ReadInt32();
            for (int i = 0; i < magic_count; ++i)
            {
                Magic m = new Magic();
                ReadMagic(r, m);
                score_data.mMagics.Add(m);
            }

            // ハッシュ値が異なっていれば中断、初期化
            if (score_data.mHash != getHash())
            {
                r.Close();
                initScoreData();
                saveScoreData();
                DebugEngine.SYS_REPORT("[SaveDataManager] Data is invalid. ScoreData is initialized.");
                return;
            }
        }
    }

    /// <summary>
    /// Field order must match ReadMagic one to one; BinaryWriter writes strings with a length
    /// prefix that ReadString consumes.
    /// </summary>
    static void WriteMagic(BinaryWriter w, Magic magic)
    {
        w.Write(magic.mName);
        w.Write(magic.mLevel);
        w.Write(magic.mMaxLevel);
        w.Write(magic.mPower);
        w.Write(magic.mBasePower);
        w.Write(magic.mHPower);
        w.Write(magic.mUseMP);
        w.Write(magic.mBaseUseMP);
        w.Write((int)magic.mArea);
        w.Write((int)magic.mGraphic);
        w.Write((int)magic.mElemental);
        w.Write((int)magic.mElemental2);
        for (int i = 0; i < Magic.cSpecialMax; ++i)
        {
            w.Write((int)magic.mSpecial[i]);
        }
        w.Write(magic.mSpecialNum);
        w.Write(magic.mCastTime);
        w.Write(magic.mEXP);
        w.Write(magic.mMagicFlag);
        w.Write(magic.mPrefixName);
        w.Write(magic.mRandBonus);
    }

    /// <summary>
    /// Fills an existing Magic instead of returning a new one; mSpecial is written element by
    /// element, so it must already hold Magic.cSpecialMax slots.
    /// </summary>
    static void ReadMagic(BinaryReader r, Magic magic)
    {
        magic.mName = r.ReadString();
        magic.mLevel = r.ReadInt32();
        magic.mMaxLevel = r.ReadInt32();
        magic.mPower = r.ReadInt32();
        magic.mBasePower = r.ReadInt32();
        magic.mHPower = r.ReadInt32();
        magic.mUseMP = r.ReadInt32();
        magic.mBaseUseMP = r.ReadInt32();
        magic.mArea = (EArea)r.ReadInt32();
        magic.mGraphic = (EGraphicType)r.ReadInt32();
        magic.mElemental = (EElemental)r.ReadInt32();
        magic.mElemental2 = (EElemental)r.ReadInt32();
        for (int i = 0; i < Magic.cSpecialMax; ++i)
        {
            magic.mSpecial[i] = (ESpecial)r.ReadInt32();
        }
        magic.mSpecialNum = r.ReadInt32();
        magic.mCastTime = r.ReadInt32();
        magic.mEXP = r.ReadInt32();
        magic.mMagicFlag = r.ReadInt32();
        magic.mPrefixName = r.ReadString();	// Ver.100 受取も忘れずに
        magic.mRandBonus = r.ReadSingle();
    }

    #region// アクセサ（Very Hardcoded）

    static public ulong getProgress() { return score_data.mProgress; }
    static public void setProgress(ulong flag)
    {
        // Flags are OR-ed in, so this can set progress bits but never clear them.
        score_data.mProgress |= flag;
    }

    static public int getReputation(ETalkCharacter chara) { return score_data.mReputation[(int)chara]; }
    static public void addReputation(ETalkCharacter chara)
    {
        ++score_data.mReputation[(int)chara];
    }
    static public void setReputation(ETalkCharacter chara, int like) { score_data.mReputation[(int)chara] = like; }

    // 踏破判定
    static public bool isOverFloor(int dungeonid, int floor)
    {
        // True if the save has reached a later dungeon, or this dungeon or later with mMaxFloor at
        // least floor. With dungeon 1 and max floor 5: (0, 20) is true, (1, 5) true, (1, 6) false.
        return ((score_data.mDungeonID >= dungeonid + 1)
            || (score_data.mDungeonID >= dungeonid && score_data.mMaxFloor >= floor));
    }
    #endregion


    //-------------------------
    // コンフィグデータ初期化
    static public void initConfigData()
    {
        config_data.mVersion = cConfigVersion;
        // 0 on a Japanese system, otherwise 1; Master casts this to ELanguage.
        config_data.mLanguage = (Application.systemLanguage == SystemLanguage.Japanese ? 0 : 1);
        // Volumes use the 0 to cMaxVolume scale.
        config_data.mBGMVolume = 16;
        config_data.mSEVolume = 16;
        config_data.mIsFullScreen = false;
        config_data.mResolusionWidth = 1280;
        config_data.mResolusionHeight = 720;
        config_data.mGraphicQuality = 2;
        config_data.mSaveDataNum = 0;
        config_data.mJoyStickSetting = string.Empty;
        config_data.mKeySettings = string.Empty;
        config_data.mIsInitialized = false;
        config_data.mMisc = new bool[ConfigData.cMiscMax];
    }

    // データファイルの名前
    static string getConfigDatName()
    {
        return Application.persistentDataPath + "/config.dat";
    }

    // コンフィグデータをセーブする
    static public void saveConfigData()
    {
        // Write order must match loadConfigData.
        using (var w = new BinaryWriter(File.Create(getConfigDatName())))
        {
            w.Write(config_data.mVersion);
            w.Write(config_data.mLanguage);
            w.Write(config_data.mBGMVolume);
            w.Write(config_data.mSEVolume);
            w.Write(config_data.mIsFullScreen);
            w.Write(config_data.mResolusionWidth);
            w.Write(config_data.mResolusionHeight);
            w.Write(config_data.mGraphicQuality);
            w.Write(config_data.mSaveDataNum);
            w.Write(config_data.mJoyStickSetting);
            w.Write(config_data.mKeySettings);
            w.Write(config_data.mIsInitialized);
            for (int i = 0; i < ConfigData.cMiscMax; ++i)
            {
                w.Write(config_data.mMisc[i]);
            }
        }
    }

    // コンフィグデータをロードする
    static public void loadConfigData()
    {
        if (!File.Exists(getConfigDatName()))
        {
            initConfigData();
            saveConfigData();
            return;
        }

        // A bad version is handled after the using block, so the reader has closed the file before
        // saveConfigData recreates it.
        bool is_invalid = false;

        using (var r = new BinaryReader(File.OpenRead(getConfigDatName())))
        {
            config_data.mVersion = r.ReadInt32();
            if (config_data.mVersion != cConfigVersion)
            {
                is_invalid = true;
            }
            else
            {
                config_data.mLanguage = r.ReadInt32();
                config_data.mBGMVolume = r.ReadInt32();
                config_data.mSEVolume = r.ReadInt32();
                config_data.mIsFullScreen = r.ReadBoolean();
                config_data.mResolusionWidth = r.ReadInt32();
                config_data.mResolusionHeight = r.ReadInt32();
                config_data.mGraphicQuality = r.ReadInt32();
                config_data.mSaveDataNum = r.ReadInt32();
                config_data.mJoyStickSetting = r.ReadString();
                config_data.mKeySettings = r.ReadString();
                config_data.mIsInitialized = r.ReadBoolean();
                // initConfigData does not run when a valid file exists, so the array is allocated
                // here before the flags are read.
                config_data.mMisc = new bool[ConfigData.cMiscMax];
                for (int i = 0; i < ConfigData.cMiscMax; ++i)
                {
                    config_data.mMisc[i] = r.ReadBoolean();
                }
            }
        }

        if (is_invalid)
        {
            initConfigData();
            saveConfigData();
        }
    }
};
