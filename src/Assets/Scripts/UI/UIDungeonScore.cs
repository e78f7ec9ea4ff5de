/*
 * Reveals an end-of-dungeon score sheet one row at a time. setup fills two parallel nine-entry
 * arrays: labels from consecutive messages and values formatted from the arguments. Start
 * schedules the first row one second ahead, Update appends a label/value pair with a sound every
 * 0.4 seconds, and after the last row it waits one more interval before showing the share button.
 * share captures a screenshot and hands it, with a cleared or not-cleared message, to
 * SocialConnector.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UIDungeonScore : MonoBehaviour
{
	private UIManager mpManager;

	private Text mParameterName;
	private Text mParameter;

	private UIAnimatedImageEX mShareButton;

	/// <summary>
	/// mTextListP holds labels and mTextListM values; the same index is the same row, so their
	/// trailing newlines must match for the columns to line up.
	/// </summary>
	private const int cTextListMax = 9;
	private string[] mTextListP = new string[cTextListMax];
	private string[] mTextListM = new string[cTextListMax];
	private const float cBeginScoreWrite = 1;
	private const float cIntervalScoreLine = 0.4f;
	public const float cTotalTime = 5.6f;
	private bool mIsStageCleared;

	private float mCount = 0;
	private int mCurrent = 0;

	void Awake()
	{
		Transform t = transform;
		mParameter = Util.GetComponentSafe<Text>(t, "ScoreBG/Parameter");
		mParameterName = Util.GetComponentSafe<Text>(t, "ScoreBG/ParameterName");

		mShareButton = new UIAnimatedImageEX(t, "ButtonShare");
		mShareButton.setActive(false);
	}

	public void setup(UIManager manager, int dungeonid, int floor, int turn, int enemies, int magics, int items, int totalturn, long totaltime, int money, int is_gamecleared)
	{
		mpManager = manager;

		for (int i = 0; i < cTextListMax; i++)
		{
			mTextListP[i] = manager.getMessage(1200 + i);

			// Label 5 gets a blank line to match value 5, which ends in "\n\n". Where
			// Enums.Is2byte is false, label 0 also gets a blank line. Label 8 gets no newline,
			// matching value 8.
			if (i == 5)
				mTextListP[i] += "\n\n";
			else if (i == 0 && !Enums.Is2byte(manager.getWorld().getLang()))
				mTextListP[i] += "\n\n";
			else if (i < 8)
				mTextListP[i] += "\n";
		}

		// An is_gamecleared of 2 forces dungeon id 2 and hides BG. Any other positive value marks
		// the stage as cleared, which picks message 1314 over 1315 when sharing.
		if (is_gamecleared == 2)
			dungeonid = 2;

		mTextListM[0] = manager.getDungeonName(dungeonid) + "\n";
		mTextListM[1] = manager.getReplacedMessage(1209, floor.ToString()) + "\n";
		mTextListM[2] = manager.getReplacedMessage(1210, turn.ToString()) + "\n";
		mTextListM[3] = manager.getReplacedMessage(1211, enemies.ToString()) + "\n";
		mTextListM[4] = manager.getReplacedMessage(1212, magics.ToString()) + "\n";
		mTextListM[5] = manager.getReplacedMessage(1213, items.ToString()) + "\n\n";
		mTextListM[6] = manager.getReplacedMessage(1210, totalturn.ToString()) + "\n";
		mTextListM[7] = Util.FormatToHour(totaltime) + "\n";
		mTextListM[8] = manager.getReplacedMessage(1213, money.ToString());

		if (is_gamecleared == 2)
			transform.Find("BG").gameObject.SetActive(false);
		else if (is_gamecleared > 0)
			mIsStageCleared = true;
	}

	void Start()
	{
		// -1 means no row is shown yet, so the first due Update adds row 0.
		mCount = Time.time + cBeginScoreWrite;
		mCurrent = -1;
	}

	void Update()
	{
		// Rows 0..8 appear at 1.0, 1.4 ... 4.2 seconds after Start, and the button at 4.6 seconds.
		// At index 8 the next due tick shows the button and moves to 9, after which Update does
		// nothing.
		if (mCurrent == cTextListMax - 1)
		{
			if (Time.time >= mCount)
			{
				mShareButton.setActive(true);
				mpManager.getWorld().getAudio().playSE(ESeID.Pick);
				mCurrent++;
			}
		}
		else if (mCurrent < cTextListMax)
		{
			if (Time.time >= mCount)
			{
				mCount = Time.time + cIntervalScoreLine;
				mCurrent++;
				mParameterName.text += mTextListP[mCurrent];
				mParameter.text += mTextListM[mCurrent];
				mpManager.getWorld().getAudio().playSE(ESeID.Select);
			}
		}
	}

	public void share()
	{
		mpManager.getWorld().getAudio().playSE(ESeID.Weaponset);
		// Passing true rewinds the button animation before it plays again.
		mShareButton.play(UIAnimID.UIMenuButtonOn, true);
		StartCoroutine(UIDungeonScore.seq_ShareScreen(mpManager.getMessage(mIsStageCleared ? 1314 : 1315) + mpManager.getMessage(1400)));
	}

	public static IEnumerator seq_ShareScreen(string text)
	{
		string path = Application.persistentDataPath + "/share_image.png";
		// 前の絵があると書き終わりを待てないので消しておく
		System.IO.File.Delete(path);
		Application.CaptureScreenshot("share_image.png");
		// Polls every 0.1 seconds for up to 5 seconds for the file to appear, then waits 0.5
		// seconds more. Sharing still happens after a timeout.
		float timeout = Time.time + 5.0f;
		while (timeout > Time.time)
		{
			if (System.IO.File.Exists(path))
				break;
			yield return new WaitForSeconds(0.1f);
		}
		yield return new WaitForSeconds(0.5f);
		SocialConnector.SocialConnector.Share(text, "http://game.example/", path);
	}
}
