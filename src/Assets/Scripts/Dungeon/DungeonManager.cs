/*
 * Drives a dungeon run as one Unity component: it reads the floor table once when the object
 * wakes, keeps the running counters of the current run (dungeon id, floor, turn, kills, magic and
 * item uses), and builds or tears down each floor. enterDungeon starts two endless coroutines, one
 * advancing turns after every character update and one drawing after each physics step.
 * enterNextFloor changes the floor number, saves and raises the entering flag; seq_NextFloor then
 * deletes the old floor, calls setupNewFloor and starts at most one progress-gated scenario.
 * setupNewFloor picks a FloorInfo keyed by dungeon id times 1000 plus floor, builds terrain by
 * floor type, places characters, items and objects, then sets lighting and music. Game over and
 * clear run timed coroutines that end in scenarios.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ダンジョン管理(生成など)を司るキャラクター
/// </summary>
public class DungeonManager : MonoBehaviour
{
    // メンバー変数
    private World mpWorld;
    /// <summary>
    /// Sibling components looked up with GetComponent in Awake, so they must sit on this same
    /// GameObject; the DungeonCreator is plain-constructed there instead.
    /// </summary>
    private CharaManager mpCharaManager;
    private DungeonResource mpDungeonResource;
    private DungeonCreator mpDungeonCreator;

    /// <summary>
    /// Counters of the run in progress; setupDungeon and resetFloor replace it with a new
    /// DungeonParam rather than clearing fields.
    /// </summary>
    private DungeonParam mDungeonParam = new DungeonParam(0);
    /// <summary>
    /// Holds the run that resetFloor just ended: it takes mDungeonParam right before that field is
    /// given a new object, so later changes to the live run do not reach it. The getLast* methods
    /// read it.
    /// </summary>
    private DungeonParam mLastDungeonParam = new DungeonParam(0);

    /// <summary>
    /// Built anew by setupNewFloor on each floor; the wall, room and free-point queries further
    /// down all read it through getFloorData.
    /// </summary>
    private FloorData mCurrentFloorData;                                 // フロアデータ(リソース)
    /// <summary>
    /// Key is DungeonID * 1000 + Floor, so dungeon 2 floor 15 is 2015; floors must stay below 1000
    /// for keys not to collide. Filled once by loadFloorInfo.
    /// </summary>
    private Dictionary<int, FloorInfo> mFloorInfoArray = new Dictionary<int, FloorInfo>();  // フロアパラメータ(静的データ)

    /// <summary>
    /// Set true by enterNextFloor before seq_NextFloor starts and cleared by that coroutine only
    /// after the new floor is built and a further second has passed.
    /// </summary>
    private bool mIsFloorEntering;              // フロア移行中

    /// <summary>
    /// The four light objects found by name in Awake; setLights switches them so that exactly one
    /// is active.
    /// </summary>
    private GameObject mSunLight;
    private GameObject mMoonLight;
    private GameObject mSunsetLight;
    private GameObject mBurnLight;

    /// <summary>
    /// Row chosen by setupNewFloor; on floors above 100 its FloorType and EnemyNum may be changed
    /// after lookup.
    /// </summary>
    private FloorInfo mCurrentFloorInfo;

    /// <summary>
    /// フロアデータを取得
    /// </summary>
    public FloorData getFloorData()
    {
        return mCurrentFloorData;
    }

    #region public methods - Dungeon ID

    /// <summary>
    /// Dungeon id of the live run; the scenario and clear logic below compares it with 0 to 3 and
    /// with the EMySubDungeonList range.
    /// </summary>
    public int getDungeonID()
    {
        return mDungeonParam.dungeon_id;
    }

    #endregion
    #region public methods - Turn

    /// <summary>
    /// ターン経過させる
    /// </summary>
    public void addTurn()
    {
        // Called once per pass of seq_Turn, after every character has finished its update.
        this.mDungeonParam.turn++;
    }

    /// <summary>
    /// 現在のターン数を取得する
    /// </summary>
    public int getTurn()
    {
        return this.mDungeonParam.turn;
    }

    #endregion
    #region public methods - Floor

    /// <summary>
    /// フロアを進める
    /// </summary>
    public void addFloor()
    {
        // Used by enterNextFloor when no explicit floor is given.
        this.mDungeonParam.floor++;
    }

    /// <summary>
    /// 現在のフロア(階層)を取得する
    /// </summary>
    public int getFloor()
    {
        return this.mDungeonParam.floor;
    }

    #endregion
    #region public methods - Result parameters

    /// <summary>
    /// 敵の討伐数を加算する
    /// </summary>
    public void addDefeatedEnemy()
    {
        // The three result counters only grow by one here; addDungeonParam overwrites them
        // wholesale, for example when restoring a run.
        this.mDungeonParam.defeated_enemy++;
    }

    /// <summary>
    /// 討伐数を取得する
    /// </summary>
    public int getDefeatedEnemy()
    {
        return this.mDungeonParam.defeated_enemy;
    }

    /// <summary>
    /// 魔法使用回数を加算する
    /// </summary>
    public void addUsedMagic()
    {
        this.mDungeonParam.used_magic++;
    }

    /// <summary>
    /// 魔法使用回数を取得する
    /// </summary>
    public int getUsedMagic()
    {
        return this.mDungeonParam.used_magic;
    }

    /// <summary>
    /// 道具使用回数を加算する
    /// </summary>
    public void addUsedItem()
    {
        this.mDungeonParam.used_item++;
    }

    /// <summary>
    /// 道具使用回数を取得する
    /// </summary>
    public int getUsedItem()
    {
        return this.mDungeonParam.used_item;
    }

    #endregion

    #region public methods - Last dungeon parameters

    /// <summary>
    /// 最後のダンジョンのフロアを取得する
    /// </summary>
    /// <returns></returns>
    public int getLastFloor()
    {
        // Meaningful only after resetFloor has run; before that mLastDungeonParam is the
        // DungeonParam(0) set at construction.
        return this.mLastDungeonParam.floor;
    }

    /// <summary>
    /// 最後のダンジョンのターン数を取得する
    /// </summary>
    /// <returns></returns>
    public int getLastTurn()
    {
        return this.mLastDungeonParam.turn;
    }

    /// <summary>
    /// 最後のダンジョンの討伐数を取得する
    /// </summary>
    /// <returns></returns>
    public int getLastDefeatedEnemy()
    {
        return this.mLastDungeonParam.defeated_enemy;
    }

    /// <summary>
    /// 最後のダンジョンの魔法使用回数を取得する
    /// </summary>
    /// <returns></returns>
    public int getLastUsedMagic()
    {
        return this.mLastDungeonParam.used_magic;
    }

    /// <summary>
    /// 最後のダンジョンの道具使用回数を取得する
    /// </summary>
    /// <returns></returns>
    public int getLastUsedItem()
    {
        return this.mLastDungeonParam.used_item;
    }

    #endregion

    /// <summary>
    /// フロア移動中はtrue
    /// </summary>
    public bool isFloorEntering()
    {
        return mIsFloorEntering;
    }

    /// <summary>
    /// Relies on enum order: every EFloorType declared before HiddenRoom_Start counts as a normal
    /// floor. Needs setupNewFloor to have chosen a FloorInfo first.
    /// </summary>
    public bool isNormalFloor()
    {
        return this.getCurrentFloorInfo().FloorType < EFloorType.HiddenRoom_Start;
    }

    /// <summary>
    /// True only on the village floor type, which setupNewFloor builds with its own generator and
    /// no random layout.
    /// </summary>
    public bool isVillageFloor()
    {
        return (this.getCurrentFloorInfo().FloorType == EFloorType.VillageFloor);
    }

    /// <summary>
    /// 起動処理
    /// </summary>
    private void Awake()
    {
        // Gathers sibling components, finds the lights and loads the floor table here so that
        // everything is ready before enterDungeon or setupNewFloor can be called.
        this.mpWorld = this.GetComponent<World>();
        this.mpCharaManager = this.GetComponent<CharaManager>();
        this.mpDungeonResource = this.GetComponent<DungeonResource>();
        this.mpDungeonCreator = new DungeonCreator();

        // GameObject.Find only returns active objects, so each named light must be active in the
        // scene when this component wakes or the later SetActive calls will fail on null.
        this.mSunLight = GameObject.Find("SunLight");
        this.mMoonLight = GameObject.Find("MoonLight");
        this.mSunsetLight = GameObject.Find("SunsetLight");
        this.mBurnLight = GameObject.Find("BurnLight");
        this.loadFloorInfo();
    }

    /// <summary>
    /// フロア情報をロードして配列化する(1回のみ)
    /// </summary>
    private void loadFloorInfo()
    {
        // Maps each enemy name to its enum value so the CSV can name enemies as text; the loop
        // covers Invalid up to but not including Max.
        Dictionary<string, EEnemyID> eny_tbl = new Dictionary<string, EEnemyID>();
        for (EEnemyID eid = EEnemyID.Invalid; eid < EEnemyID.Max; eid++)
        {
            eny_tbl.Add(eid.ToString(), eid);
        }

        // The text asset must exist under a Resources folder at GameData/DungeonInfo; the rows are
        // split on newlines and then on commas.
        TextAsset text = Resources.Load("GameData/DungeonInfo") as TextAsset;
        List<string> info_row = text.text.Split('\n').ToList<string>();
        // The first two rows are header rows and are dropped before parsing.
        info_row.RemoveAt(0);
        info_row.RemoveAt(0);
        foreach (string str_line in info_row)
        {
            List<string> str_list = str_line.Split(',').ToList<string>();
            // Skips rows with fewer than nine cells or an empty first cell, such as a blank
            // trailing line after the final newline.
            if (str_list.Count < 9 || str_list[0] == string.Empty)
            {
                continue;
            }

            // Column layout: 0 dungeon id, 1 floor, 2 to 4 enemy lists, 5 item group, 6 floor type
            // as an integer, 7 attrition as a float, 8 enemy count.
            FloorInfo floor_data = new FloorInfo();
            floor_data.DungeonID = Util.SmartParse(str_list[0]);
            floor_data.Floor = Util.SmartParse(str_list[1]);
            floor_data.MainEnemy = new List<EEnemyID>();
            floor_data.RareEnemy = new List<EEnemyID>();
            floor_data.FearEnemy = new List<EEnemyID>();

            // i = 2 fills MainEnemy, 3 fills RareEnemy, 4 fills FearEnemy; a cell such as "A|B"
            // adds two entries, an empty cell adds none, and a name missing from eny_tbl throws
            // KeyNotFoundException from the dictionary indexer.
            for (int i = 2; i <= 4; ++i)
            {
                List<EEnemyID> eid_array = (i == 2) ? floor_data.MainEnemy : ((i == 3) ? floor_data.RareEnemy : floor_data.FearEnemy);
                if (str_list[i] != string.Empty)
                {
                    List<string> eny_rows = str_list[i].Split('|').ToList<string>();
                    for (int j = 0, j_len = eny_rows.Count; j < j_len; ++j)
                    {
                        eid_array.Add(eny_tbl[eny_rows[j]]);
                    }
                }
            }

            floor_data.ItemGroupID = Util.SmartParse(str_list[5]);
            floor_data.FloorType = (EFloorType)Util.SmartParse(str_list[6]);

            floor_data.Attrition = Util.SmartParseFloat(str_list[7]);
            floor_data.EnemyNum = Util.SmartParse(str_list[8]);

            // A later row with the same dungeon and floor overwrites the earlier one; dungeon 1
            // floor 5 is stored at 1005.
            mFloorInfoArray[floor_data.DungeonID * 1000 + floor_data.Floor] = floor_data;
        }
    }

    /// <summary>
    /// 現在のフロア情報を取得する
    /// </summary>
    /// <returns></returns>
    public FloorInfo getCurrentFloorInfo()
    {
        return this.mCurrentFloorInfo;
    }

    /// <summary>
    /// ダンジョン開始情報を設定する
    /// </summary>
    /// <param name="dungeonID"></param>
    /// <param name="begin_floor"></param>
    /// <param name="turn"></param>
    public void setupDungeon(int dungeonID = 0, int begin_floor = 1, int turn = 1)
    {
        // Builds a fresh DungeonParam and then sets floor and turn, so the result counters are
        // whatever the DungeonParam(int) constructor leaves them at.
        this.mDungeonParam = new DungeonParam(dungeonID);
        this.mDungeonParam.floor = begin_floor;
        this.mDungeonParam.turn = turn;
    }

    /// <summary>
    /// ダンジョン結果情報を設定する
    /// </summary>
    /// <param name="defeated_enemy"></param>
    /// <param name="used_magics"></param>
    /// <param name="used_items"></param>
    public void addDungeonParam(int defeated_enemy, int used_magics, int used_items)
    {
        // Assigns the three counters outright instead of adding to them.
        this.mDungeonParam.defeated_enemy = defeated_enemy;
        this.mDungeonParam.used_magic = used_magics;
        this.mDungeonParam.used_item = used_items;
    }

    /// <summary>
    /// ダンジョンを開始する
    /// </summary>
    public void enterDungeon()
    {
        // ターン経過のコルーチンの開始
        this.StartCoroutine(this.seq_Turn());

        // 描画のコルーチンの開始
        this.StartCoroutine(this.seq_Draw());

        // Light shadows follow the RichMode config flag: Hard when it is on, None when off.
        this.setShadow(SaveDataManager.config_data.isMiscOn(EConfig.RichMode));
    }

    /// <summary>
    /// ターン経過シーケンス
    /// </summary>
    private IEnumerator seq_Turn()
    {
        // Each pass waits for the whole CharaManager.updateAll coroutine to finish before the UI
        // turn update and the turn count, so one pass is one game turn. The loop never exits on
        // its own; a second enterDungeon call would start a second turn loop alongside this one.
        while (true)
        {
            yield return this.StartCoroutine(this.mpCharaManager.updateAll());
            this.mpWorld.getUIManager().turnUpdate();

            // ターン経過させる
            this.mpWorld.getDungeonManager().addTurn();
        }
    }

    /// <summary>
    /// 描画シーケンス
    /// </summary>
    private IEnumerator seq_Draw()
    {
        // WaitForFixedUpdate resumes after the physics step, so drawAll runs once per fixed step
        // rather than once per rendered frame.
        while (true)
        {
            this.mpCharaManager.drawAll();

            // フィジカル演算完了までFixedUpdateまで待つ
            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// フロアの移行を開始する
    /// </summary>
    public void enterNextFloor(int floor = -1, bool use_floorend = true)
    {
        // 新しいフロアにセットし直す
        // 現在のフロアを消去する
        if (floor < 0)
        {
            // 次のフロアに移行
            this.addFloor();
        }
        else
        {
            // 設定されたフロアに移行
            this.mDungeonParam.floor = floor;
        }

        // The save happens after the floor number is updated and before the old floor is torn
        // down, so it records the floor being entered.
        this.mpWorld.saveData(true);

        if (use_floorend)
        {
            // restartDungeon passes false here so that a restart skips the floor-end UI.
            this.mpWorld.getUIManager().floorEnd();
        }

        // フロア移行中にする
        mIsFloorEntering = true;

        // フロア移行のコルーチンを開始する
        this.StartCoroutine(this.seq_NextFloor());
    }

    /// <summary>
    /// フロア移行シーケンス
    /// </summary>
    private IEnumerator seq_NextFloor()
    {
        // The character is frozen for the whole transition; the one-second wait lets the floor-end
        // UI play before the old floor is deleted.
        this.mpCharaManager.getAkari().setFreeze(true);

        //　ちょっと待つ
        yield return new WaitForSeconds(1.0f);

        // 前のフロアを消去
        this.deleteCurrentFloor();

        // 新しいフロアをセットアップ
        this.setupNewFloor();

        // 白背景を戻す
        if (this.mpWorld.getUIManager().isWhite())
        {
            // shutWhite runs only if the UI is currently white, e.g. after a game over or clear
            // fade.
            this.mpWorld.getUIManager().shutWhite();
        }

        // A second one-second pause before movement resumes; the freeze stays on if a scenario is
        // running.
        yield return new WaitForSeconds(1.0f);

        // 動き出す
        if (!this.mpWorld.getUIManager().getScenarioManager().isInScenario())
        {
            // シナリオじゃない場合
            this.mpCharaManager.getAkari().setFreeze(false);
        }

        // フロア移行が終わった通知
        mIsFloorEntering = false;

        // Else-if chain over progress flags: only the first flag not yet set is examined, so at
        // most one scenario starts per floor entry and later steps wait until every earlier flag
        // is set. For example, with COMMON_AFTER_TUTORIAL unset, entering floor 2 starts
        // SecondTutorial, while entering floor 1 starts nothing and no later check is reached.
        // Each beginScenario call is passed the flag it waits on.
        if (!this.mpWorld.checkProgress((ulong)EProgressCode.COMMON_AFTER_TUTORIAL))
        {
            // 基礎テュートリアル終わってない時
            if (this.getFloor() > 1)
            {
                // 2Fに行ったら
                this.mpWorld.getUIManager().getScenarioManager().beginScenario(EScenarioID.SecondTutorial, (ulong)EProgressCode.COMMON_AFTER_TUTORIAL);
            }
        }
        else if (!this.mpWorld.checkProgress((ulong)EProgressCode.COMMON_AFTER_TUTORIAL2))
        {
            // 応用テュートリアル終わってない時
            if (this.getFloor() >= 3)
            {
                // 3Fに行ったら
                this.mpWorld.getUIManager().getScenarioManager().beginScenario(EScenarioID.SkewTutorial, (ulong)EProgressCode.COMMON_AFTER_TUTORIAL2);
            }
        }
        else if (!this.mpWorld.checkProgress((ulong)EProgressCode.DUNGEON01_BEFORE_BOSS))
        {
            // ボス戦前のメッセージが見えていない時
            if (this.getFloor() == 10)
            {
                // 10Fに行ったら
                this.mpWorld.getUIManager().getScenarioManager().beginScenario(EScenarioID.Boss01, (ulong)EProgressCode.DUNGEON01_BEFORE_BOSS);
            }
        }
        else if (!this.mpWorld.checkProgress((ulong)EProgressCode.DUNGEON02_BEFORE_1F))
        {
            // ダンジョン02に行く前のメッセージ
            if (this.getDungeonID() == 1 && this.getFloor() >= 1)
            {
                // 2ダンジョンの1Fに行ったら
                this.mpWorld.getUIManager().getScenarioManager().beginScenario(EScenarioID.Dungeon02Pre, (ulong)EProgressCode.DUNGEON02_BEFORE_1F);
            }
        }
        else if (!this.mpWorld.checkProgress((ulong)EProgressCode.DUNGEON02_AFTER_1F))
        {
            // ダンジョン02に行ってから次の階に行くまでのメッセージ
            if (this.getDungeonID() == 1 && this.getFloor() > 1)
            {
                // 2ダンジョンの2F以降に行ったら
                this.mpWorld.getUIManager().getScenarioManager().beginScenario(EScenarioID.Dungeon02Sec, (ulong)EProgressCode.DUNGEON02_AFTER_1F);
            }
        }
        else if (!this.mpWorld.checkProgress((ulong)EProgressCode.DUNGEON02_BEFORE_CHECKPOINT))
        {
            // ダンジョン02の村の手前のメッセージ
            if (this.getCurrentFloorInfo().FloorType == EFloorType.VillageFloor)
            {
                // 次が村に行ったら
                this.mpWorld.getUIManager().getScenarioManager().beginScenario(EScenarioID.EnterVillage, (ulong)EProgressCode.DUNGEON02_BEFORE_CHECKPOINT);
            }
        }
        else if (!this.mpWorld.checkProgress((ulong)EProgressCode.DUNGEON02_AFTER_CHECKPOINT))
        {
            // ダンジョン02の村の後のメッセージ
            if (this.getDungeonID() == 1 && this.getFloor() >= 10)
            {
                // 2ダンジョンの10F以降に行ったら
                this.mpWorld.getUIManager().getScenarioManager().beginScenario(EScenarioID.Dungeon02Mid, (ulong)EProgressCode.DUNGEON02_AFTER_CHECKPOINT);
            }
        }
        else if (!this.mpWorld.checkProgress((ulong)EProgressCode.DUNGEON03_BEFORE_1F))
        {
            // ダンジョン03に行く前のメッセージ
            if (this.getDungeonID() >= 2 && this.getFloor() >= 1)
            {
                // 3ダンジョンの1Fに行ったら
                this.mpWorld.getUIManager().getScenarioManager().beginScenario(EScenarioID.Dungeon03Pre, (ulong)EProgressCode.DUNGEON03_BEFORE_1F);
            }
        }
        else if (!this.mpWorld.checkProgress((ulong)EProgressCode.DUNGEON03_AFTER_1F))
        {
            // ダンジョン03の11Fに行った時のメッセージ
            if (this.getDungeonID() == 2 && this.getFloor() >= 11)
            {
                // 3ダンジョンの11Fに行ったら
                this.mpWorld.getUIManager().getScenarioManager().beginScenario(EScenarioID.Dungeon03F11, (ulong)EProgressCode.DUNGEON03_AFTER_1F);
            }
        }
        else if (!this.mpWorld.checkProgress((ulong)EProgressCode.DUNGEON03_AFTER_25F))
        {
            // ダンジョン03の25Fに行った時のメッセージ
            if (this.getDungeonID() == 2 && this.getFloor() >= 25)
            {
                // 3ダンジョンの25Fに行ったら
                this.mpWorld.getUIManager().getScenarioManager().beginScenario(EScenarioID.Dungeon03F25, (ulong)EProgressCode.DUNGEON03_AFTER_25F);
            }
        }
        else if (!this.mpWorld.checkProgress((ulong)EProgressCode.DUNGEON03_AFTER_50F))
        {
            // ダンジョン03の50Fに行った時のメッセージ
            if (this.getDungeonID() == 2 && this.getFloor() >= 50)
            {
                // 3ダンジョンの50Fに行ったら
                this.mpWorld.getUIManager().getScenarioManager().beginScenario(EScenarioID.Dungeon03F50, (ulong)EProgressCode.DUNGEON03_AFTER_50F);
            }
        }
        else if (!this.mpWorld.checkProgress((ulong)EProgressCode.DUNGEON04_BEFORE_BOSS))
        {
            // ダンジョン04のボスの前の
            if (this.getDungeonID() == 3 && this.getFloor() == 100)
            {
                // 4ダンジョンの100Fに行ったら
                this.mpWorld.getUIManager().getScenarioManager().beginScenario(EScenarioID.Dungeon04Boss, (ulong)EProgressCode.DUNGEON04_BEFORE_BOSS);
            }
        }
    }

    /// <summary>
    /// フロアを初期化する
    /// </summary>
    public void resetFloor()
    {
        // Adds this run's turns to the world total before the counters are replaced.
        this.mpWorld.addTotalTurn(this.mDungeonParam.turn);

        // Snapshot for the getLast* readers; the new param keeps only the dungeon id, so floor,
        // turn and results start from the constructor's values.
        this.mLastDungeonParam = this.mDungeonParam;
        this.mDungeonParam = new DungeonParam(this.mLastDungeonParam.dungeon_id);

        // Stops the music; setupNewFloor starts the track for the next floor.
        this.mpWorld.getAudio().stopBGM();
    }

    /// <summary>
    /// ダンジョンをやり直す
    /// </summary>
    public void restartDungeon(bool is_stageclear, bool is_nextdungeon)
    {
        // Resets the character, then clears the last inventory menu and HP bottles before
        // re-entering a floor.
        this.mpCharaManager.initAkari(true, is_stageclear);
        this.mpWorld.getUIManager().resetLastMenuInventory();
        this.mpWorld.getUIManager().resetHPBottles();

        if (is_nextdungeon)
        {
            // Starting the next dungeon resets the recorded max floor to 1, which also stops the
            // floor-11 resume check below from firing.
            SaveDataManager.score_data.mMaxFloor = 1;
        }

        // In dungeon 3, a run whose recorded max floor is 11 or more resumes at floor 11 (e.g.
        // mMaxFloor 30 gives floor 11); every other case starts at floor 1. Both skip the
        // floor-end UI.
        if (this.getDungeonID() == 3 && SaveDataManager.score_data.mMaxFloor >= 11)
        {
            // 帰還石で成金姉妹の工房に戻った時
            this.enterNextFloor(11, false);
        }
        else
        {
            // 通常時
            this.enterNextFloor(1, false);
        }
    }

    /// <summary>
    /// 新しいダンジョン(あかりの記憶ダンジョンなど)を生成する
    /// </summary>
    /// <param name="dungeonid"></param>
    public void setNewDungeon(int dungeonid)
    {
        // resetFloor snapshots the finished run and keeps its dungeon id, so the new id is written
        // afterwards.
        this.resetFloor();
        this.mDungeonParam.dungeon_id = dungeonid;
    }

    /// <summary>
    /// ゲームオーバー
    /// </summary>
    public void gameover()
    {
        // Ids from DiamondCrevasse through OneShotKitchen, both ends included, end with the
        // SecretOver sequence; every other id gets the normal game over sequence.
        if (this.mDungeonParam.dungeon_id >= (int)EMySubDungeonList.DiamondCrevasse && this.mDungeonParam.dungeon_id <= (int)EMySubDungeonList.OneShotKitchen)
        {
            // オマケダンジョンクリア情報の保存
            StartCoroutine(this.seq_SecretClear(false));
        }
        else
        {
            StartCoroutine(this.seq_GameOver());
        }
    }

    /// <summary>
    /// Fades to white, waits three seconds, then swaps the scene for cutscene sprite 0 and a game
    /// over scenario.
    /// </summary>
    private IEnumerator seq_GameOver()
    {
        this.mpWorld.getUIManager().fadeWhite();

        yield return new WaitForSeconds(3.0f);

        UICutSceneManager ucsm = this.mpWorld.getUIManager().getCutSceneManager();

        ucsm.loadSprite(0);
        ucsm.setCutSceneCover(false);
        this.mpWorld.getUIManager().setScenarioMode(true);
        // Only the character manager's floor is removed here; terrain, items and floor objects are
        // left to a later deleteCurrentFloor.
        this.mpWorld.getCharaManager().deleteCurrentFloor();
        this.mpWorld.getUIManager().shutWhite();
        this.mpWorld.getUIManager().setNightShadowVisible(false);
        ucsm.showSprite(0, ECutSceneAnimType.Impact);

        // The first game over plays the tutorial version and passes COMMON_FIRST_GAMEOVER with it;
        // later ones play the plain scenario with no flag.
        if (!this.mpWorld.checkProgress((ulong)EProgressCode.COMMON_FIRST_GAMEOVER))
        {
            // 1回目のゲームオーバーの場合
            this.mpWorld.getUIManager().getScenarioManager().beginScenario(EScenarioID.GameOverTutorial, (ulong)EProgressCode.COMMON_FIRST_GAMEOVER);
        }
        else
        {
            this.mpWorld.getUIManager().getScenarioManager().beginScenario(EScenarioID.GameOver);
        }
    }

    public void gameclear(int dungeonid)
    {
        // Characters are removed at once, before any of the timed clear sequences begin.
        this.mpCharaManager.deleteCurrentFloor();

        // Clearing dungeon 2 switches the live run to dungeon 3 and resets the max floor, while
        // dungeonid stays 2 for the branches below.
        if (dungeonid == 2)
        {
            // 3ダンジョンクリア時には4ダンジョンにして、クリア用のダンジョン生成を行わない
			this.mDungeonParam.dungeon_id = 3;
            SaveDataManager.score_data.mMaxFloor = 1;
		}

        // Dungeons 0 to 2 call saveDeath(false) and clear the items before the clear sequence;
        // dungeon 3 skips both and goes straight to seq_GameClear.
        if (dungeonid < 3)
        {
            // 3ダンジョンクリアかどうか判定
            this.mpWorld.getAkari().saveDeath(false);
            this.mpWorld.getAkari().clearItem();
        }
        else if (dungeonid >= (int)EMySubDungeonList.DiamondCrevasse && dungeonid <= (int)EMySubDungeonList.OneShotKitchen)
        {
            // アイテム追加
            // オマケダンジョンの全クリで、追加アイテムを入手する
            this.mpWorld.getAkari().addItemByEvent((EItemID)(128 + (dungeonid - (int)EMySubDungeonList.DiamondCrevasse)));

            this.mpWorld.getAkari().saveDeath(false);

            // オマケダンジョンクリア情報の保存
            StartCoroutine(this.seq_SecretClear(true));
            // Returns so the sub-dungeon clear does not also run seq_GameClear.
            return;
        }

        // Reached for ids 0 to 2 and for any other id outside the sub-dungeon range.
        StartCoroutine(this.seq_GameClear(dungeonid));
    }

    /// <summary>
    /// Timeline: 0.72 s pause, white fade with a camera shake, then five seconds before the scene
    /// changes.
    /// </summary>
    private IEnumerator seq_GameClear(int dungeonid)
    {
        yield return new WaitForSeconds(0.72f);

        this.mpWorld.getUIManager().fadeWhite();

        this.mpWorld.getCharaManager().getAkari().shakeCamera(0.7f, 2.0f, true);

        yield return new WaitForSeconds(3.0f);
        yield return new WaitForSeconds(2.0f);

        // Dungeon 3 ends with its own scenario and stops here, showing no cutscene sprite and no
        // cure.
        if (dungeonid == 3)
        {
            // 勝手に黄昏のお姉さんがメッセージするシーン
			this.mpWorld.getUIManager().getScenarioManager().beginScenario(EScenarioID.Dungeon04BossEnd, (ulong)EProgressCode.DUNGEON_CLEAR);
			yield break;
        }

        UICutSceneManager ucsm = this.mpWorld.getUIManager().getCutSceneManager();
        // Dungeons 0 and 1 use cutscene sprites 1 and 2; dungeon 2 and above fall back to a white
        // backdrop further down.
        if (dungeonid < 2)
        {
            ucsm.loadSprite(dungeonid + 1);
            ucsm.setCutSceneCover(false);
        }

        // The character is cured silently and its level-up effect cleared before scenario mode is
        // turned on.
        this.mpWorld.getAkari().cureSilent();
        this.mpWorld.getAkari().clearLevelupEffect();

        // シナリオ発生可能
        this.mpWorld.getUIManager().setScenarioMode(true);
        this.mpWorld.getUIManager().setNightShadowVisible(false);

        this.mpWorld.getUIManager().shutWhite();

        if (dungeonid < 2)
        {
            ucsm.showSprite(dungeonid + 1, ECutSceneAnimType.FadeIn);
        }
        else
        {
            ucsm.showWhiteBack();
        }

        // Dungeon 2 passes DUNGEON_CLEAR, the same flag as the dungeon 3 ending, while dungeons 0
        // and 1 pass their own clear flags.
        if (dungeonid == 0)
        {
            this.mpWorld.getUIManager().getScenarioManager().beginScenario(EScenarioID.Dungeon01Clear, (ulong)EProgressCode.DUNGEON01_CLEAR);
        }
        else if (dungeonid == 1)
        {
            this.mpWorld.getUIManager().getScenarioManager().beginScenario(EScenarioID.Dungeon02Clear, (ulong)EProgressCode.DUNGEON02_CLEAR);
        }
        else if (dungeonid == 2)
        {
            this.mpWorld.getUIManager().getScenarioManager().beginScenario(EScenarioID.Dungeon03Clear, (ulong)EProgressCode.DUNGEON_CLEAR);
        }
    }

    /// <summary>
    /// Shared ending for sub-dungeons: a clear first adds the 0.72 s pause and camera shake, then
    /// both paths fade, wait five seconds, remove characters and show a white backdrop.
    /// </summary>
    private IEnumerator seq_SecretClear(bool is_gameclear)
    {
        if (is_gameclear)
        {
            yield return new WaitForSeconds(0.72f);
            this.mpWorld.getCharaManager().getAkari().shakeCamera(0.7f, 2.0f, true);
        }

        // まずは白くフェードアウト
        this.mpWorld.getUIManager().fadeWhite();

        yield return new WaitForSeconds(3.0f);
        yield return new WaitForSeconds(2.0f);

        // Same cure and effect reset as seq_GameClear, done before scenario mode is enabled.
        this.mpWorld.getAkari().cureSilent();
		this.mpWorld.getAkari().clearLevelupEffect();

		// シナリオ発生可能
		this.mpWorld.getUIManager().setScenarioMode(true);
        this.mpWorld.getCharaManager().deleteCurrentFloor();
        this.mpWorld.getUIManager().shutWhite();

        this.mpWorld.getUIManager().getCutSceneManager().showWhiteBack();

        // 全滅メッセージも出してあげよう
        if (is_gameclear)
        {
            // 勝手に黄昏のお姉さんがメッセージするシーン
            this.mpWorld.getUIManager().getScenarioManager().beginScenario(EScenarioID.SecretClear);
        }
        else
        {
            // SecretClear or SecretOver is started without a progress flag, so it can play on
            // every run.
            this.mpWorld.getUIManager().getScenarioManager().beginScenario(EScenarioID.SecretOver);
        }
    }

    /// <summary>
    /// 階層生成
    /// </summary>
    public void setupNewFloor(int eventid = -1)
    {
		// Needs mDungeonParam set and the previous floor deleted; it chooses the FloorInfo, builds
		// terrain by floor type, places the player and contents, then sets UI, light and music.
		DebugEngine.SYS_REPORT("--- Entering New Floor... ---");

        // Above floor 100 the row is random: Range(0, 16) yields 0 to 15, so rows 101 to 116 of
        // the current dungeon must all exist or the lookup throws.
        if (this.getFloor() > 100)
        {
            // ランダムで101～116Fの難易度を選択する
            int new_floor = UnityEngine.Random.Range(0, 16) + 101;

            this.mCurrentFloorInfo = this.mFloorInfoArray[this.getDungeonID() * 1000 + new_floor];
            // Floor 114 is never mutated; otherwise, when Util.ODDS100(10) passes, the floor
            // becomes one of two night city types with 35 enemies.
            if (new_floor != 114 && Util.ODDS100(10))
            {
                // 突然変異
                this.mCurrentFloorInfo.FloorType = Util.ODDS100(50) ? EFloorType.Big1CityNight : EFloorType.Big4CityNight;
                this.mCurrentFloorInfo.EnemyNum = 35;
            }
        }
        else
        {
            // フロア数が無効な値になっている場合に備えて、補正する
            if (this.getFloor() < 1)
            {
                // Floor and turn below 1 are raised to 1 before the table is searched.
                this.mDungeonParam.floor = 1;
            }
            if (this.getTurn() < 1)
            {
                this.mDungeonParam.turn = 1;
            }

            // Walks down from the current floor and takes the nearest row at or below it; with
            // rows at 1, 5 and 10, floor 7 uses row 5. If none match, the previous
            // mCurrentFloorInfo is kept.
            for (int i = this.getFloor(); i > 0; --i)
            {
                if (mFloorInfoArray.ContainsKey(this.getDungeonID() * 1000 + i))
                {
                    this.mCurrentFloorInfo = mFloorInfoArray[this.getDungeonID() * 1000 + i];
                    break;
                }
            }
        }

        FloorInfo ffinfo = this.mCurrentFloorInfo; 

        // 開始地点
        Point2D pt;
        // 位置向き(固定)
        EDirec10 direc = EDirec10.Top;

        // Every boss variant shares this path: a fixed layout, fixed start and boss cells, night
        // lighting and the camera intro.
        if (ffinfo.FloorType == EFloorType.BossFloor
            || ffinfo.FloorType == EFloorType.BossFloorSP
            || ffinfo.FloorType == EFloorType.BossFloorR
            || ffinfo.FloorType == EFloorType.BossFloorG
            || ffinfo.FloorType == EFloorType.BossFloorW
            || ffinfo.FloorType == EFloorType.BossFloorN
            || ffinfo.FloorType == EFloorType.BossFloorT)
        {
            // ボス用フロアの場合
            this.mCurrentFloorData = new FloorData(this.getFloor(), ffinfo.FloorType);

            Point2D boss_pt;

            // Each variant has its own generator and fixed player and boss cells; only the wind
            // boss faces Right, all others keep Top.
            if (ffinfo.FloorType == EFloorType.BossFloorR)
            {
                // 炎ボス用
                this.mpDungeonCreator.createBossFloorTypeB(this.mCurrentFloorData);
                pt = new Point2D(4, 2);
                boss_pt = new Point2D(4, 5);
            }
            else if (ffinfo.FloorType == EFloorType.BossFloorN)
            {
                // 闇ボス用
                this.mpDungeonCreator.createBossFloorTypeC(this.mCurrentFloorData);
                pt = new Point2D(3, 5);
                boss_pt = new Point2D(3, 8);
            }
            else if (ffinfo.FloorType == EFloorType.BossFloorW)
            {
                // 風ボス
                this.mpDungeonCreator.createBossFloorTypeD(this.mCurrentFloorData);
                pt = new Point2D(4, 4);
                boss_pt = new Point2D(7, 4);
                direc = EDirec10.Right;
            }
            else
            {
                this.mpDungeonCreator.createBossFloor(this.mCurrentFloorData);
                pt = new Point2D(8, 7);
                boss_pt = new Point2D(8, 11);
            }

            // The plain BossFloor uses the prebuilt boss scene from DungeonResource; the wind boss
            // builds tiles with no fog plane; every other boss variant gets a fog plane plus
            // generated tiles.
            if (ffinfo.FloorType == EFloorType.BossFloor)
            {
                // 0階ボス用はデフォルトの配置
                this.mpDungeonResource.createBossFloor(this.mpWorld.getRootDungeon());
                this.mpDungeonResource.destroyUnknownPlane();
            }
            else if (ffinfo.FloorType == EFloorType.BossFloorW)
            {
                // 風ボス
                this.mpDungeonCreator.setupCellID(ref this.mCurrentFloorData);
                this.mpDungeonCreator.createDungeonPieces(ref this.mCurrentFloorData, this.mpWorld.getRootDungeon(), this.mpDungeonResource);
            }
            else
            {
                // 1-9階はフォグっぽくする
                this.mpDungeonResource.createUnknownPlane(mpWorld.getAkari().getCameraTransform());
                this.mpDungeonCreator.setupCellID(ref this.mCurrentFloorData);
                this.mpDungeonCreator.createDungeonPieces(ref this.mCurrentFloorData, this.mpWorld.getRootDungeon(), this.mpDungeonResource);
            }

            this.mpWorld.getCharaManager().setupBossFloor(pt, boss_pt, ffinfo);
            this.mpWorld.getAkari().changeDirec(direc);
            // The projection argument is true only for BossFloorR.
            this.mpWorld.getAkari().setCameraProjection(ffinfo.FloorType == EFloorType.BossFloorR);

            // The switch at the end sets lights again, so BossFloorR finally gets burn lighting
            // while the other boss types stay at night.
            this.setAsNightSpot();

            // Runs the camera intro in parallel; it reads the facing chosen above.
            this.StartCoroutine(this.seq_BossFloorCamera(direc));
        }
        else if (ffinfo.FloorType == EFloorType.VillageFloor)
        {
            // 村
            this.mCurrentFloorData = new FloorData(this.getFloor(), ffinfo.FloorType);
            // The village uses its own generator, character setup and village logic, and removes
            // every plane.
            this.mpDungeonCreator.createVillageFloor(this.mCurrentFloorData);
            this.mpWorld.getCharaManager().setupVillageFloor();
            this.mpWorld.getVillage().setupVillage();
            this.mpWorld.getAkari().unlockCamera();
            this.mpDungeonResource.destroyPlanes();
        }
        else if (ffinfo.FloorType == EFloorType.EventFloor00)
        {
            // イベントフロア0
            // フロアを生成する
            this.mCurrentFloorData = new FloorData(this.getFloor(), ffinfo.FloorType);
            // Fixed event layout: start cell (57, 12) and four set items dropped at the corners of
            // a 5 by 5 square from (10, 10) to (15, 15).
            this.mpDungeonCreator.createEventFloor00(this.mCurrentFloorData);
            this.mpDungeonCreator.createDungeonPieces(ref this.mCurrentFloorData, this.mpWorld.getRootDungeon(), this.mpDungeonResource);
            pt = new Point2D(57, 12);

            this.mpWorld.getCharaManager().setupEventFloor(pt, new Point2D(12, 12), ffinfo);
            this.mpWorld.getCharaManager().getFriend(0).setParam(0, 0, 0);

            // ドロップアイテム
            this.mpWorld.getItemManager().dropItem(this.mpWorld.getItemManager().createItem(EItemID.HaramochiPotato, null, false), new Point2D(10, 10));
            this.mpWorld.getItemManager().dropItem(this.mpWorld.getItemManager().createItem(EItemID.Milk, null, false), new Point2D(10, 15));
            this.mpWorld.getItemManager().dropItem(this.mpWorld.getItemManager().createItem(EItemID.MapPerfume, null, false), new Point2D(15, 10));
            this.mpWorld.getItemManager().dropItem(this.mpWorld.getItemManager().createItem(EItemID.NonameMagicite, null, false), new Point2D(15, 15));

            // 引き出しのロード
            this.mpWorld.getFloorObjManager().setupNewFloor(this.mCurrentFloorData);

            this.mpWorld.getAkari().unlockCamera();
        }
        else
        {
			// Generated floors: each branch below must assign pt, which the character setup uses
			// as the player's start cell.
			DebugEngine.SYS_REPORT("[DungeonManager] Creating new floor...");

            // 開始場所のセットアップ
            if (eventid == 0 || (!this.mpWorld.checkProgress((ulong)EProgressCode.DUNGEON02_BEFORE_1F) && this.getDungeonID() == 1 && this.getFloor() == 1))
            {
                // ダンジョン02の開始
                this.mpDungeonCreator.createFloor(out this.mCurrentFloorData, this.getFloor(), ffinfo.FloorType, 0x1fe);
                // Taken for eventid 0, or on the first entry to dungeon 1 floor 1 before its flag
                // is set; the extra createFloor argument is passed as it stands, and the start is
                // (22, 33).
                pt = new Point2D(22, 33);

				// 彼女のレリーフ
				if (eventid == 0)
				{
					// Reseeds from real time so the three-way choice varies, then reseeds with 15
					// afterwards, so every later UnityEngine.Random call follows the sequence from
					// that fixed seed.
					UnityEngine.Random.InitState((int)(Time.realtimeSinceStartup * 70));
					int rand = UnityEngine.Random.Range(0, 3);
					// Range(0, 3) gives 0, 1 or 2, each mapping to one of three message ids.
					int meslog_id = (rand == 0) ? 9006 : ((rand == 1) ? 9007 : 9008);
					// The message text is turned into a magic, wrapped in a magicite of that
					// magic's element and dropped at (53, 12).
					Magic legacy = this.mpWorld.getMagicManager().getGenerator().generateFromName(this.mpWorld.getUIManager().getMessage(meslog_id));
					Item it = this.mpWorld.getItemManager().createItem(ItemManager.GetMagiciteFromElemental(legacy.mElemental), legacy);
					this.mpWorld.getItemManager().dropItem(it, new Point2D(53, 12));
					UnityEngine.Random.InitState(15);
				}
            }
            else if (!this.mpWorld.checkProgress(0x80000000000) && this.getDungeonID() == 0 && this.getFloor() == 3)
            {
                // ダンジョン01の３F
                this.mpDungeonCreator.createFloor(out this.mCurrentFloorData, this.getFloor(), ffinfo.FloorType, 0x30B);
                // Fences cells x = 44, y = 17 to 21 as walls with FenceAV tiles; the player starts
                // at (46, 17), beside that fence.
                for (int i = 0; i < 5; ++i)
                {
                    this.mCurrentFloorData.setCellType(ECellType.Wall, 44, 17 + i);
                    this.mCurrentFloorData.setCellID(ECellID.FenceAV, 44, 17 + i);
                }
                pt = new Point2D(46, 17);
            }
            else if (ffinfo.FloorType >= EFloorType.Big4Floor && ffinfo.FloorType <= EFloorType.BigLvMaxFloor)
            {
                // 大型ダンジョン(１部屋)
                // いつも通り生成
                this.mCurrentFloorData = new FloorData(this.getFloor(), ffinfo.FloorType);
                if (ffinfo.FloorType == EFloorType.Big1Floor || ffinfo.FloorType == EFloorType.Big1CityNight)
                {
                    // 川渡りの森
                    this.mpDungeonCreator.createBig1Floor(this.mCurrentFloorData);
                }
                else
                {
                    this.mpDungeonCreator.createBig4Floor(this.mCurrentFloorData);
                }

                int roomid;
                // The start cell is a random non-wall cell in a random room, placed before items
                // are set up.
                Rect2D room = this.getFreeRoom(out roomid);

                // 主人公をランダムな部屋の空き地点に配置する
                pt = this.getFreeRoomPoint(room);
            }
            else
            {
                // 通常時はここに入ってダンジョン階層を作成
                do
                {
                    // Regenerates until the floor is usable: a floor with zero rooms jumps to the
                    // always-true condition and retries, and a floor failing checkFloorThrough for
                    // the start cell, its room and that room's entrance also retries.
                    this.mpDungeonCreator.createFloor(out this.mCurrentFloorData, this.getFloor(), ffinfo.FloorType);

                    // 部屋が存在しばかりにバグるのを防ぐ
                    if (this.mCurrentFloorData.getRoomLength() == 0)
                    {
                        continue;
                    }

                    // 先に主人公を配置して、アイテムを置かないことを保証する
                    int roomid;
                    Rect2D exroom = this.getFreeRoom(out roomid);
                    // The room index from getFreeRoom selects the matching entrance rectangle for
                    // the through-check.
                    Rect2D entroom = this.mCurrentFloorData.getEntranceUnSafe(roomid);
                    pt = this.getFreeRoomPoint(exroom);

                    // 上下から貫通していなければやり直し
                    if (this.mpDungeonCreator.checkFloorThrough(this.mCurrentFloorData, pt, exroom, entroom))
                    {
                        break;
                    }
                }
                while (true);
            }

			DebugEngine.SYS_REPORT("[DungeonManager] Creating floor pieces...");

			// 地形チップを設置
			this.mpDungeonCreator.createDungeonPieces(ref this.mCurrentFloorData, this.mpWorld.getRootDungeon(), this.mpDungeonResource);
            // Fog-limited floors get a fog plane tied to the camera, lake floors a water plane
            // under the dungeon root; all others have their planes removed.
            if (mCurrentFloorData.isUnknown())
            {
                // 視界制限エリアの場合は乳白色のプレーンを配置する
                this.mpDungeonResource.createUnknownPlane(this.mpWorld.getAkari().getCameraTransform());
            }
            else if (mCurrentFloorData.isLake())
            {
                // 池エリアの場合は水のプレーンを配置する
                this.mpDungeonResource.createWaterPlane(this.mpWorld.getRootDungeon());
            }
            else
            {
                // 普通の場合はプレーンが無いと思われる
                this.mpDungeonResource.destroyPlanes();
            }

			DebugEngine.SYS_REPORT("[DungeonManager] Setup characters...");

			// キャラクターの初期配置を設定
			this.mpWorld.getCharaManager().setupNewFloor(pt, ffinfo);

			// アイテムの初期配置を設定
			DebugEngine.SYS_REPORT("[DungeonManager] Setup Items...");
            this.mpWorld.getItemManager().setupNewFloor(ffinfo);

			// 木箱やら樽やらの初期配置を設定
			DebugEngine.SYS_REPORT("[DungeonManager] Setup Floor Objects...");
            this.mpWorld.getFloorObjManager().setupNewFloor(mCurrentFloorData);

            // カメラの位置を統一する
            this.mpWorld.getAkari().unlockCamera();
        }

        // 生成したフロアからUIデータをセットアップ
        // ダンジョン名と階層をセットアップ
		DebugEngine.SYS_REPORT("[DungeonManager] Setup UI Objects...");
        // The UI shows the dungeon and the floor number as they stand after any clamping.
        this.mpWorld.getUIManager().setupNewFloor(this.getDungeonID(), this.getFloor());

        // フロアの種類によって明るさを調整する
		switch (ffinfo.FloorType)
		{
			// 昼
			case EFloorType.DayCity:
			// Each case pairs one of the four light presets with a music track; a floor type not
			// listed leaves the lights and music as they were.
			this.setAsDayLight();
			this.mpWorld.getAudio().startBGM(EBGMID.DungeonDay);
			break;
			
			// 夜
			case EFloorType.NightCity:
			this.setAsNightSpot();
			this.mpWorld.getAudio().startBGM(EBGMID.DungeonNight);
			break;
			
			// 夕方
			case EFloorType.SunsetCity:
			this.setAsSunSet();
			this.mpWorld.getAudio().startBGM(EBGMID.DungeonSunset);
			break;
			
			// 教室/昼
			case EFloorType.ClassRoom:
			this.setAsDayLight();
			this.mpWorld.getAudio().startBGM(EBGMID.DungeonDay);
			break;
			
			// 教室/夕方
			case EFloorType.SunsetClassRoom:
			this.setAsSunSet();
			this.mpWorld.getAudio().startBGM(EBGMID.DungeonSunset);
			break;
			
			// 教室/夜
			case EFloorType.NightClassRoom:
			this.setAsNightSpot();
			this.mpWorld.getAudio().startBGM(EBGMID.DungeonNight);
			break;
			
			// 未知フロア
			case EFloorType.UnknownFloor:
			this.setAsNightSpot();
			this.mpWorld.getAudio().startBGM(EBGMID.DungeonNight);
			break;
			
			// ボスのフロア
			case EFloorType.BossFloor:
			this.setAsNightSpot();
			this.mpWorld.getAudio().startBGM(EBGMID.DungeonBoss);
			break;

			case EFloorType.BossFloorSP:
			this.setAsNightSpot();
			this.mpWorld.getAudio().startBGM(EBGMID.DungeonBoss);
			break;

			case EFloorType.BossFloorR:
			// Burn lighting starts a new blink coroutine on every call; it stops once the burn
			// light is switched off.
			this.setAsBurnField();
			this.mpWorld.getAudio().startBGM(EBGMID.DungeonBoss);
			break;

			case EFloorType.BossFloorG:
			this.setAsNightSpot();
			this.mpWorld.getAudio().startBGM(EBGMID.DungeonBoss);
			break;
			
			case EFloorType.BossFloorW:
			this.setAsNightSpot();
			this.mpWorld.getAudio().startBGM(EBGMID.DungeonBoss);
			break;
			
			case EFloorType.BossFloorN:
			this.setAsNightSpot();
			this.mpWorld.getAudio().startBGM(EBGMID.DungeonBoss);
			break;
			
			case EFloorType.BossFloorT:
			this.setAsNightSpot();
			this.mpWorld.getAudio().startBGM(EBGMID.DungeonBoss);
			break;
			
			// 村(チェックポイント)
			case EFloorType.VillageFloor:
			this.setAsDayLight();
			this.mpWorld.getAudio().startBGM(EBGMID.Village);
			break;
			
			case EFloorType.EventFloor00:
			this.setAsSunSet();
			// The event floor uses sunset light with no music at all.
			this.mpWorld.getAudio().stopBGM();
			break;
			
			// 焼野原
			case EFloorType.BurnedFloor:
			this.setAsBurnField();
			this.mpWorld.getAudio().startBGM(EBGMID.DungeonSunset);
			break;
			
			// 大型ダンジョン(4部屋)
			case EFloorType.Big4Floor:
			this.setAsSunSet();
			this.mpWorld.getAudio().startBGM(EBGMID.DungeonSunset);
			break;
			
			// 大型ダンジョン(4部屋)(街バージョン)
			case EFloorType.Big4CityDay:
			this.setAsDayLight();
			this.mpWorld.getAudio().startBGM(EBGMID.DungeonDay);
			break;
			
			case EFloorType.Big4CitySunset:
			this.setAsSunSet();
			this.mpWorld.getAudio().startBGM(EBGMID.DungeonSunset);
			break;
			
			case EFloorType.Big4CityNight:
			this.setAsNightSpot();
			this.mpWorld.getAudio().startBGM(EBGMID.DungeonNight);
			break;
			
			// 大型ダンジョン（街）夜
			case EFloorType.Big1CityNight:
			this.setAsNightSpot();
			this.mpWorld.getAudio().startBGM(EBGMID.DungeonNight);
			break;
			
			// 大型ダンジョン（川渡りの森）
			case EFloorType.Big1Floor:
			this.setAsNightSpot();
			this.mpWorld.getAudio().startBGM(EBGMID.DungeonNight);
			break;
			
			// 池の中へ
			case EFloorType.DayLake:
			this.setAsDayLight();
			this.mpWorld.getAudio().startBGM(EBGMID.DungeonDay);
			break;
			
			case EFloorType.SunsetLake:
			this.setAsSunSet();
			this.mpWorld.getAudio().startBGM(EBGMID.DungeonSunset);
			break;
			
			case EFloorType.NightLake:
			this.setAsNightSpot();
			this.mpWorld.getAudio().startBGM(EBGMID.DungeonNight);
			break;
		}

		DebugEngine.SYS_REPORT("[DungeonManager] Done entering new floor.");
	}

    /// <summary>
    /// ボス床のカメラ演出
    /// </summary>
    private IEnumerator seq_BossFloorCamera(EDirec10 direc)
    {
        // Final distance of the camera along the facing axis; the intro starts at 4.8.
        float camera_offset = 1.5f;

        // HUD arrows stay disabled and locked for the whole intro and are unlocked only at its
        // end.
        this.mpWorld.getUIManager().disableHUDArrow();
        this.mpWorld.getUIManager().lockHUDArrow();

        yield return new WaitForSeconds(1.0f);

        // The start and end offsets lie on the x axis when facing Right and on the z axis
        // otherwise.
        Vector3 campos_src = ((direc == EDirec10.Right) ? new Vector3(4.8f, 0.0f, 0.0f) : new Vector3(0.0f, 0.0f, 4.8f));
        Vector3 campos_dst = ((direc == EDirec10.Right) ? new Vector3(camera_offset, 0.0f, 0.0f) : new Vector3(0.0f, 0.0f, camera_offset));

        //カメラをロックしてスタート位置へ移動
        mpWorld.getAkari().lockCamera(campos_src, -19.2f);

        float basetime = Time.time;
        // time = elapsed / 3 stays within 0 to 1, e.g. 1.5 s gives 0.5. The second lockCamera
        // value jumps from -19.2 to about -10 on the first pass and eases back to -19.2.
        while (basetime + 3.0f >= Time.time)
        {
            float time = (Time.time - basetime) / 3.0f;
            mpWorld.getAkari().lockCamera(UITween.TweenVector3(ETweenType.InOutQuad, ref campos_src, ref campos_dst, time), UITween.TweenFloat(ETweenType.InOutQuad, -10.0f, -19.2f, time));

            yield return null;
        }

        // 最終的な値にしておく
        mpWorld.getAkari().lockCamera(campos_dst, -19.2f);

        this.mpWorld.getUIManager().unlockHUDArrow();
    }

    /// <summary>
    /// 白い反射を行うライトをセットアップする
    /// </summary>
    public void setLights(bool sun, bool moon, bool sunset, bool burn)
    {
        // Passing exactly one true keeps a single light active; the night shadow overlay shows
        // only with the moon light.
        this.mSunLight.SetActive(sun);
        this.mMoonLight.SetActive(moon);
        this.mSunsetLight.SetActive(sunset);
        this.mBurnLight.SetActive(burn);

        this.mpWorld.getUIManager().setNightShadowVisible(moon);
    }

    /// <summary>
    /// 昼を演出をする
    /// </summary>
    public void setAsDayLight() { this.setLights(true, false, false, false); }

    /// <summary>
    /// 夜を演出をする
    /// </summary>
    public void setAsNightSpot() { this.setLights(false, true, false, false); }

    /// <summary>
    /// 夕方を演出をする
    /// </summary>
    public void setAsSunSet() { this.setLights(false, false, true, false); }

    /// <summary>
    /// 焼野原の反射へセットアップ
    /// </summary>
    public void setAsBurnField() { this.setLights(false, false, false, true); this.StartCoroutine(this.seq_Burnlight_Blink()); }

    /// <summary>
    /// 焼野原演出の点滅
    /// </summary>
    private IEnumerator seq_Burnlight_Blink()
    {
        // Loops once per frame while the burn light is active in the hierarchy, so any setLights
        // call that turns it off ends the coroutine.
        Light bl = this.mBurnLight.GetComponent<Light>();

        float n = 0.5f;
        while (this.mBurnLight.activeInHierarchy)
        {
            // Each value is fed back into Util.Noise1F to give the next one, starting from 0.5;
            // intensity is 1.3 plus a fifth of that value.
            n = Util.Noise1F(n);
            bl.intensity = (n * 0.2f) + 1.3f; // 1.3～1.5の間で動く
            yield return null;
        }
    }

    public void setShadow(bool b)
    {
        // One setting covers all four lights: Hard shadows when true, None when false.
        LightShadows ls = ((b) ? LightShadows.Hard : LightShadows.None);
        this.mSunLight.GetComponent<Light>().shadows = ls;
        this.mMoonLight.GetComponent<Light>().shadows = ls;
        this.mSunsetLight.GetComponent<Light>().shadows = ls;
        this.mBurnLight.GetComponent<Light>().shadows = ls;
    }

    /// <summary>
    /// 現在の階層を全て削除する
    /// </summary>
    public void deleteCurrentFloor()
    {
        // Clears terrain resources, characters, items and floor objects, then both UI panel sets;
        // seq_NextFloor calls this before setupNewFloor.
        this.mpDungeonResource.clearAll();
        this.mpWorld.getCharaManager().deleteCurrentFloor();
        this.mpWorld.getItemManager().deleteCurrentFloor();
        this.mpWorld.getFloorObjManager().deleteCurrentFloor();

        this.mpWorld.getUIManager().clearPanel(false);
        this.mpWorld.getUIManager().clearPanel(true);
    }
    #region Free Point
    /// <summary>
    /// 空きポイント(位置タイル)をランダムに取得する
    /// （壁で無ければ良い）
    /// </summary>
    public Point2D getFreePoint()
    {
        // Picks x in 0 to 59 and y in 0 to 49 until the cell is not a wall; this loops without
        // bound if that area has no non-wall cell.
        Point2D new_pt = new Point2D();
        do
        {
            new_pt.set(UnityEngine.Random.Range(0, 60), UnityEngine.Random.Range(0, 50));
        }
        // 壁であれば取得し直す
        while (this.isWall(new_pt));
        return new_pt;
    }

    /// <summary>
    /// 空きポイント(位置タイル)をランダムに取得する
    /// （壁で無く、キャラクターが居なければ良い）
    /// </summary>
    public Point2D getEmptyPoint()
    {
        // Same range as getFreePoint, but retries while mpWorld.isAny reports anything at the
        // cell.
        Point2D new_pt = new Point2D();
        do
        {
            new_pt.set(UnityEngine.Random.Range(0, 60), UnityEngine.Random.Range(0, 50));
        }
        // 壁であれば取得し直す
        // 何かが居る場合も取得し直す
        while (this.mpWorld.isAny(new_pt));
        return new_pt;
    }

    /// <summary>
    /// フリーの部屋IDをランダムに取得する
    /// </summary>
    public Rect2D getFreeRoom()
    {
        // Uniform room index from 0 to rlength - 1; the result is only sound when the floor has at
        // least one room.
        int rlength = this.getFloorData().getRoomLength();

        return this.getFloorData().getRoomUnSafe(UnityEngine.Random.Range(0, rlength));
    }

    public Rect2D getFreeRoom(out int roomid)
    {
        int rlength = this.getFloorData().getRoomLength();

        // Exposes the chosen index so callers can fetch the entrance of the same room.
        roomid = UnityEngine.Random.Range(0, rlength);
        return this.getFloorData().getRoomUnSafe(roomid);
    }

    /// <summary>
    /// 空いている(床の)位置をランダムに取得する
    /// </summary>
    public Point2D getFreeRoomPoint()
    {
        return this.getFreeRoomPoint(this.getFreeRoom());
    }

    /// <summary>
    /// 指定した部屋情報以内にあるランダムな位置(床限定ではない)を取得する
    /// </summary>
    public Point2D getFreeRoomPoint(Rect2D room)
    {
        // Up to 200 tries on the room rectangle, both edges included: left 3 and right 5 give x of
        // 3, 4 or 5. If every try hits a wall, the last point tried is returned after a warning.
        Point2D new_pt = new Point2D();
        for (int n = 0; n < 200; n++)
        {
            new_pt.set(UnityEngine.Random.Range(room.left, room.right + 1), UnityEngine.Random.Range(room.top, room.bottom + 1));
            if (!isWall(new_pt))
            {
                return new_pt;
            }
        }

        // 200回ランダム取得して新しい部屋を取れなかったらここに来る
        DebugEngine.WARNING("[DungeonManager] getFreeRoomPoint doesn't find any free point.");

        return new_pt;
    }
    #endregion
    #region WallHitOffsetの取得

    /// <summary>
    /// 壁との衝突判定を取得する
    /// </summary>
    public Vector3 getWallHitOffset(Vector3 pos, EDirec10 direc)
    {
        // Shifts the position 0.2 toward negative x before GameUtil.RotateOffsetAddDepth turns the
        // offset to the facing.
        Vector3 offset = new Vector3(-0.2f, 0.0f, 0.0f);
        offset = GameUtil.RotateOffsetAddDepth(offset, direc);
       
        return pos + offset;
    }
    #endregion
    #region 壁判定系
    /// <summary>
    /// 壁判定を取得する
    /// </summary>
    public ECellType getCellType(Point2D pos)
    {
        return this.getFloorData().getCellType(pos.x, pos.y);
    }

    /// <summary>
    /// 壁判定を取得する
    /// </summary>
    public bool isWall(Point2D pos)
    {
        // Relies on enum order: Wall and every cell type after it, Water included, count as wall.
        return (int)this.getFloorData().getCellType(pos.x, pos.y) >= (int)ECellType.Wall;
    }

    /// <summary>
    /// 壁判定を取得する
    /// </summary>
    public bool isSolidWall(Point2D pos)
    {
        // Solid walls are the types from Wall up to but not including Water, so water cells count
        // for isWall but not here.
        return (int)this.getFloorData().getCellType(pos.x, pos.y) >= (int)ECellType.Wall && (int)this.getFloorData().getCellType(pos.x, pos.y) < (int)ECellType.Water;
    }
    #endregion
}
