/*
 * Acts as the hub component. Awake gathers the managers on the same object, the UI and audio
 * managers, and the scene roots. Start loads the score save, initialises characters and scenarios,
 * and rebuilds the dungeon at the saved floor and turn. Other code reaches the managers, board
 * queries and progress flags through this class. saveData copies the Akari character's state and
 * the dungeon counters into SaveDataManager.score_data and can write them to disk. createSubData
 * and mergeSubData move between the main save and its .sub copy around hidden dungeons.
 */
using UnityEngine;
using System.Collections.Generic;

// 世界の管理: 各マネージャへの窓口
public class World : MonoBehaviour
{
    private DungeonManager mpDungeonManager;
    private CharaManager mpCharaManager;
    private ItemManager mpItemManager;
    private FloorObjManager mpFloorObjManager;
    private MagicManager mpMagicManager;
    private Village mpVillage;
    private UIManager mpUIManager;
    private AudioManager mpAudio;

    private Transform mRootField;
    private Transform mRootDungeon;
    private Transform mRootEffect;
    private Transform mMainCamera;
    /// <summary>
    /// Time.time at the last saveData call. Only the interval since then is added to the total play
    /// time, and it starts at 0.
    /// </summary>
    private float mLastSaveTime;

    private void Awake()
    {
        mpDungeonManager = GetComponent<DungeonManager>();
        mpCharaManager = GetComponent<CharaManager>();
        mpItemManager = GetComponent<ItemManager>();
        mpFloorObjManager = GetComponent<FloorObjManager>();
        mpMagicManager = GetComponent<MagicManager>();
        mpVillage = GetComponent<Village>();
        mpUIManager = Util.GetComponentSafe<UIManager>("UIManager");
        mpAudio = Util.GetComponentSafe<AudioManager>("AudioManager");

        mRootField = GameObject.Find("RootField").transform;
        mRootDungeon = GameObject.Find("RootDungeon").transform;
        mRootEffect = GameObject.Find("RootEffect").transform;
        mMainCamera = GameObject.Find("AkariCamera").transform;
    }

    // 起動: セーブデータの続きからダンジョンを始める
    private void Start()
    {
        // Score data must be loaded before score_data is read below.
        SaveDataManager.loadScoreData();
        mpCharaManager.init();
        mpUIManager.getScenarioManager().init();

        ScoreData score = SaveDataManager.score_data;
        mpDungeonManager.setupDungeon(score.mDungeonID, score.mFloor, score.mDungeonTurn);
        mpDungeonManager.addDungeonParam(score.mDefeatedEnemy, score.mUsedMagics, score.mUsedItems);

        // 新しいゲーム (最初の階で始まりの場面がまだ) は最初のイベント用のフロアから
        ulong opening = 1ul << (int)EScenarioID.FirstTutorial;
        // A new game only when the FirstTutorial flag is unset and the save points at dungeon 0,
        // floor 1. Otherwise the saved floor resumes normally.
        bool is_newgame = !checkProgress(opening) && score.mDungeonID == 0 && score.mFloor == 1;
        // 0 selects the opening-event floor; otherwise -1 is passed.
        mpDungeonManager.setupNewFloor(is_newgame ? 0 : -1);
        mpDungeonManager.enterDungeon();
        if (is_newgame)
        {
            mpUIManager.getScenarioManager().beginScenario(EScenarioID.FirstTutorial, opening);
        }
    }

    // マネージャ
    public Akari getAkari() { return mpCharaManager.getAkari(); }
    public AudioManager getAudio() { return mpAudio; }
    public CharaManager getCharaManager() { return mpCharaManager; }
    public DungeonManager getDungeonManager() { return mpDungeonManager; }
    public FloorObjManager getFloorObjManager() { return mpFloorObjManager; }
    public ItemManager getItemManager() { return mpItemManager; }
    public MagicManager getMagicManager() { return mpMagicManager; }
    public UIManager getUIManager() { return mpUIManager; }
    public Village getVillage() { return mpVillage; }
    public SequenceData getSequenceData() { return SequenceData.GetInstance(); }

    // シーンのルート
    public Transform getRootField() { return mRootField; }
    public Transform getRootDungeon() { return mRootDungeon; }
    public Transform getRootEffect() { return mRootEffect; }
    public Transform getMainCamera() { return mMainCamera; }

    public ELanguage getLang() { return getSequenceData().getLanguage(); }

    public bool isVillage() { return mpDungeonManager.isVillageFloor(); }

    // 会話中はアカリを止める
    public void setDialogFreeze(bool b)
    {
        getAkari().setFreeze(b);
        getAkari().getTouchInput().clearInput();
    }

    public void addTotalTurn(int turn)
    {
        SaveDataManager.score_data.mTotalTurn += turn;
    }

    // 盤面の問い合わせ
    public bool isAny(Point2D pos)
    {
        // A cell is occupied when it is out of the area, a wall, or holds a character; items and
        // floor objects do not block it.
        return isWall(pos) || findChara(pos) != null;
    }

    public bool isWall(Point2D pos)
    {
        // The out-of-area test runs first, so the dungeon manager is only asked about cells inside
        // the floor.
        return FloorData.isOutArea(pos.x, pos.y) || mpDungeonManager.isWall(pos);
    }

    public bool isSolidWall(Point2D pos)
    {
        return FloorData.isOutArea(pos.x, pos.y) || mpDungeonManager.isSolidWall(pos);
    }

    public bool isOnItem(Point2D pos)
    {
        return mpItemManager.isOnItem(pos);
    }

    public ECellType getCellType(Point2D pos)
    {
        // Cells outside the floor report as Wall.
        return FloorData.isOutArea(pos.x, pos.y) ? ECellType.Wall : mpDungeonManager.getCellType(pos);
    }

