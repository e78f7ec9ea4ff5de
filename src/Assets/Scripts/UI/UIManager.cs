using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

// UIの管理: メッセージ・メニュー・HUD
public class UIManager : MonoBehaviour
{
	public GameObject pfCharaUI;
	public GameObject pfPanel;
	public GameObject pfInfoBalloon;
	public GameObject pfAnswers;
	public GameObject pfGoldNum;
	public GameObject pfDungeonScore;
	public GameObject pfDescWindow;

	private World mpWorld;
	private UIMessages mpMessages;
	private UIResourceManager mpResourceManager;
	private UIAnimManager mpAnimManager;
	private UI2DMap mpMap;

	private Transform mUIRoot2D;
	private Transform mUIRootMap;
	private Transform mUIRootCommon;
	private Transform mUIRootChara;

	// HUD
	private Text mFloorName;
	private Text mStatus;
	private Text mLog;
	private List<string> mLogLines = new List<string>();
	private const int cLogMax = 4;
	private Transform mHPBottles;
	private Coroutine mFadeHPBottle;
	private UIImageEX[] mMagicStones = new UIImageEX[Akari.cMaxMagicSlot];
	private int[] mMagicStoneHold = new int[Akari.cMaxMagicSlot];
	private const float cMagicStoneBaseY = -500f;
	private UIImageEX mHUDArrow;
	private Image[] mArrows = new Image[10];
	private UIImageEX mDirecArrow;
	private UIImageEX mFlickArrow;
	private UIImageEX mMenuPull;
	private bool mIsArrowLocked = false;
	private Color cArrowHighlight = new Color(1f, 0.9f, 0.3f);

	// 画面効果
	private GameObject mNightShadow;
	private Image mRedFlash;
	private Image mMagicScreen;
	private Color[] cStormColors = { new Color(1f, 0.3f, 0f), new Color(0.5f, 0.9f, 1f), new Color(0.4f, 1f, 0.5f), new Color(1f, 1f, 0.6f), new Color(0.4f, 0f, 0.5f) };
	private Image mWhiteFade;
	private Image mInvertFlash;
	private GameObject mTweetButton;
	private const float cTweetButtonY = -330f;
	private GameObject mBlindScreen;
	private bool mIsWhite = false;
	private Coroutine mFadeWhite;

	// メニュー (アイテム・魔法の一覧をタッチで選ぶ)
	private GameObject mMenu;
	private Text mMenuTitle;
	private Text[] mMenuRows = new Text[cMenuRowMax];
	private Text mMenuFoot;
	private EMenuMode mMenuMode;
	private List<Item> mMenuItems;
	private bool mIsMenuOpen = false;
	private int mLastMenuSelected = -1;
	private int mLastMenu = 0;      // インベントリのページ (0: アイテム 1: 魔法)
	private int mMenuPage = 0;
	private int mSwapFrom = -1;
	private bool mWasFreezed;
	private const int cMenuRowMax = 8;
	private const float cMenuRowTop = 300f;
	private const float cMenuRowSpace = 70f;

	// 選択肢・所持金・スコア・シーン
	private UIAnswers mAnswers;
	private List<UIGoldNum> mGoldNums = new List<UIGoldNum>();
	private UIDungeonScore mDungeonScore;
	private UIDescWindow mDescWindow;
	private Image mAkariFace;
	private Image mGraphicHint;
	private Text mSceneTitle;
	private float mSceneTitleEnd;
	private const int cGoldNumMax = 5;

	// 範囲パネル
	private List<GameObject> mAkariPanels = new List<GameObject>();
	private List<GameObject> mEnemyPanels = new List<GameObject>();
	private List<GameObject> mPanelPool = new List<GameObject>();
	private Color cAkariPanelColor = new Color(0.3f, 0.6f, 1f, 0.5f);
	private Color cEnemyPanelColor = new Color(1f, 0.3f, 0.3f, 0.5f);
	private Color cDangerPanelColor = new Color(0.6f, 0f, 0.2f, 0.7f);

