// アカリの演出エフェクト
public enum EAkariAlter {
	LevelUp = 0,
	MonikeringStone = 1,
	CastSoul = 2,
	CastWind = 3,
	Death = 4,
	Flash = 5,
	GoodStatus = 6,
	BadStatus = 7,
	Cure = 8
};

// 汎用エフェクト（pfAlterEffects の添字）
public enum EAlterEffectID {
	Invalid = -1,
	HitFire = 0,
	HitWeapon = 1,
	HitWater = 2,
	HitIce = 3,
	HitWind = 4,
	HitThunder = 5,
	HitEarth = 6,
	HitLight = 7,
	HitDark = 8,
	HitGround = 9,
	WeakHit = 10,
	SmokeWhite = 11,
	SmokeBlack = 12,
	Flash = 13,
	GoodStatus = 14,
	BossEnd = 15
};

// 魔法の範囲（名前は魔法データの表記、値はセーブに残る）
public enum EArea {
	Invalid = -1,
	LINE = 0,
	WLINE = 1,
	FBLINE = 2,
	CROSS = 3,
	WAY3 = 4,
	FAN = 5,
	LFAN = 6,
	FORWARD = 7,
	THROW = 8,
	SELF = 9,
	AREA1 = 10,
	AREA2 = 11,
	AREA3 = 12,
	ROCKON = 13,
	AREA4 = 14,
	SELFCROSS = 15,
	// 前方一直線 (LINE の別名: この位置なら ToString は LINE のまま)
	Front = LINE,
	/// <summary>
	/// One past SELFCROSS, so it is the count of areas. Front is an alias, not an extra area.
	/// </summary>
	Max = 16
};

// BGM（BGM01～05）
public enum EBGMID {
	DungeonDay = 0,
	DungeonNight = 1,
	DungeonSunset = 2,
	DungeonBoss = 3,
	Village = 4
};

// 基本属性（ビットで組み合わせる）
public enum EBasicElemental {
	/// <summary>
	/// Values are single bits so they can be OR-ed (Fire | Water = 3). Without [Flags], ToString of
	/// 3 prints "3".
	/// </summary>
	None = 0,
	Fire = 1,
	Water = 2,
	Wind = 4,
	Earth = 8,
	Light = 16,
	Dark = 32
};

// 状態異常（GOODBUFF_START より前が時間で切れるもの）
public enum EBuff {
	Poison = 0,
	Sleep = 1,
	Blind = 2,
	Curse = 3,
	Blitz = 4,
	Stun = 5,
	Bind = 6,
	Smell = 7,
	Silence = 8,
	Freeze = 9,
	Burned = 10,
	Equip = 11,
	EquipB = 12,
	/// <summary>
	/// Shares 13 with Guard. It marks where the second group starts without adding an entry.
	/// </summary>
	GOODBUFF_START = 13,
	Guard = 13,
	GuardM = 14,
	GuardH = 15,
	Shield = 16,
	Counter = 17,
	HolyField = 18,
	Strength = 19,
	Revive = 20,
	Appeal = 21,
	MPOff = 22,
	AutoHeal = 23,
	/// <summary>
	/// MAX is the count of real buffs. Max (25) is a separate value, which CureAll passes to cure.
	/// </summary>
	MAX = 24,
	// 全回復の指定
	Max = 25
};

// 地形チップ（cPiecePrefabList の添字: テーマごとに ThemeSize 個、壁は Wall0 + EWallDirec）
public enum ECellID {
	Floor = 0,
	Path = 1,
	Entrance = 2,
	Water = 3,
	Wall0 = 4,
	ThemeSize = 20,
	/// <summary>
	/// Last slot of the 92-entry arrays in DungeonResource.
	/// </summary>
	FenceAV = 91
};

// 地形の種類（3以上が壁）
public enum ECellType {
	RoomFloor = 0,
	PathFloor = 1,
	Entrance = 2,
	Wall = 3,
	// 歩けないが魔法は通る
	Water = 6
};

// 言語メニューの行
public enum ECfgLanguage {
	Japanese = 0,
	English = 1,
	French = 2,
	Korean = 3,
	Chinese = 4,
	Taiwanese = 5,
	Norwegian = 6
};

public enum ECfgLanguageMenuMode {
	PrimaryLanguageSelect = 0,
	SecondLanguageSelect = 1
};

public enum ECfgLanguageMenuSelect {
	NextMenu = 3,
	Cancel = 4
};

// キャラの見た目（データの値が pfCharacters と敵アニメの添字）
public enum ECharaObjID {
	Invalid = -1
};