    public FloorObj getFloorObj(Point2D pos)
    {
        return mpFloorObjManager.getFloorObjSafe(pos);
    }

    public EHitType hitAny(Point2D pos)
    {
        // Walls take precedence, so a character on a wall cell still gives HitWall.
        if (isWall(pos))
        {
            return EHitType.HitWall;
        }
        return findChara(pos) != null ? EHitType.HitChara : EHitType.NoHit;
    }

    public CharaBase findChara(Point2D pos)
    {
        return mpCharaManager.findChara(pos);
    }

    // 周り8マスの空いている所 (無ければ x が -1)
    public Point2D findEmptyNeighbor(Point2D pos)
    {
        // Tries the EDirec10 values from LeftBottom to TopRight in enum order, skipping Neutral,
        // and returns the first unoccupied neighbour found. The result is (-1, -1) when every
        // neighbour is blocked.
        for (EDirec10 d = EDirec10.LeftBottom; d <= EDirec10.TopRight; ++d)
        {
            Point2D p = pos + GameUtil.GetHVFromEDirec(d);
            if (d != EDirec10.Neutral && !isAny(p))
            {
                return p;
            }
        }
        return new Point2D(-1, -1);
    }

    // 進行フラグ
    public bool checkProgress(ulong flag)
    {
        // True if any bit of flag is set, so a multi-bit mask tests for any of its bits, not all
        // of them.
        return (SaveDataManager.getProgress() & flag) != 0;
    }

    public void doneProgress(ulong flag)
    {
        SaveDataManager.setProgress(flag);
    }

    // 現在の状態をスコアデータに写してセーブする
    public void saveData(bool is_write)
    {
        Akari akari = getAkari();
        SaveDataManager.score_data.mDungeonID = mpDungeonManager.getDungeonID();
        SaveDataManager.score_data.mFloor = mpDungeonManager.getFloor();
        // このダンジョンで降りた一番深い階
        SaveDataManager.score_data.mMaxFloor = Mathf.Max(SaveDataManager.score_data.mMaxFloor, SaveDataManager.score_data.mFloor);
        SaveDataManager.score_data.mDungeonTurn = mpDungeonManager.getTurn();
        SaveDataManager.score_data.mDefeatedEnemy = mpDungeonManager.getDefeatedEnemy();
        SaveDataManager.score_data.mUsedMagics = mpDungeonManager.getUsedMagic();
        SaveDataManager.score_data.mUsedItems = mpDungeonManager.getUsedItem();
        SaveDataManager.score_data.mMoney = akari.getMoney();
        SaveDataManager.score_data.mAkariLevel = akari.getStatus().Level;
        SaveDataManager.score_data.mAkariEXP = akari.getStatus().EXP;
        SaveDataManager.score_data.mAkariHP = akari.getStatus().HP;
        SaveDataManager.score_data.mAkariMP = akari.getStatus().MP;
        SaveDataManager.score_data.mAkariEquipItem = (int)akari.getEquipItem();
        // Identification flags are rewritten for every item ID index up to the array length.
        for (int i = 0; i < SaveDataManager.score_data.mItemIdentified.Length; ++i)
        {
            SaveDataManager.score_data.mItemIdentified[i] = akari.isIndentified((EItemID)i);
        }
        // The items and magics lists are replaced with new lists on each save, so they hold only
        // the current inventory.
        SaveDataManager.score_data.mItems = new List<ItemScore>();
        for (int i = 0; i < akari.getItemNum(); ++i)
        {
            SaveDataManager.score_data.mItems.Add(new ItemScore(akari.getItem(i).id, akari.getItem(i).magic));
        }
        // For example, with the previous save at 100 s and the time now 160 s, this adds 60 s.
        SaveDataManager.score_data.mTotalTime += Time.time - mLastSaveTime;
        mLastSaveTime = Time.time;
        SaveDataManager.score_data.mMagics = new List<Magic>();
        for (int i = 0; i < akari.getMagicNum(); ++i)
        {
            SaveDataManager.score_data.mMagics.Add(akari.getMagic(i));
        }
        // With is_write false, only the in-memory score data changes.
        if (is_write)
        {
            SaveDataManager.saveScoreData();
        }
    }

    // 隠しダンジョンに入る前のセーブを .sub に写しておく
    public void createSubData(int dungeonid)
    {
        // The current state is written first, so the .sub copy matches the moment of entering.
        saveData(true);
        SaveDataManager.copyCurrent2Subdata();
    }

    // 隠しダンジョンから .sub のセーブに戻る (進行と、そこで手に入れたバッジは残す)
    public void mergeSubData()
    {
        // The badge item ID is derived from the current dungeon's offset from DiamondCrevasse in
        // the sub-dungeon list.
        EItemID badge = (EItemID)(128 + mpDungeonManager.getDungeonID() - (int)EMySubDungeonList.DiamondCrevasse);
        // Badge ownership and progress are read before the restore, because resumeSub2Current and
        // loadScoreData replace the current data.
        bool has_badge = getAkari().hasItem(badge);
        ulong progress = SaveDataManager.getProgress();
        SaveDataManager.resumeSub2Current();
        SaveDataManager.loadScoreData();
        // Reapplies the progress reached in the hidden dungeon onto the restored save.
        SaveDataManager.setProgress(progress);
        if (has_badge)
        {
            // The badge is appended with null magic to the restored item list, and the merged data
            // is then written.
            SaveDataManager.score_data.mItems.Add(new ItemScore(badge, null));
        }
        SaveDataManager.saveScoreData();
    }
}
