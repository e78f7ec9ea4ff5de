/*
 * Plays background music and sound effects through CRI Atom sources on this object and its
 * children. Awake indexes the effect sources by cue name and the music sources by child object.
 * startBGM loads the requested track's cue sheet and plays it. When the track changes, startBGM
 * first stops the old one and removes its sheet a few seconds later in a coroutine. mBGM,
 * mCurrentBGM and mIsBGMPlay are shared by startBGM and stopBGM so that one track is tracked at a
 * time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour
{
    CriAtomSource mBGM;
    /// <summary>
    /// Track last started; startBGM compares it with the request and uses it to pick which cue
    /// sheet to remove.
    /// </summary>
    EBGMID mCurrentBGM;
    bool mIsBGMPlay = false;

    /// <summary>
    /// Last animation frame passed to playWalk; repeating the same frame produces no footstep.
    /// </summary>
    int mLastImageID;
    /// <summary>
    /// Selects which footstep cue plays next; flipped on every accepted frame.
    /// </summary>
    bool mWalkFlag;

    private const int cSEMax = (int)ESeID.Max;
    /// <summary>
    /// Indexed by (int)EBGMID; cBGMMax is const, so it can size this array although it is declared
    /// below.
    /// </summary>
    private CriAtomSource[] mBGMList = new CriAtomSource[cBGMMax];
    private const int cBGMMax = 6;
    private CriAtomSource[] mSEList = new CriAtomSource[cSEMax];

    private void Awake()
    {
        // Maps each ESeID name to its value, so a source whose cue name equals an enum name lands
        // in that slot; sources with other cue names are ignored.
        Dictionary<string, ESeID> se_ids = new Dictionary<string, ESeID>();
        for (ESeID i = ESeID.None; i < ESeID.Max; ++i)
        {
            se_ids.Add(i.ToString(), i);
        }

        CriAtomSource[] sources = GetComponents<CriAtomSource>();
        foreach (CriAtomSource source in sources)
        {
            if (se_ids.ContainsKey(source.cueName))
            {
                mSEList[(int)se_ids[source.cueName]] = source;
            }
        }

        // Music sources come from the child objects BGM01 to BGM05 and are matched to EBGMID here
        // by position, not by cue name.
        mBGMList[(int)EBGMID.DungeonDay] =
            transform.Find("BGM01").GetComponent<CriAtomSource>();
        mBGMList[(int)EBGMID.DungeonNight] =
            transform.Find("BGM02").GetComponent<CriAtomSource>();
        mBGMList[(int)EBGMID.DungeonSunset] =
            transform.Find("BGM03").GetComponent<CriAtomSource>();
        mBGMList[(int)EBGMID.DungeonBoss] =
            transform.Find("BGM04").GetComponent<CriAtomSource>();
        mBGMList[(int)EBGMID.Village] =
            transform.Find("BGM05").GetComponent<CriAtomSource>();
    }

    public void startBGM(EBGMID id = EBGMID.DungeonDay)
    {
        // Restarting the track already playing does nothing; a different track stops the current
        // one and schedules removal of its cue sheet.
        if (mIsBGMPlay)
        {
            if (mCurrentBGM != id)
            {
                stopBGM();
                StartCoroutine(seq_removeCueSheet(mCurrentBGM));
            }
            else
            {
                return;
            }
        }

        // Each track has its own cue sheet, added before Play so the source can find its cue.
        switch (id)
        {
            case EBGMID.DungeonDay:
                CriAtom.AddCueSheet("DungeonBGM00", "DungeonBGM00.acb", "DungeonBGM00.awb", null);
                break;
            case EBGMID.DungeonNight:
                CriAtom.AddCueSheet("DungeonBGM01", "DungeonBGM01.acb", "DungeonBGM01.awb", null);
                break;
            case EBGMID.DungeonSunset:
                CriAtom.AddCueSheet("DungeonBGM02", "DungeonBGM02.acb", "DungeonBGM02.awb", null);
                break;
            case EBGMID.DungeonBoss:
                CriAtom.AddCueSheet("BossBGM00", "BossBGM00.acb", "BossBGM00.awb", null);
                break;
            case EBGMID.Village:
                CriAtom.AddCueSheet("VillageBGM", "VillageBGM.acb", "VillageBGM.awb", null);
                break;
        }

        mBGM = mBGMList[(int)id];
        mCurrentBGM = id;

        mBGM.Play();
        // The release time on the shared player is set after each Play and shapes how the track
        // tails off when stopBGM later calls Stop.
        mBGM.player.SetEnvelopeReleaseTime(2000);
        mIsBGMPlay = true;
    }

    // BGM停止
    public void stopBGM()
    {
        if (mIsBGMPlay)
        {
            mBGM.Stop();
            mIsBGMPlay = false;
        }
    }

    // 現在BGM再生中か？
    public bool isBGMPlay()
    {
        return mIsBGMPlay;
    }

    //! 停止後にCueSheetを破棄しないとなにかよくない
    IEnumerator seq_removeCueSheet(EBGMID id)
    {
        // The 3-second delay lets the stopped track finish releasing before its sheet goes; the
        // names match those added in startBGM.
        yield return new WaitForSeconds(3.0f);

        switch (id)
        {
            case EBGMID.DungeonDay:
                CriAtom.RemoveCueSheet("DungeonBGM00");
                break;
            case EBGMID.DungeonNight:
                CriAtom.RemoveCueSheet("DungeonBGM01");
                break;
            case EBGMID.DungeonSunset:
                CriAtom.RemoveCueSheet("DungeonBGM02");
                break;
            case EBGMID.DungeonBoss:
                CriAtom.RemoveCueSheet("BossBGM00");
                break;
            case EBGMID.Village:
                CriAtom.RemoveCueSheet("VillageBGM");
                break;
        }
    }

    // SE再生
    public void playSE(ESeID id)
    {
        // Slots with no matching source stay null and are skipped without sound.
        if (mSEList[(int)id] != null)
        {
            mSEList[(int)id].Play();
        }
    }

    // 歩行SEを交互に再生する
    public void playWalk(int image_id)
    {
        const bool Alt = true;

        // Example: frames 3, 3, 4 play Footstep2, nothing, then Footstep.
        if (mLastImageID == image_id) { return; }
        mLastImageID = image_id;
        mWalkFlag ^= Alt;

        playSE(mWalkFlag ? ESeID.Footstep2 : ESeID.Footstep);
    }

    // 交互歩行をリセットする
    public void resetWalk()
    {
        // After a reset the next step plays Footstep2, and a frame id of 0 right after a reset is
        // ignored.
        mLastImageID = 0;
        mWalkFlag = false;
    }

    // コンフィグの数値からサウンドレベルを作る
    public static void AdjustConfigVolume()
    {
        // Config volumes run from 0 to SaveDataManager.cMaxVolume (20); times 0.05 maps them to
        // 0.0 to 1.0, so the default 16 becomes 0.8.
        CriAtom.SetCategoryVolume("BGM", SaveDataManager.config_data.mBGMVolume * 0.05f);
        CriAtom.SetCategoryVolume("SE", SaveDataManager.config_data.mSEVolume * 0.05f);
    }
}