	void Awake()
	{
		mpWorld = Util.GetComponentSafe<World>("World");
		mpMessages = GetComponent<UIMessages>();
		mpResourceManager = GetComponent<UIResourceManager>();
		mpAnimManager = GetComponent<UIAnimManager>();

		mUIRoot2D = transform.Find("UIRoot2D");
		mUIRootMap = transform.Find("UIRootMap");
		mUIRootCommon = transform.Find("UIRootCommon");
		mUIRootChara = transform.Find("UIRootChara");

		mFloorName = Util.GetComponentSafe<Text>(mUIRoot2D, "FloorName");
		mStatus = Util.GetComponentSafe<Text>(mUIRoot2D, "Status");
		mLog = Util.GetComponentSafe<Text>(mUIRoot2D, "Log");
		mHPBottles = mUIRoot2D.Find("HPBottle");
		for (int i = 0; i < mMagicStones.Length; ++i)
		{
			mMagicStones[i] = new UIImageEX(mUIRoot2D, "MagicStone" + i);
		}
		mHUDArrow = new UIImageEX(mUIRoot2D, "HUDArrow");
		// Every direction except Neutral gets an image, so mArrows[(int)Neutral] stays null.
		for (EDirec10 d = EDirec10.LeftBottom; d <= EDirec10.TopRight; ++d)
		{
			if (d != EDirec10.Neutral)
			{
				mArrows[(int)d] = Util.GetComponentSafe<Image>(mHUDArrow.getTransform(), "Arrow" + (int)d);
			}
		}
		mDirecArrow = new UIImageEX(mUIRoot2D, "DirecArrow");
		mFlickArrow = new UIImageEX(mUIRoot2D, "FlickArrow");
		mMenuPull = new UIImageEX(mUIRoot2D, "MenuPull");

		mNightShadow = transform.Find("NightShadow").gameObject;
		mRedFlash = Util.GetComponentSafe<Image>(transform, "RedFlash");
		mMagicScreen = Util.GetComponentSafe<Image>(transform, "MagicScreen");
		mWhiteFade = Util.GetComponentSafe<Image>(transform, "WhiteFade");
		mInvertFlash = Util.GetComponentSafe<Image>(transform, "InvertFlash");
		mTweetButton = mUIRootCommon.Find("ButtonTweet").gameObject;
		mBlindScreen = transform.Find("BlindScreen").gameObject;

		mMenu = mUIRootCommon.Find("Menu").gameObject;
		mMenuTitle = Util.GetComponentSafe<Text>(mMenu.transform, "MenuTitle");
		for (int i = 0; i < cMenuRowMax; ++i)
		{
			mMenuRows[i] = Util.GetComponentSafe<Text>(mMenu.transform, "Row" + i);
		}
		mMenuFoot = Util.GetComponentSafe<Text>(mMenu.transform, "MenuFoot");
		mAkariFace = Util.GetComponentSafe<Image>(mUIRootCommon, "TalkDialogue/Window/FaceL");
		mGraphicHint = Util.GetComponentSafe<Image>(mUIRootCommon, "GraphicHint");
		mSceneTitle = Util.GetComponentSafe<Text>(transform, "SceneTitle");

		mpMap = mUIRootMap.GetComponent<UI2DMap>();
		mpMap.init(mpWorld, mUIRootMap);
		getDialogManager().setManager(mpWorld, mpWorld.getAudio(), mUIRootCommon);
	}

	void Start()
	{
		mDirecArrow.setActive(false);
		mFlickArrow.setActive(false);
		mMenuPull.setActive(false);
		mHPBottles.gameObject.SetActive(false);
		mRedFlash.gameObject.SetActive(false);
		mMagicScreen.gameObject.SetActive(false);
		mWhiteFade.gameObject.SetActive(false);
		mInvertFlash.gameObject.SetActive(false);
		mTweetButton.SetActive(false);
		mBlindScreen.SetActive(false);
		mMenu.SetActive(false);
		mGraphicHint.gameObject.SetActive(false);
		setAkariFace(ETalkEmotion.Normal);
		mSceneTitle.gameObject.SetActive(false);
	}

	void Update()
	{
		if (mSceneTitle.gameObject.activeSelf && Time.time >= mSceneTitleEnd)
		{
			mSceneTitle.gameObject.SetActive(false);
		}
		// スコアの共有ボタン
		if (mDungeonScore && mpWorld.getAkari().getTouchInput().isTouched())
		{
			Transform button = mDungeonScore.transform.Find("ButtonShare");
			if (button.gameObject.activeSelf && isOnRect(button, mpWorld.getAkari().getTouchInput().getTouchPositionBased()))
			{
				mDungeonScore.share();
			}
		}
	}

	// 画面の点が UI の矩形の中か
	private static bool isOnRect(Transform t, Vector2 pos)
	{
		// The test is symmetric around the transform's position, so the rectangle is taken as
		// centred on its pivot.
		Vector2 size = ((RectTransform)t).sizeDelta;
		return Mathf.Abs(pos.x - t.position.x) <= size.x / 2 && Mathf.Abs(pos.y - t.position.y) <= size.y / 2;
	}

	// 全体
	public World getWorld() { return mpWorld; }
	public Scenario getScenarioManager() { return GetComponent<Scenario>(); }
	public UICutSceneManager getCutSceneManager() { return GetComponent<UICutSceneManager>(); }
	public UIDialogManager getDialogManager() { return GetComponent<UIDialogManager>(); }
	public UIResourceManager getResourceManager() { return mpResourceManager; }
	public UITalkDialogue getTalkDialogue() { return Util.GetComponentSafe<UITalkDialogue>(mUIRootCommon, "TalkDialogue"); }
	public UIMajoName getUIMajoName() { return Util.GetComponentSafe<UIMajoName>(mUIRootCommon, "MajoName"); }
	public Transform getUIRootCommon() { return mUIRootCommon; }

