/*
 * Manages every character on the current floor: the player character Akari, hostile enemies and
 * friendly enemies. It loads enemy stats from a CSV text asset and spawns enemies from per-floor
 * tables. init must run once after Awake has found the sibling World component; each floor setup
 * method then calls initAkari, places Akari and fills the floor, and deleteCurrentFloor destroys
 * everything except Akari. updateAll is a coroutine that plays one turn: Akari acts first, then
 * the other characters in mCharaList order, with moves played together and attacks played one at a
 * time. The three lists share the same Enemy objects, and mAttackWaitTime is one frame counter
 * shared by all attack animations.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class CharaManager : MonoBehaviour
{
	/// <summary>
	/// Sibling World component found in Awake. Nearly every method reaches the dungeon, UI, item
	/// and magic managers through it, so nothing here works before Awake.
	/// </summary>
	private World mpWorld = null;
    /// <summary>
    /// Prefabs indexed by the ObjID field of an enemy's BasicStatus; createEnemy and createFriend
    /// instantiate pfCharacters[(int)ObjID].
    /// </summary>
    public GameObject[] pfCharacters = new GameObject[15];

	private Akari mAkari = null;

	/// <summary>
	/// Friendly and hostile enemies are kept apart so lookups and buffs can target one side; both
	/// are also in mCharaList.
	/// </summary>
	private List<Enemy> mFriendList = new List<Enemy>();
	private List<Enemy> mEnemyList = new List<Enemy>();
	/// <summary>
	/// Turn order for every character except Akari. It holds the same references as the two lists
	/// above, and Akari is never in it, so drawAll, isEmpty and findChara check her separately.
	/// </summary>
	private List<CharaBase> mCharaList = new List<CharaBase>();

	/// <summary>
	/// Next ID handed to a spawned character. It only increases and starts at 1 because Akari is
	/// initialised with ID 0, so ID lookups in removeEnemy and the find methods never match her.
	/// </summary>
	private int mCurrentCharaID = 1;

	/// <summary>
	/// Spawn tables copied from FloorInfo by setupNewFloor; boss and event floors set them to empty
	/// arrays.
	/// </summary>
	private EEnemyID[] mMainEnemyTable;
	private EEnemyID[] mRareEnemyTable;
	private EEnemyID[] mFearEnemyTable;
	/// <summary>
	/// One BasicStatus per EEnemyID value, filled by loadEnemyData in file row order.
	/// </summary>
	private BasicStatus[] mEnemyData = new BasicStatus[(int)EEnemyID.MAX];
	private AnimationData[] mEnemyAnimData = new AnimationData[6];

	/// <summary>
	/// Frame countdown shared by all attack animations. setAttackWait arms it, and waitCharaAttack
	/// and the attack loops in updateAll decrement it once per fixed update.
	/// </summary>
	private int mAttackWaitTime = 0;
	private const int cAttackWaitTimeMax = 300;
	
	// 1フロアの初期モンスター数
	private const int cFloorEnemyDefault = 10;
	private const int cFloorEnemyMax = 20;
	private const int cAkariAreaWidth = 9;
	
	public Akari getAkari(){ return mAkari; }
	public Enemy getEnemy(int index){ return mEnemyList[index]; }
	public int getEnemyNum(){ return mEnemyList.Count; }
	public Enemy getFriend(int index){ return mFriendList[index]; }
	public int getFriendNum(){ return mFriendList.Count; }
	public CharaBase getChara(int index){ return mCharaList[index]; }
	public int getCharaNum(){ return mCharaList.Count; }
	/// <summary>
	/// Indexed by the enum's integer value, so it depends on loadEnemyData storing rows in enum
	/// order.
	/// </summary>
	public BasicStatus getEnemyData(EEnemyID id){ return mEnemyData[(int)id]; }
	public AnimationData getEnemyAnimData(int index){ return mEnemyAnimData[index]; }

	/// <summary>
	/// Defaults to cAttackWaitTimeMax, i.e. 300 fixed updates.
	/// </summary>
	public void setAttackWait(int wait = cAttackWaitTimeMax){ mAttackWaitTime = wait; }
	public void doneWaiting(){ mAttackWaitTime = 0; }

	private void Awake()
	{
		mpWorld = GetComponent<World>();
	}

	/// <summary>
	/// Must run after Awake. It finds the scene object named Akari and gives it a UI panel. It then
	/// loads enemy stats and the animation sets indexed by EChipSetID, which setAnimData later
	/// selects by index.
	/// </summary>
	public void init()
	{
		// プレイヤー生成
		GameObject akari = GameObject.Find("Akari");
		mAkari = akari.GetComponent<Akari>();
		Transform info = mpWorld.getUIManager().createCharaUI();
		mAkari.bindUI(info);

		// エネミーデータ生成
		loadEnemyData();

		// エネミーアニメーションデータ生成
		mEnemyAnimData[(int)EChipSetID.Monster00] = new AnimationData();
		mEnemyAnimData[(int)EChipSetID.Monster00].load("anim_enemy00");
		mEnemyAnimData[(int)EChipSetID.Monster01] = new AnimationData();
		mEnemyAnimData[(int)EChipSetID.Monster01].load("anim_enemy01");
		mEnemyAnimData[(int)EChipSetID.Monster02] = new AnimationData();
		mEnemyAnimData[(int)EChipSetID.Monster02].load("anim_enemy02");
		mEnemyAnimData[(int)EChipSetID.Boss00] = new AnimationData();
		mEnemyAnimData[(int)EChipSetID.Boss00].load("anim_boss00");
		mEnemyAnimData[(int)EChipSetID.Majo] = new AnimationData();
		mEnemyAnimData[(int)EChipSetID.Majo].load("anim_majo");
	}

	private void loadEnemyData()
	{
		// Name-to-enum tables are built from ToString so CSV cells can hold enum names; a cell
		// that matches no name throws KeyNotFoundException.
		Dictionary<string, EElemental> elementTable = new Dictionary<string, EElemental>();
		for( EElemental i = EElemental.None; i < EElemental.MAX; ++i ){
			elementTable.Add(i.ToString(), i);
		}
		Dictionary<string, EEnemyID> enemyTable = new Dictionary<string, EEnemyID>();
		for( EEnemyID i = EEnemyID.Invalid; i < EEnemyID.MAX; ++i ){
			enemyTable.Add(i.ToString(), i);
		}
		Dictionary<string, EItemID> itemTable = new Dictionary<string, EItemID>();
		// Blank drop-item cells map to Invalid; the empty key cannot clash with the loop below
		// because Invalid.ToString() is not empty.
		itemTable.Add(string.Empty, EItemID.Invalid);
		for( EItemID i = EItemID.Invalid; i < EItemID.MAX; ++i ){
			itemTable.Add(i.ToString(), i);
		}

		// Column that holds the display name: 1 for Japanese, otherwise 15 plus the language enum
		// value, so a language whose value is 2 reads column 17.
		int offset = mpWorld.getLang() == ELanguage.JP ? 1 : 15 + (int)mpWorld.getLang();

		TextAsset binTextAsset = Resources.Load ("GameData/EnemyData") as TextAsset;
		List<string> list = binTextAsset.text.Split ('\n').ToList();
		// The first two lines are dropped and never parsed as records.
		list.RemoveAt(0);
		list.RemoveAt(0);

		int enemyindex = 0;
		foreach (string line in list)
		{
			List<string> data = line.Split (',').ToList();
			// Rows with fewer than six cells, such as the empty string after a final newline, are
			// skipped without using a slot.
			if (data.Count < 6) {
				continue;
			}

			BasicStatus status = new BasicStatus ();
			status.Name		   = data[offset];
			status.Level	   = Util.SmartParse(data[2]);
			status.MP		   = Util.SmartParse(data[3]);
			status.HP		   = Util.SmartParse(data[4]);
			status.MaxMP	   = status.MP;
			status.MaxHP	   = (int)status.HP;
			status.Attack	   = Util.SmartParse(data[5]);
			status.Defense	   = Util.SmartParse(data[6]);
			// Resistance and Reversal cells are parsed as hexadecimal, so "1F" gives 31.
			status.Resistance  = System.Convert.ToUInt32(data[7], 16);
			status.Reversal    = System.Convert.ToUInt32(data[8], 16);
			status.Element	   = elementTable[data[9]];
			status.WeakElement = elementTable[data[10]];
			status.ObjID	   = (ECharaObjID)Util.SmartParse(data[11]);
			status.DropItem[0] = (int)itemTable[data[12]];
			status.DropItem[1] = (int)itemTable[data[13]];
			status.DropItem[2] = (int)itemTable[data[14]];
			status.Evolusion = enemyTable[data[15]];
			
			// Every element bonus starts at 1.0f.
			for(int i = 0; i < (int)EElemental.NumOf; ++i){
				status.ElementBonus[i] = 1.0f;
			}
			
			// The slot is the running count of valid rows, not a column value, so the n-th valid
			// row becomes the data for EEnemyID value n. Reordering rows or the enum changes which
			// enemy gets which stats, and more valid rows than EEnemyID.MAX throws
			// IndexOutOfRangeException.
			mEnemyData[enemyindex++] = status;
		}
	}
    
	// アカリ初期化
	public void initAkari(bool is_revive = false, bool is_stageclear = false)
	{
		// The first call fully initialises Akari and restores her from SaveDataManager.score_data.
		// A revive also restores from the save. Any other call on an initialised Akari, stage
		// clear included, only cures, resets the room and adjusts status, then returns early, so
		// is_stageclear only has an effect on the first or revive path.
		if (!mAkari.isInitialized()){
			mAkari.init(this, 0, "Akari", ECharacterType.Akari);
		}
		else if (is_revive) {
			mAkari.revive();
			mAkari.resetRoomID();
		}
		else {
			mAkari.cureSilent();
			mAkari.resetRoomID();
			mAkari.adjustStatus();
			return;
		}

		// Money, level, EXP, HP and MP come straight from the save, replacing whatever Akari held.
		mAkari.setMoney(SaveDataManager.score_data.mMoney);
		mAkari.getStatus().Level = SaveDataManager.score_data.mAkariLevel;
		mAkari.getStatus().EXP = SaveDataManager.score_data.mAkariEXP;
		mAkari.getStatus().HP = SaveDataManager.score_data.mAkariHP;
		mAkari.getStatus().MP = SaveDataManager.score_data.mAkariMP;

		mAkari.equipItemDirectly(((EItemID)SaveDataManager.score_data.mAkariEquipItem));

		// アカリのアイテムを一旦クリアして、復元する
		mAkari.clearItem();
		// Inventory and magic are cleared first so the restore does not stack on what she already
		// carried.
		mAkari.clearMagic();
		List<ItemScore> items = SaveDataManager.score_data.mItems;
		for (int i = 0, size = items.Count; i < size; ++i)
		{
			Item item = mpWorld.getItemManager().createItem(items[i].id);
			// Items saved with magic keep that magic and take its name.
			if (items[i].magic != null) {
				item.magic = items[i].magic;
				item.data.name = item.magic.mName;
			}
			mAkari.addItem(item);
		}
		// アカリのマジックを復元
		List<Magic> magics = SaveDataManager.score_data.mMagics;
		for (int i = 0, size = magics.Count; i < size; ++i) {
			mAkari.addMagic(magics[i]);
		}
		// アカリのアイテム鑑定情報を復元
		for (EItemID i = EItemID.EmptyMagicite; i < EItemID.RaukaNeedle; ++i) {
			// Flags are restored for IDs from EmptyMagicite up to but excluding RaukaNeedle, read
			// from mItemIdentified by enum value.
			mAkari.setIdentified(i, SaveDataManager.score_data.mItemIdentified[(int)i]);
		}
		// アイテムが持てていなかったら、ハラチモポテトを追加
		if (mAkari.getItemNum() == 0) {
			// An empty inventory after the restore gets one HaramochiPotato.
			mAkari.addItem(mpWorld.getItemManager().createItem(EItemID.HaramochiPotato));
		}
		
		// Runs after the inventory is rebuilt and before the KnowBadge check reads badge power.
		mAkari.adjustBadgePower();
		
		// 鑑定バッチがある場合はすべて鑑定・デフォルトで鑑定済みのアイテム
		if (mAkari.hasBadgePower(EItemID.KnowBadge)) {
			mAkari.knowAll();
		}
		else {
			// ゲーム内ショップでアイテムを購入しても鑑定されてしまうため回避
			if (is_revive || is_stageclear) {
				// On revive or stage clear, every carried item below RaukaNeedle is marked
				// identified; the three items below are identified whenever there is no KnowBadge.
				for (int i = 0, size = mAkari.getItemNum(); i < size; ++i) {
					if (mAkari.getItem(i).id < EItemID.RaukaNeedle) {
						mAkari.setIdentified(mAkari.getItem(i).id, true);
					}
				}
			}
			mAkari.setIdentified(EItemID.HaramochiPotato, true);
			mAkari.setIdentified(EItemID.IntPerfume, true);
			mAkari.setIdentified(EItemID.NonameMagicite, true);
		}

		// 村以外で死んでいたら所持金を消費させ蘇生
		if (is_revive && !is_stageclear && mpWorld.getDungeonManager().getDungeonID() <= 3) {
			// A revive that is not a stage clear, in dungeon ID 3 or below, keeps 80% of the money
			// rounded to the nearest: 1000 becomes 800 and 333 becomes 266. The game is saved at
			// once afterward.
			mAkari.setMoney(Mathf.RoundToInt(mAkari.getMoney() * 0.8f));
			mpWorld.getUIManager().addLog(mAkari.openBalloon(2427), false);
			
			// 途中で落ちてもいいように、蘇生直後にセーブ
			mpWorld.saveData(true);
		}

		// Runs last on the restore paths so it sees the restored level, equipment and badges.
		mAkari.adjustStatus();
	}

	// 新しいフロアをセットアップ
	public void setupNewFloor(Point2D start_point, FloorInfo info)
	{
		// アカリ生成・アイテムのロード
		initAkari();
		// initAkari is called with defaults, so after the first floor it only takes the cure path.
		// Placing Akari before spawning lets isEmpty, called by getEnemyFreePoint, treat her tile
		// as taken.
		mAkari.setPos(start_point);

		mMainEnemyTable = info.MainEnemy.ToArray();
		mRareEnemyTable = info.RareEnemy.ToArray();
		mFearEnemyTable = info.FearEnemy.ToArray();

		// Spawn exclusion zone: a 9-by-9 Rect2D built from the start point; getEnemyFreePoint
		// rejects candidates inside it.
		Rect2D akariarea = new Rect2D(start_point, cAkariAreaWidth, cAkariAreaWidth);
		int enemynum = info.EnemyNum;

		// 墓守の森はアカリの周辺は空気読んだ方がいい
		if (info.DungeonID == 7) {
			// Dungeon 7 fills the floor with Wormhole enemies at getEmptyPoint tiles, ignoring the
			// tables and the exclusion zone.
			for (int i = 0; i < enemynum; ++i) {
				Point2D pos = mpWorld.getDungeonManager().getEmptyPoint();
				createEnemy(EEnemyID.Wormhole, pos);
			}
		}
		else {
			// 敵の生成
			UnityEngine.Random.InitState(UnityEngine.Random.Range(0, 90003));
            // After reseeding Unity's generator with one of its own draws (0 to 90002), a floor
            // that has any fear enemies gets exactly one, which uses up one slot of EnemyNum;
            // createRandomEnemy may still add more.
            if (mFearEnemyTable.Length > 0) {
                --enemynum;
                Point2D pos = getEnemyFreePoint(akariarea);
                createEnemy(mFearEnemyTable[UnityEngine.Random.Range(0, mFearEnemyTable.Length)], pos);
			}

			for (int i = 0; i < enemynum; ++i) {
				// 生成される敵はランダム
				EEnemyID id = createRandomEnemy();
				
				Point2D pos = getEnemyFreePoint(akariarea);
				createEnemy(id, pos);
			}
			
			//[vvv][改造]放浪者フレンズ
			if (mpWorld.getDungeonManager().getDungeonID() >= 1 &&
			    mpWorld.getDungeonManager().getDungeonID() <= 3) {
				// Only in dungeons 1 to 3, on floors 6, 9, 12 and so on (above 3 and divisible by
				// 3), and only when Util.ODDS100(30) passes; the village's wanderer setting is
				// reset only when one spawns.
				if (mpWorld.getDungeonManager().getFloor() > 3 && (mpWorld.getDungeonManager().getFloor() % 3) == 0) {
					if (Util.ODDS100(30)) {
						createFriend(EEnemyID.Wanderer, getEnemyFreePoint(akariarea));
						// 設定をクリア
						mpWorld.getVillage().resetDungeonWanderer();
					}
				}
			}
		}
	}

	// ボスフロアセットアップ
	public void setupBossFloor(Point2D start_point, Point2D boss_point, FloorInfo info)
	{
		// アカリ生成・アイテムのロード
		initAkari();
		mAkari.setPos(start_point);
		mAkari.changeDirec(EDirec10.Top);

		// The boss is the first MainEnemy entry at boss_point. The tables are emptied afterward so
		// createRandomEnemy returns Invalid for the rest of the floor.
		createEnemy(info.MainEnemy[0], boss_point);

		// 増えないように各リストはクリア
		mMainEnemyTable = new EEnemyID[0];
		mRareEnemyTable = new EEnemyID[0];
		mFearEnemyTable = new EEnemyID[0];
	}

	// 村初期設定
	public void setupVillageFloor()
	{
		// アカリ生成・アイテムのロード
		initAkari();
		// The village uses the fixed tile (8, 2) and spawns no enemies.
		mAkari.setPos(new Point2D(8, 2));
	}
    
	// だんじょんダンジョンイベントフロアをセットアップ
	public void setupEventFloor(Point2D start_point, Point2D event_point, FloorInfo info)
	{
		// アカリ生成・アイテムのロード
		initAkari();
		mAkari.setPos(start_point);

		// いしのように友達を配置
		createFriend(info.MainEnemy[0], event_point);
		
		// 設定をクリア
		mpWorld.getVillage().resetDungeonWanderer();

		// 増えないように各リストはクリア
		mMainEnemyTable = new EEnemyID[0];
		mRareEnemyTable = new EEnemyID[0];
		mFearEnemyTable = new EEnemyID[0];
	}

	public void deleteCurrentFloor()
	{
		// リストはコンテナだけ削除
		mCharaList.Clear();

		// 中身はそれぞれ削除
		foreach (CharaBase chara in mEnemyList) {
			chara.destroy();
		}
		mEnemyList.Clear();
		foreach (CharaBase chara in mFriendList) {
			chara.destroy();
		}
		mFriendList.Clear();
	}
	
	//[vvv][修正]エネミー生成するだけだから、敵でも味方でも対応させておく
	// エネミー生成
	public Enemy createEnemy(EEnemyID id, Point2D pos)
	{
		// Invalid, which createRandomEnemy returns in the village or with empty tables, falls back
		// to Angora, so this call always spawns something.
		if (id == EEnemyID.Invalid) {
			id = EEnemyID.Angora;
		}
		
		// The prefab comes from the enemy's ObjID; the behaviour component is chosen by ID below
		// and added at runtime.
		GameObject human = (GameObject)Instantiate( pfCharacters[(int)getEnemyData(id).ObjID] );

		Enemy enemy = null;

		switch (id)
		{
		case EEnemyID.Angora:
		case EEnemyID.Alaska:
		case EEnemyID.Siberia:
			enemy = human.AddComponent<EnemyAngora>();
			break;
		//[vvv][仕様変更]恐怖エネミー、物として外部リンクされているので、全エネミーを個別に対応
		case EEnemyID.Kinokodori:
		case EEnemyID.BenitenguDori:
		case EEnemyID.DokutsuruTori:
		case EEnemyID.KaenTori:
			enemy = human.AddComponent<EnemyBird>();
			break;
		//[改造]ボス込みで個別対応案
		case EEnemyID.NinjinBushi:
		case EEnemyID.NinjinMusha:
		case EEnemyID.NinjinSam:
			enemy = human.AddComponent<EnemyNinjin>();
			break;
		case EEnemyID.Ooze:
		case EEnemyID.OozeCobalt:
		case EEnemyID.OozeMinor:
		case EEnemyID.Slime:
			enemy = human.AddComponent<EnemyOoze>();
			break;
		case EEnemyID.Skelton:
		case EEnemyID.RedSkelton:
		case EEnemyID.DarkSkelton:
			enemy = human.AddComponent<EnemySkelton>();
			break;
		case EEnemyID.HungrySlug:
		case EEnemyID.GluttonySlug:
		case EEnemyID.Beelzebub:
			enemy = human.AddComponent<EnemySlug>();
			break;
		case EEnemyID.Fear:
		case EEnemyID.Terror:
		case EEnemyID.Bugaboo:
		case EEnemyID.Spirit:
			enemy = human.AddComponent<EnemyFear>();
			break;
		case EEnemyID.Collector:
		case EEnemyID.Joker:
		case EEnemyID.DevilSummoner:
			enemy = human.AddComponent<EnemyCollector>();
			break;
		case EEnemyID.AkumaMech:
		case EEnemyID.SleepMech:
		case EEnemyID.DevilMech:
			enemy = human.AddComponent<EnemyAkumaMech>();
			break;
		case EEnemyID.Nekopride:
		case EEnemyID.Myagoralle:
		case EEnemyID.CatWalk:
			enemy = human.AddComponent<EnemyNekopride>();
			break;
		case EEnemyID.Golem:
		case EEnemyID.GolemFury:
		case EEnemyID.SatanGolem:
			enemy = human.AddComponent<EnemyGolem>();
			break;
		case EEnemyID.Paladin:
		case EEnemyID.Guardian:
		case EEnemyID.Champion:
			enemy = human.AddComponent<EnemyPaladin>();
			break;
		case EEnemyID.Voodoo:
		case EEnemyID.WeakVoodoo:
		case EEnemyID.Marietta:
		case EEnemyID.Suicide:
		case EEnemyID.Shikigami:
			enemy = human.AddComponent<EnemyVoodoo>();
			break;
		case EEnemyID.Anidoragora:
		case EEnemyID.AnidoragoraB:
		case EEnemyID.AnidoragoraS:
			enemy = human.AddComponent<EnemyAnidora>();
			break;
		case EEnemyID.Otodoragora:
		case EEnemyID.OtodoragoraB:
		case EEnemyID.OtodoragoraS:
			enemy = human.AddComponent<EnemyOtodora>();
			break;
		case EEnemyID.Imodoragora:
		case EEnemyID.ImodoragoraB:
		case EEnemyID.ImodoragoraS:
			enemy = human.AddComponent<EnemyImodora>();
			break;
		case EEnemyID.Anedoragora:
		case EEnemyID.AnedoragoraB:
		case EEnemyID.AnedoragoraS:
			enemy = human.AddComponent<EnemyAnedora>();
			break;
		case EEnemyID.Hahadoragora:
		case EEnemyID.HahadoragoraB:
		case EEnemyID.HahadoragoraS:
			enemy = human.AddComponent<EnemyHahadora>();
			break;
		case EEnemyID.BitterSweet:
		case EEnemyID.TeenAge:
		case EEnemyID.BlueBlossom:
			enemy = human.AddComponent<EnemyBitterSweet>();
			break;
		case EEnemyID.Berserker:
		case EEnemyID.Berserk:
		case EEnemyID.Revenger:
			enemy = human.AddComponent<EnemyBerserker>();
			break;
		case EEnemyID.MajinTank:
		case EEnemyID.PanzerFaust:
		case EEnemyID.BigMaus:
		case EEnemyID.WeakTank:
			enemy = human.AddComponent<EnemyTank>();
			break;
        case EEnemyID.Wanderer:
            enemy = human.AddComponent<EnemyMajoWanderer>();
            break;
        case EEnemyID.WandererD:
            enemy = human.AddComponent<EnemyBossWanderer>();
            break;
		case EEnemyID.Wormhole:
            enemy = human.AddComponent<EnemyWormhole>();
            break;
		default:
			// さっきと同じにして大丈夫なはず
			enemy = human.GetComponent<Enemy>();
			break;
			
		}

		// IDs from MartaAndRiFrenzied to Wanderer inclusive, in enum order, are typed Boss. Each
		// spawn takes the next character ID.
		enemy.setEnemyID(id);
		enemy.init(this, mCurrentCharaID++, getEnemyData(id).Name, 
			(id >= EEnemyID.MartaAndRiFrenzied && id <= EEnemyID.Wanderer ? ECharacterType.Boss : ECharacterType.Enemy));
		enemy.setPos (pos);
		enemy.setParent(mpWorld.getRootField());
        // Bosses at or past Majo_Sigh use the Majo set, other bosses use Boss00, and everything
        // else uses the slot equal to its ObjID.
        enemy.setAnimData(enemy.isBoss() ? (id >= EEnemyID.Majo_Sigh ? (int)EChipSetID.Majo : (int)EChipSetID.Boss00) : (int)getEnemyData(id).ObjID);
		
		// UIバインド
		Transform info = mpWorld.getUIManager().createCharaUI();
		enemy.bindUI(info);
		
		// Appended at the end, so a new enemy acts after every character already present when the
		// next turn snapshots mCharaList.
		mEnemyList.Add(enemy);
		mCharaList.Add(enemy);

        //[修正]敵が出現するときの煙
        mpWorld.getMagicManager().emitAlterEffect(EAlterEffectID.SmokeBlack, pos.ToVec3());

		return enemy;
	}
	
	public Enemy tryCreateEnemy(EEnemyID id, Point2D pos)
	{
		// getEmptyAround may move pos to a free neighbour; if pos and all eight neighbours are
		// taken, nothing spawns and null is returned.
		if (getEmptyAround(ref pos)) {
			return createEnemy(id, pos);
		}
		else {
			return null;
		}
	}

	public EEnemyID createRandomEnemy()
	{
		if (mpWorld.isVillage() || mMainEnemyTable.Length == 0) {
			return EEnemyID.Invalid;
		}
		
		// The roll is 0 to 99. With fear and rare tables filled: 0–4 fear (5%), 5–29 rare (25%),
		// 30–99 main (70%). With no fear enemies, 0–29 go to rare; with no rare enemies, only 0–4
		// leave the main table.
		int odds = UnityEngine.Random.Range(0, 100);
		if (odds < 5 && mFearEnemyTable.Length > 0) {  // 恐怖エネミー生成確率５％
			return mFearEnemyTable[UnityEngine.Random.Range(0, mFearEnemyTable.Length)];
		}
		else if (odds < 30 && mRareEnemyTable.Length > 0) {  // レアエネミー生成確率３０％
			return mRareEnemyTable[UnityEngine.Random.Range(0, mRareEnemyTable.Length)];
		}
		
		return mMainEnemyTable[UnityEngine.Random.Range(0, mMainEnemyTable.Length)];
	}

	// 友好的エネミー生成
	public Enemy createFriend(EEnemyID id, Point2D pos)
	{
		// 指定位置が埋まっていたら生成しない
		if (mpWorld.isAny(pos)) {
			return null;
		}

		// Friends use their own smaller ID-to-component mapping; unlisted IDs fall back to the
		// prefab's Enemy component.
		GameObject human = (GameObject)Instantiate( pfCharacters[(int)getEnemyData(id).ObjID] );
		
		Enemy enemy = null;

		switch (id)
		{
		case EEnemyID.SiberiaChild:
			enemy = human.AddComponent<EnemyAngora>();
			break;
		case EEnemyID.Golem:
			enemy = human.AddComponent<EnemyGolem>();
			break;
		case EEnemyID.Skelton:
			enemy = human.AddComponent<EnemySkelton>();
			break;
		case EEnemyID.Slime:
			enemy = human.AddComponent<EnemyOoze>();
			break;
		case EEnemyID.Paladin:
			enemy = human.AddComponent<EnemyPaladin>();
			break;
		case EEnemyID.Spirit:
			enemy = human.AddComponent<EnemyFear>();
			break;
		case EEnemyID.Tank:
			enemy = human.AddComponent<EnemyTank>();
			break;
		case EEnemyID.Shikigami:
			enemy = human.AddComponent<EnemyVoodoo>();
			break;
		//[改造]こたろう
        case EEnemyID.Kotarou:
            enemy = human.AddComponent<EnemyKotaro>();
            break;
        case EEnemyID.Wanderer:
            enemy = human.AddComponent<EnemyMajoWanderer>();
            break;
		default:
			enemy = human.GetComponent<Enemy>();
			break;
		}

		enemy.setEnemyID(id);
		// Always typed Friend, unlike the boss range in createEnemy.
		enemy.init(this, mCurrentCharaID++, getEnemyData(id).Name, ECharacterType.Friend);
		enemy.setPos (pos);
		enemy.setParent(mpWorld.getRootField());
        // IDs from Majo_Sigh to Wanderer use the Majo set, other bosses use Boss00, the rest use
        // their ObjID. An index past the end is clamped to the last slot, so ObjID 9 uses slot 5.
        int anim_index = (id >= EEnemyID.Majo_Sigh && id <= EEnemyID.Wanderer) ? (int)EChipSetID.Majo : enemy.isBoss() ? (int)EChipSetID.Boss00 : (int)getEnemyData(id).ObjID;
        if (anim_index >= mEnemyAnimData.Length) { anim_index = mEnemyAnimData.Length - 1; }
        enemy.setAnimData(anim_index);

		// UIバインド
		Transform info = mpWorld.getUIManager().createCharaUI();
		enemy.bindUI(info);
		
		// With Insert(0), the newest friend sits at index 0 and acts first among the non-Akari
		// characters.
		mFriendList.Add(enemy);
		// 味方はアカリの次に判定するようにリストに追加
		mCharaList.Insert(0, enemy);
		
		return enemy;
	}


	//[修正]リストを予め退避させずに先頭から処理しちゃうと動いたエネミー優先で戦っちゃうので、そこを修正
	// 各キャラ行動
	public IEnumerator updateAll()
	{
		// Runs one turn as a coroutine, yielding on fixed updates. Characters are sorted into
		// queues by the state they end their action in: moves, friendly attacks, enemy attacks,
		// deaths, and extra-turn (blitz) actors.
		List<CharaBase> movelist = new List<CharaBase>();
		List<CharaBase> attacklist = new List<CharaBase>();
		List<CharaBase> fattacklist = new List<CharaBase>();  // 友好的なエネミー
		List<CharaBase> deadlist = new List<CharaBase>();
		List<CharaBase> blitzlist = new List<CharaBase>();  // ターン超過リスト
		bool is_dashmove = false;

		// 先手は常にアカリ
		for (int exturn = 0; exturn < 2; ++exturn) {
			// Akari gets up to two actions. A curse skips her turn, and the second pass only
			// happens while inBlitz still holds after the first.
			if (mAkari.inCurse()) {
				break;
			}

			// action starts her turn, then updateBase is driven each fixed update until
			// isDoneAction. A move is queued so it plays together with the others.
			mAkari.action();
			while (true) {
				mAkari.updateBase();
				if (mAkari.isDoneAction()) {
					if (mAkari.getState() == ECharaState.Move) {
						movelist.Add (mAkari);
					}
					break;
				}
				yield return new WaitForFixedUpdate();
			}

			if (mAttackWaitTime > 0) {
				yield return StartCoroutine (waitCharaAttack());
			}

			if (mAkari.isDashed()) {
				is_dashmove = true;
			}

			if (!mAkari.inBlitz()) {
				break;
			}
			else if (mAkari.getState() == ECharaState.Move) {
				while (true) {
					mAkari.updateBase();
					if (mAkari.getState() == ECharaState.Wait) {
						break;
					}
					yield return new WaitForFixedUpdate();
				}
			}
			movelist.Clear();
		}

		for (int exturn = 0; exturn < 2; ++exturn) {
			// Pass 0 iterates a copy of mCharaList, so removeEnemy during the pass cannot shift
			// indices; pass 1 gives another action to characters that reported inBlitz in pass 0.
			List<CharaBase> chara_list = new List<CharaBase>(exturn == 0 ? mCharaList : blitzlist);
			for(int i = 0; i < chara_list.Count; ++i) {
				CharaBase chara = chara_list[i];
				if (chara.inCurse()) {
					continue;
				}
				
				bool is_dead = false;
				while (true) {
					if (chara == null) {
						break;
					}

					// action() is polled each fixed update until it returns true; the state at
					// that point decides the queue. Dead characters leave the lists at once but
					// stay in deadlist until destroyed.
					bool result = chara.action();
					if (result) {
						if (chara.isState(ECharaState.Move)) {
							movelist.Add(chara);
						}
						else if (chara.isState(ECharaState.Attack)) {
							if (chara.isFriend()) {
								fattacklist.Add(chara);
							}
							else {
								attacklist.Add(chara);
							}
						}
						else if (chara.isState(ECharaState.Dead)) {
							deadlist.Add(chara);
							is_dead = true;
						}
						if (chara.inBlitz()) {
							blitzlist.Add(chara);
						}
						break;
					}
					
					yield return new WaitForFixedUpdate();
				}

				if (is_dead) {
					removeEnemy(chara.getID(), chara.isFriend());
				}
			}

			// Waits until Unity's null comparison is true for each dead character, i.e. until each
			// has been destroyed.
			if (deadlist.Count > 0) {
				while (true) {
					bool is_alldead = true;
					foreach (var r in deadlist) {
						if (r != null) {
							is_alldead = false;
						}
					}
					
					if (is_alldead) {
						break;
					}
					yield return new WaitForFixedUpdate();
				}
			}

			// 友好的エネミーの攻撃
			// アカリがDone状態になるまで待ってから実行される
			if (fattacklist.Count > 0) {
				// Akari is removed from movelist and her move is finished first, so friends attack
				// from settled positions.
				movelist.RemoveAll((r) => r.isAkari());
				while (mAkari.getState() != ECharaState.Wait) {
					mAkari.updateBase();
					yield return new WaitForFixedUpdate();
				}
                foreach (var chara in fattacklist)
                {
                    if (chara == null)
                    {
                        continue;
                    }
					while (true)
					{
						if (chara == null)
						{
							break;
						}

						chara.updateBase();
						// The shared counter drops every frame; an attack ends once it is at or
						// below zero and the attacker is back in Wait, so after it runs out only
						// the state matters.
						if (--mAttackWaitTime <= 0 && chara.getState() == ECharaState.Wait)
						{
							break;
						}
					
						yield return new WaitForFixedUpdate();
					}
				}
					
				deadlist = deadCheck(chara_list);
				if (deadlist.Count > 0) {
					yield return StartCoroutine(seq_deadCheck(deadlist));
				}
			}


			// All queued movers advance one updateBase per frame together until every one is in
			// Wait. Dash is forced when Akari dashed or the mover is in blitz, and ends for
			// non-blitz movers on reaching Wait.
			while(true){
				bool is_finished = true;
				foreach(CharaBase chara in movelist){
					if (chara == null) {
						continue;
					}
					
					if (is_dashmove || chara.inBlitz()) {
						chara.beginDash();
					}
					
					chara.updateBase();
					
					if (chara.getState() != ECharaState.Wait) {
						is_finished = false;
					}
					else if (is_dashmove && !chara.inBlitz()) {
						chara.endDash();
					}
				}
				
				if (is_finished) {
					break;
				}
				
				yield return new WaitForFixedUpdate();
			}
			
			// たまに階段を超えて２フロア進む事があるのでリターン
			if (mpWorld.getDungeonManager().isFloorEntering()) {
				// Entering a new floor stops the turn before enemy attacks and skips the second
				// pass.
				break;
			}

			// Enemy attacks play one attacker at a time, in the order the attackers chose to
			// attack.
			foreach (CharaBase chara in attacklist) {
                //[vvv][修正]敵の複数化に対応するため、各個体で行動するように修正
                // これまでは行動値500、大丈夫だろ・・・と敵攻撃までは飛ばして同時実行してたけど、
                // どうしようもない場合があるので（透明化装備してる敵の後ろにオジギソウとか）
                // やはりアイドルステートからできる範囲の行動（アニメ）させてからDone状態を確認
				while (true){
					if (chara == null) {
						break;
					}

					chara.updateBase();
					if (--mAttackWaitTime <= 0 && chara.getState () == ECharaState.Wait) {
						break;
					}

					yield return new WaitForFixedUpdate();
				}
			}
			
			// Deaths are checked after the attacks and again after Akari's counter, since each can
			// kill.
			deadlist = deadCheck(chara_list);
			if (deadlist.Count > 0) {
				yield return StartCoroutine(seq_deadCheck(deadlist));
			}

			// マジックリングの反撃
			if (mAkari.isState(ECharaState.Counter)) {
				mAkari.actionCounter();
				if (mAttackWaitTime > 0) {
					yield return StartCoroutine(waitCharaAttack());
				}
			}

			deadlist = deadCheck(chara_list);
			if (deadlist.Count > 0) {
				yield return StartCoroutine(seq_deadCheck(deadlist));
			}

			movelist.Clear();
			attacklist.Clear();
			fattacklist.Clear();
			deadlist.Clear();
		}

		// 64ターンごとに新しいモンスターが入場
		if (mpWorld.getDungeonManager().isNormalFloor() && (mpWorld.getDungeonManager().getTurn() % 64) == 63) {
			// Fires on turns 63, 127, 191 and so on, spawning one random enemy outside the 9-by-9
			// zone built from Akari's current position.
			Rect2D akariarea = new Rect2D(getAkari().getPosition (), cAkariAreaWidth, cAkariAreaWidth);
			createEnemy(createRandomEnemy(), getEnemyFreePoint(akariarea));
		}

	}

	public void removeEnemy(int id, bool is_friend = false)
	{
		// Removes the first character with that ID from the enemy or friend list chosen by
		// is_friend, then from mCharaList; the object itself is never destroyed here.
		if (!is_friend) {
			for (int i = 0, size = mEnemyList.Count; i < size; ++i) {
				if (mEnemyList [i].getID() == id) {
					mEnemyList.RemoveAt (i);
					break;
				}
			}
		}
		else {
			for (int i = 0, size = mFriendList.Count; i < size; ++i) {
				if (mFriendList [i].getID() == id) {
					mFriendList.RemoveAt (i);
					break;
				}
			}
		}

		for (int i = 0, size = mCharaList.Count; i < size; ++i) {
			if (mCharaList [i].getID() == id) {
				mCharaList.RemoveAt (i);
				break;
			}
		}
	}

	List<CharaBase> deadCheck(List<CharaBase> list)
	{
		List<CharaBase> dead_list = new List<CharaBase>();
		for (int i = 0; i < list.Count; ++i) {
			CharaBase chara = list [i];
			// Characters whose checkDie is true are collected and removed from the lists at once;
			// callers pass a snapshot, so the removal does not disturb this loop.
			if (chara != null && chara.checkDie()) {
				dead_list.Add (chara);
				removeEnemy (chara.getID(), chara.isFriend());
			}
		}
		return dead_list;
	}

	IEnumerator seq_deadCheck(List<CharaBase> dead_list)
	{
		// Same wait as in updateAll: it ends when every entry compares equal to null, which Unity
		// reports once the object is destroyed.
		while (true) {
			bool is_alldead = true;
			foreach (var r in dead_list) {
				if (r != null) {
					is_alldead = false;
				}
			}
			
			if (is_alldead) {
				break;
			}
			
			yield return new WaitForFixedUpdate();
		}
	}

	// 各キャラ描画の更新
	public void drawAll()
	{
		// Akari is drawn separately because she is not in mCharaList.
		mAkari.updateDraw();

		foreach(var chara in mCharaList){
			chara.updateDraw ();
		}
	}

	IEnumerator waitCharaAttack()
	{
		// Pre-decrement: a wait of 300 yields 299 fixed updates, a wait of 1 yields none, and the
		// counter ends at 0.
		while (--mAttackWaitTime > 0) {
			yield return new WaitForFixedUpdate();
		}
	}

	#pragma warning disable 0219
	private Point2D getEnemyFreePoint(Rect2D akari_area)
	{
		// Up to 10000 random free points are tried until one has no character and lies outside the
		// zone; if all fail, the last candidate is returned without that check.
		Point2D emptypos = mpWorld.getDungeonManager().getFreePoint();
        for (int i = 0; i < 10000; ++i)
        {
            if (isEmpty(emptypos) && !akari_area.isHit(emptypos))
            {
                break;
            }
            emptypos = mpWorld.getDungeonManager().getFreePoint();
        }
		return emptypos;
	}
	#pragma warning restore 0219
	
	// 自分の周りの空いている位置
	public bool getEmptyAround(ref Point2D pos)
	{
		// pos itself is tried first, then left, right, up, down, then the four diagonals; pos is
		// overwritten with the first tile where mpWorld.isAny is false.
		if (!mpWorld.isAny(pos)) {
			return true;
		}

		if (!mpWorld.isAny(pos.offset(-1, 0))) {
			pos = pos.offset(-1, 0);
			return true;
		}
		if (!mpWorld.isAny(pos.offset(1, 0))) {
			pos = pos.offset(1, 0);
			return true;
		}
		if (!mpWorld.isAny(pos.offset(0, -1))) {
			pos = pos.offset(0, -1);
			return true;
		}
		if (!mpWorld.isAny(pos.offset(0, 1))) {
			pos = pos.offset(0, 1);
			return true;
		}
		if (!mpWorld.isAny(pos.offset(-1, 1))) {
			pos = pos.offset(-1, 1);
			return true;
		}
		if (!mpWorld.isAny(pos.offset(1, 1))) {
			pos = pos.offset(1, 1);
			return true;
		}
		if (!mpWorld.isAny(pos.offset(-1, -1))) {
			pos = pos.offset(-1, -1);
			return true;
		}
		if (!mpWorld.isAny(pos.offset(1, -1))) {
			pos = pos.offset(1, -1);
			return true;
		}
		
		return false;
	}

	// キャラがいない場所か
	public bool isEmpty(Point2D point)
	{
		// Only character positions are compared, not terrain or items.
		if (mAkari.getPosition() == point) {
			return false;
		}
		for (int i = 0, size = mCharaList.Count; i < size; ++i) {
			if (mCharaList [i].getPosition() == point) {
				return false;
			}
		}
		return true;
	}

	// 指定の位置にキャラが居たらそのキャラを
	public CharaBase findChara(Point2D point)
	{
		// Akari is checked first, then mCharaList in turn order.
		if (mAkari.getPosition() == point) {
			return mAkari;
		}
		for (int i = 0, size = mCharaList.Count; i < size; ++i) {
			if (mCharaList [i].getPosition() == point) {
				return mCharaList[i];
			}
		}

		return null;
	}

	// モンスターハウス生成
	public void createMonsterHouse()
	{
		// モンスターハウスは部屋中に行うものなので、アカリがいる部屋に生成するように修正
		if (mAkari.getRoomID() >= 0) {
			// In a room, each tile gets a 50% roll if free. In a corridor, the square from −4 to
			// +4 on both axes around Akari, 9 by 9 tiles, gets the same roll.
			Rect2D room = mpWorld.getDungeonManager().getFloorData().getRoomUnSafe(mAkari.getRoomID());
			for (int x = room.x, x_end = room.x + room.w; x < x_end; ++x) {
				for (int y = room.y, y_end = room.y + room.h; y < y_end; ++y) {
					Point2D pos = new Point2D(x, y);
					// ５０％の確率で生成とする
					if (Util.ODDS100(50) && !mpWorld.isAny(pos)) {
						createEnemy(createRandomEnemy(), pos);
					}
				}
			}
		}
		else {  // 部屋じゃなかったら(通路)
			Point2D pos = mAkari.getPosition();
			for (int x = pos.x - 4, x_end = pos.x + 4; x <= x_end; ++x) {
				for (int y = pos.y - 4, y_end = pos.y + 4; y <= y_end; ++y) {
					Point2D target = new Point2D(x, y);
					// ５０％の確率で生成とする
					if (Util.ODDS100(50) && !mpWorld.isAny(target)) {
						createEnemy(createRandomEnemy(), target);
					}
				}
			}
		}
	}

	//エリアバフ
	public void areaBuff(EBuff buff, Rect2D area, bool akari = false) 
	{
		// Only hostile enemies inside the area are buffed; Akari is buffed when the flag is set,
		// wherever she stands.
		for (int i = 0, size = mEnemyList.Count; i < size; ++i) {
			if (area.isHit(mEnemyList[i].getPosition())) {
				mEnemyList[i].addBuff(buff, 0, false);
			}
		}
		if (akari) {
			mAkari.addBuff(buff, 0, false);
		}
	}

	//[改造]ハラチモファミリー、マガルネDD探す
	public Enemy findNearEnemy(Point2D begin, int radius, int id = -1) 
	{
		// The search area is a square of side 2·radius+1 (radius 2 gives 5 by 5) built from begin.
		// Matches exclude character ID id, so the default -1 excludes none; one match is picked at
		// random, or null when there is none.
		Rect2D area = new Rect2D(begin, radius * 2 + 1, radius * 2 + 1);
		List<Enemy> list = new List<Enemy>();
		for (int i = 0, size = mEnemyList.Count; i < size; ++i) {
			if (area.isHit(mEnemyList[i].getPosition()) && id != mEnemyList[i].getID()) {
				list.Add(mEnemyList[i]);
			}
		}
		if (list.Count == 0) return null;
		return list[UnityEngine.Random.Range(0, list.Count)];
	}
	
	//[改造]複数も対応
	public List<Enemy> findNearEnemyList(Point2D begin, int radius, int id = -1) 
	{
		// Same area and filter, returning every match, possibly an empty list.
		Rect2D area = new Rect2D(begin, radius * 2 + 1, radius * 2 + 1);
		List<Enemy> list = new List<Enemy>();
		for (int i = 0, size = mEnemyList.Count; i < size; ++i) {
			if (area.isHit(mEnemyList[i].getPosition()) && id != mEnemyList[i].getID()) {
				list.Add(mEnemyList[i]);
			}
		}
		return list;
	}
	
	//[改造]味方も対応
	public Enemy findNearFriend(Point2D begin, int radius, int id = -1) 
	{
		// Same search over friends only.
		Rect2D area = new Rect2D(begin, radius * 2 + 1, radius * 2 + 1);
		List<Enemy> list = new List<Enemy>();
		for (int i = 0, size = mFriendList.Count; i < size; ++i) {
			if (area.isHit(mFriendList[i].getPosition()) && id != mFriendList[i].getID()) {
				list.Add(mFriendList[i]);
			}
		}
		if (list.Count == 0) return null;
		return list[UnityEngine.Random.Range(0, list.Count)];
	}
	
	public bool hasFriend(EEnemyID friend)
	{
		// True on the first friend with that enemy ID.
		for (int i = 0, size = mFriendList.Count; i < size; ++i) {
			if (mFriendList[i].getEnemyID() == friend) {
				return true;
			}
		}
		return false;
	}
	
	public Enemy findFriend(EEnemyID friend)
	{
		for (int i = 0, size = mFriendList.Count; i < size; ++i) {
			if (mFriendList[i].getEnemyID() == friend) {
				return mFriendList[i];
			}
		}
		return null;
	}
	
	public void warpFriend(EEnemyID friend, Point2D pos)
	{
		Enemy e = findFriend(friend);
		// Unity's bool conversion is false for null or a destroyed object, so a missing friend is
		// left unmoved.
		if (e) {
			e.setPos(pos);
		}
	}
}
