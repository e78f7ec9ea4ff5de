using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// UIの管理: メッセージ・メニュー・HUD
public class UIManager : MonoBehaviour
{
	// 全体
	public World getWorld()
	{ throw new System.NotImplementedException(); }

	public Scenario getScenarioManager()
	{ throw new System.NotImplementedException(); }

	public UICutSceneManager getCutSceneManager()
	{ throw new System.NotImplementedException(); }

	public UIDialogManager getDialogManager()
	{ throw new System.NotImplementedException(); }

	public UIResourceManager getResourceManager()
	{ throw new System.NotImplementedException(); }

	public UITalkDialogue getTalkDialogue()
	{ throw new System.NotImplementedException(); }

	public UIMajoName getUIMajoName()
	{ throw new System.NotImplementedException(); }

	public Transform getUIRootCommon()
	{ throw new System.NotImplementedException(); }

	public Transform createCharaUI()
	{ throw new System.NotImplementedException(); }

	public void setVisibleUIRoot2D(bool b)
	{ throw new System.NotImplementedException(); }

	public void setVisibleUIRootMap(bool b)
	{ throw new System.NotImplementedException(); }

	public void setScenarioMode(bool b)
	{ throw new System.NotImplementedException(); }

	public void setNightShadowVisible(bool b)
	{ throw new System.NotImplementedException(); }

	public void setAkariFace(ETalkEmotion emotion)
	{ throw new System.NotImplementedException(); }

	public void playAnimation(UIAnimID id, bool b)
	{ throw new System.NotImplementedException(); }

	public void emitMagicEffect(EGraphicType type)
	{ throw new System.NotImplementedException(); }

	public GameObject emitAkariAlterEffect(EAkariAlter id, Transform parent = null)
	{ throw new System.NotImplementedException(); }

	public void turnUpdate()
	{ throw new System.NotImplementedException(); }

	public void setupNewFloor(int dungeonid, int floor)
	{ throw new System.NotImplementedException(); }

	public void floorEnd()
	{ throw new System.NotImplementedException(); }

	public void updateStatusUI()
	{ throw new System.NotImplementedException(); }

	public void identifyItem(int id)
	{ throw new System.NotImplementedException(); }

	public void enhanceMagic(int slot)
	{ throw new System.NotImplementedException(); }

	// メッセージ
	public string getMessage(int id)
	{ throw new System.NotImplementedException(); }

	public string getReplacedMessage(int id, string replace)
	{ throw new System.NotImplementedException(); }

	public string getReplacedMessage2(int id, string replace1, string replace2)
	{ throw new System.NotImplementedException(); }

	public string getCharaName(ETalkCharacter chara, bool b)
	{ throw new System.NotImplementedException(); }

	public string getDungeonName(int dungeonid)
	{ throw new System.NotImplementedException(); }

	public void addLog(string text, bool b = false)
	{ throw new System.NotImplementedException(); }

	public void showSceneTitle(string title)
	{ throw new System.NotImplementedException(); }

	public UIInfoBalloon openFollowBalloon(string text, Transform target, Vector2 offset, int n)
	{ throw new System.NotImplementedException(); }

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

	public void invokeMenuPull(float x)
	{ throw new System.NotImplementedException(); }

	public void finishMenuPull()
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

	public void openMap()
	{ throw new System.NotImplementedException(); }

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

	// 攻撃範囲パネル
	public void showArea(Point2D pos, EDirec10 direc, EArea area, bool b1, bool b2)
	{ throw new System.NotImplementedException(); }

	public void setPanel(Point2D pos, bool b1, bool b2 = false)
	{ throw new System.NotImplementedException(); }

	public void clearPanel(bool b = false)
	{ throw new System.NotImplementedException(); }

	// 操作矢印・魔法石
	public void showDirecArrow(float radian, Vector2 pos, float length)
	{ throw new System.NotImplementedException(); }

	public void hideDirecArrow()
	{ throw new System.NotImplementedException(); }

	public void highlightArrow(EDirec10 direc)
	{ throw new System.NotImplementedException(); }

	public void setHUDArrowPos(Vector2 pos)
	{ throw new System.NotImplementedException(); }

	public void resetHUDArrow()
	{ throw new System.NotImplementedException(); }

	public void lockHUDArrow()
	{ throw new System.NotImplementedException(); }

	public void unlockHUDArrow()
	{ throw new System.NotImplementedException(); }

	public void disableHUDArrow()
	{ throw new System.NotImplementedException(); }

	public void showFlickArrow(int slot, string name)
	{ throw new System.NotImplementedException(); }

	public void hideFlickArrow()
	{ throw new System.NotImplementedException(); }

	public void setMagicStonePos(int slot, float y)
	{ throw new System.NotImplementedException(); }

	public void setMagicStoneRelease(int slot)
	{ throw new System.NotImplementedException(); }

	public void updateMagicStone()
	{ throw new System.NotImplementedException(); }

	// HPボトル
	public void showHPBottle()
	{ throw new System.NotImplementedException(); }

	public void fadeHPBottle(bool b1, bool b2)
	{ throw new System.NotImplementedException(); }

	public void resetHPBottles()
	{ throw new System.NotImplementedException(); }

	// 画面効果
	public void flashRed()
	{ throw new System.NotImplementedException(); }

	public void fadeWhite()
	{ throw new System.NotImplementedException(); }

	public void shutWhite()
	{ throw new System.NotImplementedException(); }

	public bool isWhite()
	{ throw new System.NotImplementedException(); }

	public void invertOnce()
	{ throw new System.NotImplementedException(); }

	public void openBlindScreen()
	{ throw new System.NotImplementedException(); }

	public void closeBlindScreen()
	{ throw new System.NotImplementedException(); }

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
	public GameObject getBuffEffect(EBuff buff)
	{ throw new System.NotImplementedException(); }

	public GameObject getAkariAlterEffect(EAkariAlter id)
	{ throw new System.NotImplementedException(); }

	public GameObject createAkariAlterEffect(EAkariAlter id)
	{ throw new System.NotImplementedException(); }

	public Sprite getItemSprite(EItemType type)
	{ throw new System.NotImplementedException(); }

	public Sprite getMagiciteSprite(EBasicElemental elemental)
	{ throw new System.NotImplementedException(); }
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