	// キャラの頭上のUI(ダメージとMPバー)
	public Transform createCharaUI()
	{
		return Instantiate(pfCharaUI, mUIRootChara, false).transform;
	}

	public void setVisibleUIRoot2D(bool b) { mUIRoot2D.gameObject.SetActive(b); }
	public void setVisibleUIRootMap(bool b) { mUIRootMap.gameObject.SetActive(b); }

	// シナリオ中は HUD と地図を隠す
	public void setScenarioMode(bool b)
	{
		setVisibleUIRoot2D(!b);
		setVisibleUIRootMap(!b);
	}

	public void setNightShadowVisible(bool b) { mNightShadow.SetActive(b); }

	public void setAkariFace(ETalkEmotion emotion)
	{
		mAkariFace.sprite = mpResourceManager.getFaceSprite(ETalkCharacter.Akari, (int)emotion);
	}

	public void playAnimation(UIAnimID id, bool b)
	{
		mpAnimManager.play((int)id, b);
	}

	// 画面を覆う魔法 (霧と嵐): 色を付けて覆い、薄れて消える
	public void emitMagicEffect(EGraphicType type)
	{
		// Storm colours are indexed from StormF, so the storm types must follow StormF in order
		// and number at most five.
		mMagicScreen.color = type == EGraphicType.Fog ? Color.white : cStormColors[type - EGraphicType.StormF];
		// Starts at 60% opacity and fades to clear over 1.5 seconds, then the image is hidden.
		StartCoroutine(seq_FadeImage(mMagicScreen, 0.6f, 0f, 1.5f, false));
	}

	// アカリの演出 (親が無ければアカリの頭上)
	public GameObject emitAkariAlterEffect(EAkariAlter id, Transform parent = null)
	{
		if (parent == null)
		{
			parent = mpWorld.getAkari().getCharaUI().getTransform();
		}
		GameObject effect = Instantiate(mpResourceManager.getAkariAlterEffect(id), parent, false);
		// The effect destroys itself after two seconds, so the returned object must not be used
		// after that.
		Destroy(effect, 2.0f);
		return effect;
	}

	// ターンごと
	public void turnUpdate()
	{
		mpMap.update();
	}

	// ダンジョン名と階層
	public void setupNewFloor(int dungeonid, int floor)
	{
		mFloorName.text = getDungeonName(dungeonid) + " " + getReplacedMessage(1120, floor.ToString());
		mpMap.setupNewFloor();
		updateStatusUI();
		playAnimation(UIAnimID.FloorOpening, true);
	}

	public void floorEnd()
	{
		playAnimation(UIAnimID.FloorEnding, true);
	}

	// レベル・MP・所持金・HPボトル・魔法石
	public void updateStatusUI()
	{
		Akari akari = mpWorld.getAkari();
		if (akari == null)
		{
			return;
		}
		BasicStatus status = akari.getStatus();
		mStatus.text = "Lv" + status.Level + "  MP " + status.MP + "/" + status.MaxMP + "  " + akari.getMoney() + "G";
		for (int i = 0; i < mHPBottles.childCount; ++i)
		{
			// Shows one bottle per UI HP point. For example, 3 HP with 5 child bottles shows the
			// first three.
			mHPBottles.GetChild(i).gameObject.SetActive(i < akari.getUIHP());
		}
		for (int slot = 0; slot < mMagicStones.Length; ++slot)
		{
			Magic magic = akari.getMagicSlot(slot);
			mMagicStones[slot].setActiveCheck(magic != null);
			if (magic != null)
			{
				mMagicStones[slot].setSubText(magic.mName + " " + akari.getCurrentUseMP(magic.mUseMP, magic, slot));
			}
		}
	}

	// メッセージ
	public string getMessage(int id) { return mpMessages.getMessage(id); }
	public string getReplacedMessage(int id, string replace) { return mpMessages.getReplacedMessage(id, replace); }
	public string getReplacedMessage2(int id, string replace1, string replace2) { return mpMessages.getReplacedMessage2(id, replace1, replace2); }

	// 話し手の名前 (1000～: 短い名前、1010～: 肩書き付き)
	public string getCharaName(ETalkCharacter chara, bool is_fullname)
	{
		// Short names take ids 1000 to 1009, so a character value of 10 or more would read a
		// full-name entry.
		return getMessage((is_fullname ? 1010 : 1000) + (int)chara);
	}

	public string getDungeonName(int dungeonid)
	{
		return getMessage(1130 + dungeonid);
	}

	// 画面下のログ (新しい順に数行)
	public void addLog(string text, bool is_reset = false)
	{
		if (is_reset)
		{
			mLogLines.Clear();
		}
		// The newest line goes first. Line breaks are flattened so each entry takes one row.
		mLogLines.Insert(0, text.Replace("\n", " "));
		// At most four lines are kept: a fifth insert drops the entry at index 4, the oldest.
		if (mLogLines.Count > cLogMax)
		{
			mLogLines.RemoveAt(cLogMax);
		}
		mLog.text = string.Join("\n", mLogLines.ToArray());
	}

