/*
 * Runs a modal dialog window: Awake caches the window's animated image, the OK button, the message
 * text and an optional input field, then calls the virtual setupImpl so subclasses can add their
 * own setup. Start hooks the input field so the typed text is copied into mCurrentText when
 * editing ends, and gives it focus. setText fills the message and grows the window height to fit
 * the line count. close plays the close animation once and destroys the object 0.3 seconds later.
 * DialogID only groups integer ids for dialogs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;

public class DialogID
{
	public const int cDialog_Quit = 100;
	public const int cDialog_Notice = 101;
	public const int cDialog_Auto = 102;

	public const int cDialog_InputMagicName = 2001;
	public const int cDialog_SelectFloor = 2002;
}

public class UIDialog : MonoBehaviour
{
	public EDialogType mDialogType = EDialogType.DialogOK;

	private Transform mTransform;
	private UIAnimatedImageEX mWindowBase;
	private UIAnimatedImageEX mButtonOK;
	private Text mTextBox;
	private InputField mInputBox;

	/// <summary>
	/// Selection index, starting at 1; only select writes it and only getSelected reads it back.
	/// </summary>
	private int mCurrent = 1;
	private string mCurrentText = string.Empty;

	private bool mIsClosing;
	private const float cSmallButtonSize = 0.9f;
	private const float cMessageYPos = 30.0f;
	private const float cMessageYPosWithInput = 100.0f;
	private const float cWidthBase = 512;
	private const float cHeightBase = 156;
	private const float cHeightLine = 30;

	public Transform getTransform()
	{
		return mTransform;
	}

	public EDialogType getDialogType()
	{
		return mDialogType;
	}

	public bool hasInputBox()
	{
		return mInputBox != null;
	}

	public UIAnimatedImageEX getButtonOK()
	{
		return mButtonOK;
	}

	void Awake()
	{
		mTransform = transform;
		mWindowBase = new UIAnimatedImageEX(mTransform);
		mButtonOK = new UIAnimatedImageEX(mTransform, "ButtonOK");
		mTextBox = Util.GetComponentSafe<Text>(mTransform, "TextBox");
		mInputBox = Util.GetComponentSafe<InputField>(mTransform, "InputField");
		setupImpl();
	}

	protected virtual void setupImpl()
	{
	}

	void Start()
	{
		if (mInputBox)
		{
			// The listener ignores the string it is given and re-reads the field, so getInputText
			// only changes when editing ends or setInputText is called.
			mInputBox.onEndEdit.AddListener((string _) => endInputText(mInputBox));
			mInputBox.ActivateInputField();
		}
	}

	public void select(int index)
	{
		mCurrent = index;
	}

	public int getSelected()
	{
		return mCurrent;
	}

	public void endInputText(InputField field)
	{
		mCurrentText = field.text;
	}

	public void setInputText(string text)
	{
		// Writing both lets getInputText return the new text at once, without waiting for
		// onEndEdit.
		mInputBox.text = mCurrentText = text;
	}

	public string getInputText()
	{
		return mCurrentText;
	}

	public void setText(string text)
	{
		mTextBox.text = text;
		// Height is base plus one line height per counted line, clamped to 2..6 lines: 4 lines
		// give 156 + 30*4 = 276, 1 line still gives 216 and 10 lines stop at 336.
		var lines = Util.CountLines(text, 18);
		RectTransform rect = GetComponent<RectTransform>();
		rect.sizeDelta = new Vector2(cWidthBase, cHeightBase + cHeightLine * Mathf.Clamp(lines, 2, 6));
	}

	public void close()
	{
		// The flag makes repeat calls do nothing, so the animation is not restarted and no second
		// destroy coroutine starts.
		if (!mIsClosing)
		{
			mIsClosing = true;
			mWindowBase.play(UIAnimID.UIDialogClose);
			StartCoroutine(seq_finishClose());
		}
	}

	IEnumerator seq_finishClose()
	{
		// The wait gives the close animation 0.3 seconds on screen before the object is removed.
		yield return new WaitForSeconds(0.3f);
		Destroy(gameObject);
	}
}