public enum ECharaState {
	Invalid = -1,
	Idle = 0,
	Move = 1,
	Attack = 2,
	Wait = 3,
	BeforeWait = 4,
	Counter = 5,
	Dead = 6
};

public enum ECharacterType {
	Invalid = -1,
	Akari = 0,
	Friend = 1,
	Enemy = 2,
	Boss = 3
};

// 敵アニメデータの添字
public enum EChipSetID {
	Monster00 = 0,
	Monster01 = 1,
	Monster02 = 2,
	Boss00 = 3,
	Majo = 5 // setAnimData は 5 を超える添字を 5 にする
};

// config.dat の mMisc の添字
public enum EConfig {
	InverseDecide = 0,
	InversePitch = 1,
	RichMode = 2,
	ShowMenuOpenButton = 3,
	StopOnce = 4
};

// 0行目は確認文
public enum EConfirmMenuMode {
	Yes = 1,
	Cancel = 2,
	MAX = 3
};

public enum ECutSceneAnimType {
	FadeIn = 0,
	Impact = 1
};

public enum EDeleteMenuMode {
	Folder01 = 0,
	Folder02 = 1,
	Folder03 = 2,
	Cancel = 3,
	MAX = 4
};

public enum EDialogResult {
	Select1 = 0,
	Select2 = 1,
	Cancel = 2
};

public enum EDialogType {
	DialogOK = 0,
	DialogInput = 1,
	DialogFloor = 2,
	DialogAuto = 3
};

public enum EDirec {
	invalid = -1,
	right = 0,
	left = 1,
	top = 2,
	bottom = 3
};

// テンキー配置の向き
public enum EDirec10 {
	LeftBottom = 1,
	Bottom = 2,
	RightBottom = 3,
	Left = 4,
	Neutral = 5,
	Right = 6,
	TopLeft = 7,
	Top = 8,
	TopRight = 9,
	/// <summary>
	/// Alias of TopRight.
	/// </summary>
	RightTop = 9,
	/// <summary>
	/// Lies outside the keypad digits 1 to 9.
	/// </summary>
	Flip = 10
};

// ダンジョンID
public enum EDungeonType {
	Volcano = 4
};

public enum EEffectType {
	Invalid = -1,
	Linear = 0,
	EaseIn = 1,
	EaseOut = 2,
	Parabolic = 3,
	Fall = 4,
	Actor = 5,
	SingleTopDown = 6
};

// チュートリアルの進行フラグ（ビットはシナリオID）
public enum EFlagDepot : ulong {
	/// <summary>
	/// 1ul keeps every shift inside 64 bits, whereas an int 1 &lt;&lt; 31 would be negative.
	/// </summary>
	AttackTutorial = 1ul << 1,
	FocusTutorial = 1ul << 2,
	MagiciteTutorial = 1ul << 3,
	SlotTutorial = 1ul << 4,
	NickNameTutorial = 1ul << 6,
	WeaknessTutorial = 1ul << 31
};

public enum EGraphicMenuSelect {
	Cancel = 3,
	MAX = 4
};

// QualitySettings のレベル
public enum EGraphicQuality {
	Fastest = 0,
	Medium = 1,
	Beautiful = 2
};

public enum EMagic {
	MagicSPMax = 5
};

// Magic.mMagicFlag のビット
public enum EMagicFlag {
	Cospa = 1,
	Koikoi = 2
};

// 隠しダンジョンのダンジョンID
public enum EMySubDungeonList {
	/// <summary>
	/// ItemManager treats IDs 4 through 8 as one range, so these must stay contiguous.
	/// DiamondCrevasse shares 4 with EDungeonType.Volcano.
	/// </summary>
	DiamondCrevasse = 4,
	HollowInside = 5,
	PersonZero = 6,
	ChineseVap = 7,
	OneShotKitchen = 8
};

// ダンジョン進行フラグ（ビットはシナリオID）
public enum EProgressCode : ulong {
	COMMON_AFTER_TUTORIAL = 1ul << 5,
	COMMON_FIRST_GAMEOVER = 1ul << 8,
	DUNGEON01_BEFORE_BOSS = 1ul << 9,
	DUNGEON01_CLEAR = 1ul << 11,
	DUNGEON02_BEFORE_1F = 1ul << 12,
	DUNGEON02_AFTER_1F = 1ul << 13,
	DUNGEON02_BEFORE_CHECKPOINT = 1ul << 14,
	DUNGEON02_AFTER_CHECKPOINT = 1ul << 17,
	DUNGEON02_CLEAR = 1ul << 18,
	DUNGEON03_BEFORE_1F = 1ul << 19,
	DUNGEON03_AFTER_1F = 1ul << 20,
	DUNGEON03_AFTER_25F = 1ul << 22,
	DUNGEON03_AFTER_50F = 1ul << 23,
	DUNGEON_CLEAR = 1ul << 25,
	COMMON_AFTER_TUTORIAL2 = 1ul << 36,
	DUNGEON04_BEFORE_BOSS = 1ul << 51
};