	// 画面の中央に場面の題をしばらく出す
	public void showSceneTitle(string title)
	{
		mSceneTitle.text = title;
		mSceneTitle.gameObject.SetActive(true);
		mSceneTitleEnd = Time.time + 2.5f;
	}

	// キャラについて行くふきだし
	public UIInfoBalloon openFollowBalloon(string text, Transform target, Vector2 offset, int life_sec)
	{
		UIInfoBalloon balloon = Instantiate(pfInfoBalloon, mUIRoot2D, false).GetComponent<UIInfoBalloon>();
		balloon.setup(text, target.position, life_sec);
		balloon.bindTarget(target, offset);
		return balloon;
	}

	// メニュー・選択肢
	public void openMenu(EMenuMode mode, List<Item> items = null, int index = 0)
	{
		mMenuMode = mode;
		mMenuItems = items;
		mMenuPage = index;
		mSwapFrom = -1;
		mLastMenuSelected = -1;
		mIsMenuOpen = true;
		Akari akari = mpWorld.getAkari();
		// Remembers whether Akari was already frozen, so closeMenu can leave that freeze in place.
		mWasFreezed = akari.isFreezed();
		akari.setFreeze(true);
		mMenu.SetActive(true);
		refreshMenu();
		StartCoroutine(seq_Menu());
	}

	public bool isMenuOpen() { return mIsMenuOpen; }
	public int getLastMenuSelected() { return mLastMenuSelected; }
	public void setLastMenu(int index) { mLastMenu = index; }
	public void resetLastMenuInventory() { mLastMenu = 0; }

	private void closeMenu(int selected)
	{
		mLastMenuSelected = selected;
		mIsMenuOpen = false;
		mMenu.SetActive(false);
		// 持ち物メニューを閉じるとアカリは動ける (魔法の名付けや場面から開いた時も)
		if (!mWasFreezed || mMenuMode == EMenuMode.Inventory)
		{
			mpWorld.getAkari().setFreeze(false);
		}
	}

	private bool isMagicMenu()
	{
		// Inventory page 1 is the magic list. SelectMagic always shows magic.
		return mMenuMode == EMenuMode.SelectMagic || (mMenuMode == EMenuMode.Inventory && mLastMenu == 1);
	}

	private int getMenuCount()
	{
		Akari akari = mpWorld.getAkari();
		// A list passed to openMenu takes precedence over Akari's own items. Magic counts ignore
		// it.
		return isMagicMenu() ? akari.getMagicNum() : (mMenuItems != null ? mMenuItems.Count : akari.getItemNum());
	}

	private Item getMenuItem(int entry)
	{
		return mMenuItems != null ? mMenuItems[entry] : mpWorld.getAkari().getItem(entry);
	}

	// 題、一行に一つのアイテムか魔法、下にページ送りと閉じる
	private void refreshMenu()
	{
		Akari akari = mpWorld.getAkari();
		// Rounds up and never goes below one page: 0 entries give 1 page, and 9 entries give 2.
		int pages = Mathf.Max(1, (getMenuCount() + cMenuRowMax - 1) / cMenuRowMax);
		// This clamp also corrects page turns from the footer, so paging past either end stays on
		// the first or last page.
		mMenuPage = Mathf.Clamp(mMenuPage, 0, pages - 1);
		int title = isMagicMenu() ? 1501 : (mMenuMode == EMenuMode.SellItem ? 1511 : (mMenuMode == EMenuMode.BuyItem ? 1512 : 1500));
		mMenuTitle.text = (mSwapFrom >= 0 ? getMessage(1506) + ": " : "") + getMessage(title) + " " + (mMenuPage + 1) + "/" + pages;
		for (int i = 0; i < cMenuRowMax; ++i)
		{
			int entry = mMenuPage * cMenuRowMax + i;
			string text = string.Empty;
			if (entry < getMenuCount() && isMagicMenu())
			{
				Magic magic = akari.getMagic(entry);
				text = magic.mName + "  MP" + akari.getCurrentUseMP(magic.mUseMP, magic, entry);
			}
			else if (entry < getMenuCount())
			{
				Item item = getMenuItem(entry);
				// Items at or above UnknownItemMax are always named. Unidentified ones show a
				// placeholder, except in the buy menu.
				bool known = item.id >= EItemID.UnknownItemMax || akari.isIndentified(item.id) || mMenuMode == EMenuMode.BuyItem;
				text = (akari.getEquipItem() == item.id ? "E " : "") + (known ? item.data.name : getMessage(1509));
				// Selling pays half price, rounded down by integer division: 15G sells for 7G.
				if (mMenuMode == EMenuMode.SellItem) { text += "  " + item.data.price / 2 + "G"; }
				if (mMenuMode == EMenuMode.BuyItem) { text += "  " + item.data.price + "G"; }
			}
			mMenuRows[i].text = text;
		}
		mMenuFoot.text = "<   " + getMessage(1508) + "   >";
	}

