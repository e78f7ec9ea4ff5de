/*
 * talk opens the window and sets the name, face and message, and Update reveals the message at 30
 * characters per second, showing all of it at once when a touch is detected. close starts a
 * coroutine that hides the window after 0.2 s. A talk call during that delay cancels it, keeps the
 * window open and hides only the right-hand face. The closing flag stops the reveal and prevents
 * close from starting twice.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

// 会話ウィンドウ: 話し手の名前と顔、文字は順に出る (タッチで全部出る)
public class UITalkDialogue : MonoBehaviour
{
	private UIManager mpManager;
	private GameObject mWindow;
	private Text mName;
	private Text mText;
	private Image[] mFaces = new Image[2];  // 0: アカリ(左) 1: 相手(右)
	private string mMessage = string.Empty;
	private float mShownLength;
	/// <summary>
	/// True from close until seq_Close finishes or talk cancels it.
	/// </summary>
	private bool mIsClosing;
	private Coroutine mClose;
	private const float cCharPerSec = 30f;
	private const float cCloseSec = 0.2f;

	void Awake()
	{
		mpManager = Util.GetComponentSafe<UIManager>("UIManager");
		mWindow = transform.Find("Window").gameObject;
		mName = Util.GetComponentSafe<Text>(mWindow.transform, "Name");
		mText = Util.GetComponentSafe<Text>(mWindow.transform, "Text");
		mFaces[0] = Util.GetComponentSafe<Image>(mWindow.transform, "FaceL");
		mFaces[1] = Util.GetComponentSafe<Image>(mWindow.transform, "FaceR");
		mFaces[1].gameObject.SetActive(false);
		mWindow.SetActive(false);
	}

	public void talk(int side, string text, ETalkCharacter chara, int emotion = -1)
	{
		mWindow.SetActive(true);
		// 閉じかけなら閉じるのをやめ、相手の顔だけしまう
		if (mIsClosing)
		{
			StopCoroutine(mClose);
			closeAnother();
		}
		mIsClosing = false;
		mName.text = mpManager.getCharaName(chara, false);
		// side indexes mFaces, so it must be 0 or 1. With ETalkCharacter.None, that side's face is
		// hidden.
		mFaces[side].gameObject.SetActive(chara != ETalkCharacter.None);
		if (chara != ETalkCharacter.None)
		{
			mFaces[side].sprite = mpManager.getResourceManager().getFaceSprite(chara, emotion);
		}
		mMessage = text;
		mShownLength = 0f;
		mText.text = string.Empty;
	}

	void Update()
	{
		if (isTalking())
		{
			bool skip = mpManager.getWorld().getAkari().getTouchInput().isTouched();
			// The count is fractional so slow frames still advance it. For example, 0.1 s at 30
			// per second adds 3 characters.
			mShownLength = skip ? mMessage.Length : mShownLength + cCharPerSec * Time.deltaTime;
			mText.text = mMessage.Substring(0, Mathf.Min((int)mShownLength, mMessage.Length));
		}
	}

	public bool isTalking() { return mWindow.activeSelf && !mIsClosing && mText.text.Length < mMessage.Length; }
	public bool isOpened() { return mWindow.activeSelf; }
	public bool isClosing() { return mIsClosing; }

	public void close()
	{
		if (mWindow.activeSelf && !mIsClosing)
		{
			mIsClosing = true;
			mClose = StartCoroutine(seq_Close());
		}
	}

	private IEnumerator seq_Close()
	{
		yield return new WaitForSeconds(cCloseSec);
		mWindow.SetActive(false);
		mFaces[1].gameObject.SetActive(false);
		mIsClosing = false;
	}

	// 相手の顔をしまう
	public void closeAnother()
	{
		mFaces[1].gameObject.SetActive(false);
	}
}