// タイトルのセーブデータメニューの行
public enum ESaveDataMenuMode {
	SaveDataSlot01 = 0,
	SaveDataSlot02 = 1,
	SaveDataSlot03 = 2,
	DeleteSaveData = 3,
	Cancel = 4,
	MAX = 5
};

// 出現アイテム表（Common から EItemType.Gem 以降の種類ごと）
public enum ESpawnTableParam {
	/// <summary>
	/// setupNewFloor puts item types from Gem onward into Common + (type - Gem), so Common, Pure
	/// and Milk must stay consecutive. Max sizes mSpawnItemList.
	/// </summary>
	Bless = 0,
	Artifact = 1,
	Magic = 2,
	Gem = 3,
	Treasure = 4,
	Common = 5,
	Pure = 6,
	Milk = 7,
	Max = 8
};

// 村の進行フラグ
public static class EStoryFlag {
	/// <summary>
	/// No bit set.
	/// </summary>
	public const ulong Invalid = 0;
	public const ulong Wanderer04 = 1ul << 21;
	public const ulong GodChoice = 1ul << 26;
	public const ulong Badge21 = 1ul << 27;
	public const ulong ContinueMap = 1ul << 28;
	public const ulong Badge31 = 1ul << 29;
	public const ulong Badge12 = 1ul << 38;
	public const ulong Secret12 = 1ul << 39;
	public const ulong Badge22 = 1ul << 40;
	public const ulong Badge23 = 1ul << 41;
	public const ulong Badge24 = 1ul << 49;
	public const ulong EachDungeon = 1ul << 50;
	public const ulong Badge25 = 1ul << 57;
	public const ulong Badge26 = 1ul << 58;
	public const ulong Badge27 = 1ul << 59;
	public const ulong Badge28 = 1ul << 60;
	public const ulong Badge29 = 1ul << 61;
	public const ulong Badge30 = 1ul << 62;
}

// ボスのアイテム入手フラグ
public static class EProgress {
	public const ulong GOT_DUNGEON_1_BOSS_ITEM = 1ul << 48;
	public const ulong GOT_DUNGEON_2_BOSS_ITEM = 1ul << 46;
}

// 村の選択肢（setupMenu の行）
public static class EGreedMenu {
	public const int Buy = 0;
	public const int Sell = 1;
	public const int ReserveGoods = 2;
	public const int Secret = 3;
	public const int SelecSecret = 4;
	public const int Cancel = 5;
	public const int Secret2 = 6;
}

public static class ENickNameMenu {
	public const int Forget = 0;
	public const int Evolve = 1;
	public const int Affinity = 2;
	public const int Secret = 3;
	public const int Cancel = 4;
}

public static class EReactorMenu {
	public const int Enhance = 0;
	public const int CheckSB = 1;
	public const int EnhanceSB = 2;
	public const int Secret = 3;
	public const int Cancel = 4;
}

public static class EWandererMenu {
	public const int Deposit = 0;
	public const int Recover = 1;
	public const int Secret = 2;
	public const int GoAway = 3;
}

// ダイアログID
public static class EDialogNumber {
	public const int FloorSelect = DialogID.cDialog_SelectFloor;
	public const int SecretDungeonHint = DialogID.cDialog_Notice;
}

// 言語の判定
public static class Enums {
	// フォントをダウンロードする言語
	public static bool IsAlterLanguage( this ELanguage lang ) {
		return lang == ELanguage.KO || lang == ELanguage.TW || lang == ELanguage.CH;
	}

	public static bool Is2byte( this ELanguage lang ) {
		// Japanese plus the font-download languages count as two-byte.
		return lang == ELanguage.JP || lang.IsAlterLanguage();
	}

	public static string GetLanguageName( this ELanguage lang ) {
		switch( lang ) {
		case ELanguage.JP: return "日本語";
		case ELanguage.EN: return "English";
		case ELanguage.FR: return "Français";
		case ELanguage.KO: return "한국어";
		case ELanguage.TW: return "中文(繁體)";
		case ELanguage.CH: return "中文(简体)";
		case ELanguage.SP: return "Español";
		// Any language not listed here gets an empty name.
		default: return string.Empty;
		}
	}
}