	private IEnumerator seq_Menu()
	{
		TouchInput touch = mpWorld.getAkari().getTouchInput();
		// Clearing input and waiting past the opening frame keeps the touch or key that opened the
		// menu from acting on it.
		touch.clearInput();
		// 開いたフレームのキーは見ない
		yield return new WaitForEndOfFrame();
		yield return null;
		while (mIsMenuOpen)
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				closeMenu(-1);
				break;
			}
			if (touch.isTouched())
			{
				Vector2 pos = touch.getTouchPositionBased() - (Vector2)mMenu.transform.position;
				// Touch is measured from the menu centre. Above 335 is the title, below -225 is
				// the footer, and rows lie between.
				if (pos.y > cMenuRowTop + cMenuRowSpace / 2)
				{
					// 題に触るとアイテムと魔法を切り替える
					if (mMenuMode == EMenuMode.Inventory && mSwapFrom < 0)
					{
						mLastMenu = 1 - mLastMenu;
						mMenuPage = 0;
					}
				}
				else if (pos.y < cMenuRowTop - cMenuRowSpace * (cMenuRowMax - 0.5f))
				{
					if (Mathf.Abs(pos.x) < 100f)
					{
						closeMenu(-1);
						break;
					}
					// A touch left or right of the middle 200 units turns the page. refreshMenu
					// clamps the result.
					mMenuPage += pos.x < 0 ? -1 : 1;
				}
				else
				{
					// Row i is centred at 300 - 70*i, so rounding picks the nearest row. A touch
					// at y = 160 selects row 2 of the current page.
					int entry = mMenuPage * cMenuRowMax + Mathf.RoundToInt((cMenuRowTop - pos.y) / cMenuRowSpace);
					// Blank rows past the last entry are ignored.
					if (entry < getMenuCount())
					{
						yield return StartCoroutine(seq_MenuSelect(entry));
					}
				}
				// A selection may have closed the menu, in which case it is not redrawn.
				if (mIsMenuOpen)
				{
					refreshMenu();
				}
			}
			yield return null;
		}
	}

	// 選んだものに何をするか (インベントリ以外はそれを返して閉じる)
	private IEnumerator seq_MenuSelect(int entry)
	{
		Akari akari = mpWorld.getAkari();
		// Other modes only report the chosen index through closeMenu and leave the action to the
		// caller.
		if (mMenuMode != EMenuMode.Inventory)
		{
			closeMenu(entry);
			yield break;
		}
		// A pending swap uses this tap as the destination instead of opening choices.
		if (mSwapFrom >= 0)
		{
			akari.swapMagic(mSwapFrom, entry);
			mSwapFrom = -1;
			yield break;
		}

		UIAnswers answers = openAnswers();
		if (isMagicMenu())
		{
			answers.setupBase(4);
			answers.setupMenu(getMessage(1502), (int)EMenuResult.UseMagic);
			answers.setupMenu(getMessage(1506), (int)EMenuResult.SwapMagic);
			answers.setupMenu(getMessage(1504), (int)EMenuResult.DropMagic);
		}
		else
		{
			bool equipped = akari.getEquipItem() == getMenuItem(entry).id;
			// バッジは持っているだけで効くので使えない
			bool usable = getMenuItem(entry).data.type != EItemType.Badge;
			// The count must match the number of setupMenu calls below, including the trailing
			// cancel.
			answers.setupBase(usable ? 4 : 3);
			if (usable) answers.setupMenu(getMessage(equipped ? 1505 : 1502), (int)(equipped ? EMenuResult.UnEquip : EMenuResult.UseItem));
			answers.setupMenu(getMessage(1503), (int)EMenuResult.ThrowItem);
			answers.setupMenu(getMessage(1504), (int)EMenuResult.DropItem);
		}
		answers.setupMenu(getMessage(1507), (int)EMenuResult.Invalid);
		yield return StartCoroutine(seq_WaitAnswers(answers));
		// The last choice is always cancel and maps to Invalid regardless of its jump target.
		EMenuResult result = answers.getSelect() == answers.getChoiseNum() - 1 ? EMenuResult.Invalid : (EMenuResult)answers.getJumpTarget(answers.getSelect());
		closeAnswers();
		if (result == EMenuResult.Invalid)
		{
			yield break;
		}
		if (result == EMenuResult.SwapMagic)
		{
			// The menu stays open, and the next tapped entry completes the swap.
			mSwapFrom = entry;
			yield break;
		}

		// The menu is closed, and any freeze released, before the action runs on the entry.
		closeMenu(entry);
		switch (result)
		{
			case EMenuResult.UseItem: akari.useItem(entry); break;
			case EMenuResult.ThrowItem: akari.throwItem(entry); break;
			case EMenuResult.DropItem: akari.discardItem(entry); break;
			case EMenuResult.UnEquip: akari.unEquip(); break;
			case EMenuResult.UseMagic: akari.useMagic(akari.getMagic(entry), false, true); break;
			case EMenuResult.DropMagic: akari.dropMagic(akari.getMagic(entry)); break;
		}
		updateStatusUI();
	}

	// 鑑定: 持ち物から一つ選んで鑑定し、使った道具を消す
	public void identifyItem(int id)
	{
		StartCoroutine(seq_SelectAndUse(EMenuMode.SelectItem, id));
	}

	// 魔法の強化: 魔法を一つ選んで育て、使った道具を消す
	public void enhanceMagic(int slot)
	{
		StartCoroutine(seq_SelectAndUse(EMenuMode.SelectMagic, slot));
	}

	private IEnumerator seq_SelectAndUse(EMenuMode mode, int used_item)
	{
		// Waits for any menu already open so this one does not overwrite its state.
		yield return new WaitWhile(isMenuOpen);
		openMenu(mode);
		yield return new WaitWhile(isMenuOpen);
		int selected = getLastMenuSelected();
		// A cancelled selection consumes nothing.
		if (selected < 0)
		{
			yield break;
		}
		Akari akari = mpWorld.getAkari();
		if (mode == EMenuMode.SelectMagic)
		{
			akari.growMagic(selected);
		}
		else
		{
			Item item = akari.getItem(selected);
			// Only items below UnknownItemMax have an identified flag.
			if (item.id < EItemID.UnknownItemMax)
			{
				akari.setIdentified(item.id, true);
			}
			addLog(getReplacedMessage(1513, item.data.name));
		}
		// A negative index skips removing the used item.
		if (used_item >= 0)
		{
			akari.removeItem(used_item);
		}
		updateStatusUI();
	}

	public UIAnswers openAnswers()
	{
		// Only the latest answers object is kept, and closeAnswers closes that one.
		mAnswers = Instantiate(pfAnswers, mUIRootCommon, false).GetComponent<UIAnswers>();
		mAnswers.bindManager(this);
		return mAnswers;
	}

	// 選択肢をタッチするまで待つ
	public IEnumerator seq_WaitAnswers(UIAnswers answers)
	{
		TouchInput touch = mpWorld.getAkari().getTouchInput();
		touch.clearInput();
		// Preselects the first choice. Checks start a frame later, so the opening touch is not
		// counted.
		answers.select(0);
		while (true)
		{
			yield return null;
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				answers.select(-1);
				break;
			}
			if (touch.isTouched())
			{
				int hit = -1;
				// If touch areas overlap, the last matching choice wins.
				for (int i = 0; i < answers.getChoiseNum(); ++i)
				{
					if (isOnRect(answers.transform.Find("Answer0" + i), touch.getTouchPositionBased()))
					{
						hit = i;
					}
				}
				if (hit >= 0)
				{
					answers.select(hit);
					mpWorld.getAudio().playSE(ESeID.Decide);
					break;
				}
			}
		}
	}

	public void closeAnswers()
	{
		mAnswers.close();
		mAnswers = null;
	}

	// 魔法の説明の窓 (comp があれば比べて出す)
	public void openDescription(Magic magic, int slot, Magic comp = null)
	{
		// Only one description window exists at a time.
		closeDescription();
		mDescWindow = Instantiate(pfDescWindow).GetComponent<UIDescWindow>();
		mDescWindow.setup(this, magic, slot, comp);
	}

	public void closeDescription()
	{
		if (mDescWindow)
		{
			mDescWindow.playEnd();
			mDescWindow = null;
		}
	}

	// 地図の全てのマスを見せる
	public void openMap()
	{
		mpMap.openAll();
	}

	// 終わったダンジョンの成績
	public void openDungeonScore(int is_gamecleared)
	{
		DungeonManager dm = mpWorld.getDungeonManager();
		mDungeonScore = Instantiate(pfDungeonScore, mUIRootCommon, false).GetComponent<UIDungeonScore>();
		mDungeonScore.setup(this, dm.getDungeonID(), dm.getLastFloor(), dm.getLastTurn(), dm.getLastDefeatedEnemy(), dm.getLastUsedMagic(), dm.getLastUsedItem(),
			SaveDataManager.score_data.mTotalTurn, (long)SaveDataManager.score_data.mTotalTime, mpWorld.getAkari().getMoney(), is_gamecleared);
	}

	public void closeDungeonScore()
	{
		if (mDungeonScore)
		{
			Destroy(mDungeonScore.gameObject);
		}
	}

	// 所持金 (選択肢の値段)
	public void setupGoldNum()
	{
		// These are created on first use and then kept, so an index passed to setGoldNum must be
		// below five.
		while (mGoldNums.Count < cGoldNumMax)
		{
			UIGoldNum gold = Instantiate(pfGoldNum, mUIRootCommon, false).GetComponent<UIGoldNum>();
			gold.getNumber().setup(mpResourceManager, UINumberType.Money, 16);
			gold.setActive(false);
			mGoldNums.Add(gold);
		}
	}

	public void setGoldNum(int index, int price, Vector3 pos)
	{
		setupGoldNum();
		mGoldNums[index].setActive(true);
		mGoldNums[index].setPos(pos);
		mGoldNums[index].setGold(price);
	}

	public void resetGoldNum()
	{
		foreach (UIGoldNum gold in mGoldNums)
		{
			gold.setActive(false);
		}
	}

	// 攻撃範囲パネル (アカリ用と敵用の二組)
	public void showArea(Point2D pos, EDirec10 direc, EArea area, bool is_enemy, bool is_danger)
	{
		// Akari and enemy panels are separate sets, and clearing one leaves the other shown.
		clearPanel(is_enemy);
		foreach (Point2D p in mpWorld.getMagicManager().calcArea(pos, direc, area))
		{
			// Tiles inside solid walls get no panel.
			if (!mpWorld.isSolidWall(p))
			{
				setPanel(p, is_danger, is_enemy);
			}
		}
	}

	public void setPanel(Point2D pos, bool is_danger, bool is_enemy = false)
	{
		GameObject panel;
		// Reuses the most recently pooled panel before instantiating a new one.
		if (mPanelPool.Count > 0)
		{
			panel = mPanelPool[mPanelPool.Count - 1];
			mPanelPool.RemoveAt(mPanelPool.Count - 1);
			panel.SetActive(true);
		}
		else
		{
			panel = Instantiate(pfPanel, mpWorld.getRootField());
		}
		panel.transform.position = pos.ToVec3(0.02f);
		// The danger colour overrides both side colours. The panel still goes into the list chosen
		// by is_enemy.
		panel.GetComponent<Renderer>().material.color = is_danger ? cDangerPanelColor : (is_enemy ? cEnemyPanelColor : cAkariPanelColor);
		(is_enemy ? mEnemyPanels : mAkariPanels).Add(panel);
	}

	public void clearPanel(bool is_enemy = false)
	{
		List<GameObject> list = is_enemy ? mEnemyPanels : mAkariPanels;
		foreach (GameObject panel in list)
		{
			panel.SetActive(false);
			// Cleared panels are only hidden and pooled, never destroyed.
			mPanelPool.Add(panel);
		}
		list.Clear();
	}

	// 操作矢印
	public void showDirecArrow(float radian, Vector2 pos, float length)
	{
		mDirecArrow.setActive(true);
		mDirecArrow.setPos(pos);
		mDirecArrow.setRot(new Vector3(0f, 0f, radian * Mathf.Rad2Deg));
		// The scale assumes a 100-unit arrow: length 250 stretches it 2.5 times.
		mDirecArrow.setScale(new Vector3(length / 100f, 1f, 1f));
	}

	public void hideDirecArrow()
	{
		mDirecArrow.setActiveCheck(false);
	}

	public void highlightArrow(EDirec10 direc)
	{
		for (int i = 0; i < mArrows.Length; ++i)
		{
			if (mArrows[i] != null)
			{
				// Neutral has no image, so passing it turns every arrow white.
				mArrows[i].color = (i == (int)direc) ? cArrowHighlight : Color.white;
			}
		}
	}

	public void setHUDArrowPos(Vector2 pos)
	{
		mHUDArrow.setPos(pos);
	}

	public void resetHUDArrow()
	{
		// While locked, resets are ignored. Unlocking applies the reset once.
		if (mIsArrowLocked)
		{
			return;
		}
		mHUDArrow.setActiveCheck(true);
		highlightArrow(EDirec10.Neutral);
	}

	public void lockHUDArrow() { mIsArrowLocked = true; }

	public void unlockHUDArrow()
	{
		mIsArrowLocked = false;
		resetHUDArrow();
	}

	public void disableHUDArrow()
	{
		mHUDArrow.setActiveCheck(false);
	}

	// 魔法石 (画面下の4つ) を引いて放つ
	public void showFlickArrow(int slot, string name)
	{
		mFlickArrow.setActive(true);
		mFlickArrow.setPosX(mMagicStones[slot].getPos().x);
		mFlickArrow.setSubText(name);
	}

	public void hideFlickArrow()
	{
		mFlickArrow.setActiveCheck(false);
	}

	public void setMagicStonePos(int slot, float y)
	{
		// The pull is capped at 240 and offset by -120: y 0 gives -620, and y 240 gives -380.
		mMagicStones[slot].setPosY(cMagicStoneBaseY + Mathf.Min(y, 240f) - 120f);
		// Holds the stone for the next two updateMagicStone calls before it starts returning.
		mMagicStoneHold[slot] = 2;
	}

	public void setMagicStoneRelease(int slot)
	{
		mMagicStoneHold[slot] = 0;
		// Places the stone 240 above base, and updateMagicStone then eases it back.
		mMagicStones[slot].setPosY(cMagicStoneBaseY + 240f);
	}

	// 触られていない魔法石は元の位置に戻る
	public void updateMagicStone()
	{
		for (int slot = 0; slot < mMagicStones.Length; ++slot)
		{
			if (mMagicStoneHold[slot] > 0)
			{
				--mMagicStoneHold[slot];
			}
			else
			{
				// Moves a fifth of the remaining distance per call. From -260 it goes to -308,
				// then about -346.
				mMagicStones[slot].setPosY(Mathf.Lerp(mMagicStones[slot].getPos().y, cMagicStoneBaseY, 0.2f));
			}
		}
	}

	// メニューを引き出すつまみ
	public void invokeMenuPull(float x)
	{
		mMenuPull.setActive(true);
		mMenuPull.setPosX(x - 320f);
	}

	public void finishMenuPull()
	{
		mMenuPull.setActiveCheck(false);
	}

	// HPボトル: 出して、しばらくしたら消す
	public void showHPBottle()
	{
		mHPBottles.gameObject.SetActive(true);
		updateStatusUI();
		fadeHPBottle(true, false);
	}

	public void fadeHPBottle(bool is_delayed, bool is_fast)
	{
		// Only one hide timer runs, and a new request replaces the pending one.
		stopFadeHPBottle();
		// Delayed wins over fast. The wait is 2 seconds when delayed, otherwise 0 when fast,
		// otherwise 0.5.
		mFadeHPBottle = StartCoroutine(seq_FadeHPBottle(is_delayed ? 2.0f : (is_fast ? 0.0f : 0.5f)));
	}

	private void stopFadeHPBottle()
	{
		if (mFadeHPBottle != null)
		{
			StopCoroutine(mFadeHPBottle);
			mFadeHPBottle = null;
		}
	}

	private IEnumerator seq_FadeHPBottle(float wait)
	{
		yield return new WaitForSeconds(wait);
		mHPBottles.gameObject.SetActive(false);
	}

	public void resetHPBottles()
	{
		stopFadeHPBottle();
		mHPBottles.gameObject.SetActive(false);
		updateStatusUI();
	}

	// 画面効果
	public void flashRed()
	{
		StartCoroutine(seq_FadeImage(mRedFlash, 0.5f, 0f, 0.3f, false));
	}

	public void fadeWhite()
	{
		mIsWhite = true;
		// keep is true, so the white screen stays up until shutWhite.
		mFadeWhite = StartCoroutine(seq_FadeImage(mWhiteFade, 0f, 1f, 1.0f, true));
	}

	public void shutWhite()
	{
		mIsWhite = false;
		if (mFadeWhite != null) StopCoroutine(mFadeWhite);
		mWhiteFade.gameObject.SetActive(false);
	}

	public bool isWhite() { return mIsWhite; }

	private IEnumerator seq_FadeImage(Image image, float from, float to, float sec, bool keep)
	{
		image.gameObject.SetActive(true);
		float begin = Time.time;
		while (Time.time - begin < sec)
		{
			// Only alpha changes, so the colour set beforehand is kept.
			image.color = new Color(image.color.r, image.color.g, image.color.b, Mathf.Lerp(from, to, (Time.time - begin) / sec));
			yield return null;
		}
		// Ends on the exact target alpha even if the last frame fell short.
		image.color = new Color(image.color.r, image.color.g, image.color.b, to);
		image.gameObject.SetActive(keep);
	}

	// 画面を一瞬反転させる
	public void invertOnce()
	{
		StartCoroutine(seq_FadeImage(mInvertFlash, 1f, 0f, 0.3f, false));
	}

	public void openBlindScreen() { mBlindScreen.SetActive(true); }
	public void closeBlindScreen() { mBlindScreen.SetActive(false); }

	// 共有ボタン (説明の窓の下)。n 番目の段に置く
	public void showButton2Tweet(int n)
	{
		mTweetButton.SetActive(true);
		// Each step of n moves the button 90 lower: n 0 sits at -330, and n 2 at -510.
		mTweetButton.transform.localPosition = new Vector3(0f, cTweetButtonY - 90f * n, 0f);
	}

	public void hideButton2Tweet() { mTweetButton.SetActive(false); }

	// 共有ボタンの外を触ったか
	public bool isOutofShare(Vector2 pos)
	{
		return !isOnRect(mTweetButton.transform, pos);
	}

	// このフレームで共有ボタンが押されたか
	public bool isShared()
	{
		TouchInput touch = mpWorld.getAkari().getTouchInput();
		return mTweetButton.activeSelf && touch.isTouched() && isOnRect(mTweetButton.transform, touch.getTouchPositionBased());
	}

	// ヒントの絵
	public void invokeGraphicHint(int id)
	{
		mGraphicHint.sprite = mpResourceManager.cHintSprites[id];
		mGraphicHint.gameObject.SetActive(true);
	}

	public void finishGraphicHint()
	{
		mGraphicHint.gameObject.SetActive(false);
	}
}
