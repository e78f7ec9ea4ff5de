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
	private GameObject mBlindScreen;
	private bool mIsWhite = false;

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
		mBlindScreen = transform.Find("BlindScreen").gameObject;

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
		mBlindScreen.SetActive(false);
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

	public void setScenarioMode(bool b)
	{ throw new System.NotImplementedException(); }

	public void setNightShadowVisible(bool b) { mNightShadow.SetActive(b); }

	public void setAkariFace(ETalkEmotion emotion)
	{ throw new System.NotImplementedException(); }

	public void playAnimation(UIAnimID id, bool b)
	{
		mpAnimManager.play((int)id, b);
	}

	// 画面を覆う魔法 (霧と嵐): 色を付けて覆い、薄れて消える
	public void emitMagicEffect(EGraphicType type)
	{
		mMagicScreen.color = type == EGraphicType.Fog ? Color.white : cStormColors[type - EGraphicType.StormF];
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

	public void identifyItem(int id)
	{ throw new System.NotImplementedException(); }

	public void enhanceMagic(int slot)
	{ throw new System.NotImplementedException(); }

	// メッセージ
	public string getMessage(int id) { return mpMessages.getMessage(id); }
	public string getReplacedMessage(int id, string replace) { return mpMessages.getReplacedMessage(id, replace); }
	public string getReplacedMessage2(int id, string replace1, string replace2) { return mpMessages.getReplacedMessage2(id, replace1, replace2); }

	// 話し手の名前 (1000～: 短い名前、1010～: 肩書き付き)
	public string getCharaName(ETalkCharacter chara, bool is_fullname)
	{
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
		mLogLines.Insert(0, text.Replace("\n", " "));
		if (mLogLines.Count > cLogMax)
		{
			mLogLines.RemoveAt(cLogMax);
		}
		mLog.text = string.Join("\n", mLogLines.ToArray());
	}

	public void showSceneTitle(string title)
	{ throw new System.NotImplementedException(); }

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
	{ throw new System.NotImplementedException(); }

	public bool isMenuOpen()
	{ throw new System.NotImplementedException(); }

	public int getLastMenuSelected()
	{ throw new System.NotImplementedException(); }

	public void setLastMenu(int index)
	{ throw new System.NotImplementedException(); }

	public void resetLastMenuInventory()
	{ throw new System.NotImplementedException(); }

	public UIAnswers openAnswers()
	{ throw new System.NotImplementedException(); }

	public IEnumerator seq_WaitAnswers(UIAnswers answers)
	{ throw new System.NotImplementedException(); }

	public void closeAnswers()
	{ throw new System.NotImplementedException(); }

	public void openDescription(Magic magic, int slot, Magic comp = null)
	{ throw new System.NotImplementedException(); }

	public void closeDescription()
	{ throw new System.NotImplementedException(); }

	// 地図の全てのマスを見せる
	public void openMap()
	{
		mpMap.openAll();
	}

	public void openDungeonScore(int is_gamecleared)
	{ throw new System.NotImplementedException(); }

	public void closeDungeonScore()
	{ throw new System.NotImplementedException(); }

	// 所持金
	public void setupGoldNum()
	{ throw new System.NotImplementedException(); }

	public void setGoldNum(int index, int price, Vector3 pos)
	{ throw new System.NotImplementedException(); }

	public void resetGoldNum()
	{ throw new System.NotImplementedException(); }

	// 攻撃範囲パネル (アカリ用と敵用の二組)
	public void showArea(Point2D pos, EDirec10 direc, EArea area, bool is_enemy, bool is_danger)
	{
		clearPanel(is_enemy);
		foreach (Point2D p in mpWorld.getMagicManager().calcArea(pos, direc, area))
		{
			if (!mpWorld.isSolidWall(p))
			{
				setPanel(p, is_danger, is_enemy);
			}
		}
	}

	public void setPanel(Point2D pos, bool is_danger, bool is_enemy = false)
	{
		GameObject panel;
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
		panel.GetComponent<Renderer>().material.color = is_danger ? cDangerPanelColor : (is_enemy ? cEnemyPanelColor : cAkariPanelColor);
		(is_enemy ? mEnemyPanels : mAkariPanels).Add(panel);
	}

	public void clearPanel(bool is_enemy = false)
	{
		List<GameObject> list = is_enemy ? mEnemyPanels : mAkariPanels;
		foreach (GameObject panel in list)
		{
			panel.SetActive(false);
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
		mMagicStones[slot].setPosY(cMagicStoneBaseY + Mathf.Min(y, 240f) - 120f);
		mMagicStoneHold[slot] = 2;
	}

	public void setMagicStoneRelease(int slot)
	{
		mMagicStoneHold[slot] = 0;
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
		stopFadeHPBottle();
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
		StartCoroutine(seq_FadeImage(mWhiteFade, 0f, 1f, 1.0f, true));
	}

	public void shutWhite()
	{
		mIsWhite = false;
		mWhiteFade.gameObject.SetActive(false);
	}

	public bool isWhite() { return mIsWhite; }

	private IEnumerator seq_FadeImage(Image image, float from, float to, float sec, bool keep)
	{
		image.gameObject.SetActive(true);
		float begin = Time.time;
		while (Time.time - begin < sec)
		{
			image.color = new Color(image.color.r, image.color.g, image.color.b, Mathf.Lerp(from, to, (Time.time - begin) / sec));
			yield return null;
		}
		image.color = new Color(image.color.r, image.color.g, image.color.b, to);
		image.gameObject.SetActive(keep);
	}

	public void invertOnce()
	{ throw new System.NotImplementedException(); }

	public void openBlindScreen() { mBlindScreen.SetActive(true); }
	public void closeBlindScreen() { mBlindScreen.SetActive(false); }

	// ツイート
	public void showButton2Tweet(int n)
	{ throw new System.NotImplementedException(); }

	public void hideButton2Tweet()
	{ throw new System.NotImplementedException(); }

	public bool isOutofShare(Vector2 pos)
	{ throw new System.NotImplementedException(); }

	public bool isShared()
	{ throw new System.NotImplementedException(); }

	// グラフィックヒント
	public void invokeGraphicHint(int id)
	{ throw new System.NotImplementedException(); }

	public void finishGraphicHint()
	{ throw new System.NotImplementedException(); }
}

// UI用のプレハブとスプライトの管理
public class UIResourceManager : MonoBehaviour
{
	public GameObject[] pfBuffEffects = new GameObject[(int)EBuff.MAX];
	public GameObject[] pfAkariAlterEffects = new GameObject[9];
	public Sprite[] cNumberSprites = new Sprite[(int)UINumberType.Max * 10];
	public Sprite[] cItemSprites = new Sprite[(int)EItemType.Max];
	public Sprite[] cMagiciteSprites = new Sprite[7];

	public GameObject getBuffEffect(EBuff buff) { return pfBuffEffects[(int)buff]; }
	public GameObject getAkariAlterEffect(EAkariAlter id) { return pfAkariAlterEffects[(int)id]; }
	public GameObject createAkariAlterEffect(EAkariAlter id) { return Instantiate(getAkariAlterEffect(id)); }
	public Sprite getItemSprite(EItemType type) { return cItemSprites[(int)type]; }

	// 無属性が0、基本属性はビットの位置+1
	public Sprite getMagiciteSprite(EBasicElemental elemental)
	{
		int index = 0;
		for (int bit = (int)elemental; bit > 0; bit >>= 1)
		{
			++index;
		}
		return cMagiciteSprites[index];
	}

	// 数字の種類ごとに0～9
	public Sprite getNumberSprite(UINumberType type, int digit)
	{
		return cNumberSprites[(int)type * 10 + digit];
	}
}

// 会話ウィンドウ
public class UITalkDialogue : MonoBehaviour
{
	public void talk(int side, string text, ETalkCharacter chara, int emotion = -1)
	{ throw new System.NotImplementedException(); }

	public bool isTalking()
	{ throw new System.NotImplementedException(); }

	public bool isOpened()
	{ throw new System.NotImplementedException(); }

	public void close()
	{ throw new System.NotImplementedException(); }

	public void closeAnother()
	{ throw new System.NotImplementedException(); }

	public bool isClosing()
	{ throw new System.NotImplementedException(); }
}

// 魔女の名前表示
public class UIMajoName : MonoBehaviour
{
	public void invoke(ETalkCharacter chara)
	{ throw new System.NotImplementedException(); }
}

// 複数桁の数字表示 (所持金・階数)
public class UIMultiNumber7 : MonoBehaviour
{
	public void setup(UIResourceManager manager, UINumberType type, int width)
	{ throw new System.NotImplementedException(); }

	public void setNumber(int num)
	{ throw new System.NotImplementedException(); }

	public int getDigit()
	{ throw new System.NotImplementedException(); }
}
