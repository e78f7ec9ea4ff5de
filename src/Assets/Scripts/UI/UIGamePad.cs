/*
 * Shows an on-screen gamepad hint in which only chosen keys are visible. Awake caches the twelve
 * child objects, and Start hides everything. invoke takes a bitmask of UIGAMEPADKEY flags,
 * activates and moves the pad, hides every part, and then turns on each part whose flag is set.
 * quit hides the parts and the pad itself.
 */
using UnityEngine;

public class UIGamePad : MonoBehaviour
{
	private GameObject mEntity;
	private Transform mTransform;

	private GameObject mCross;
	private GameObject mKeyUP;
	private GameObject mKeyDW;
	private GameObject mKeyRT;
	private GameObject mKeyLT;
	private GameObject mKeyA;
	private GameObject mKeyB;
	private GameObject mKeyX;
	private GameObject mKeyY;
	private GameObject mKeyR;
	private GameObject mKeyL;
	private GameObject mKeyS;

	void Awake()
	{
		mEntity = gameObject;
		mTransform = transform;

		mCross = mTransform.Find("CROSS").gameObject;
		mKeyUP = mTransform.Find("KEYUP").gameObject;
		mKeyDW = mTransform.Find("KEYDW").gameObject;
		mKeyRT = mTransform.Find("KEYRT").gameObject;
		mKeyLT = mTransform.Find("KEYLT").gameObject;
		mKeyA = mTransform.Find("KEYA").gameObject;
		mKeyB = mTransform.Find("KEYB").gameObject;
		mKeyX = mTransform.Find("KEYX").gameObject;
		mKeyY = mTransform.Find("KEYY").gameObject;
		mKeyR = mTransform.Find("KEYR").gameObject;
		mKeyL = mTransform.Find("KEYL").gameObject;
		mKeyS = mTransform.Find("KEYSTART").gameObject;
	}

	void Start()
	{
		// Because Start calls quit, a pad shown with invoke before its first frame is hidden
		// again.
		quit();
	}

	public void invoke(UIGAMEPADKEY key, Vector3 pos)
	{
		// Casting to int lets callers combine flags with | and use the int overload directly.
		invoke((int)key, pos);
	}

	public void invoke(int key, Vector3 pos)
	{
		mEntity.SetActive(true);
		mTransform.localPosition = pos;

		// Clearing first stops keys from an earlier invoke from staying visible.
		disableAll();

		// For example, Up | A shows only KEYUP and KEYA; a key of 0 leaves an empty pad that is
		// still active.
		if ((key & (int)(UIGAMEPADKEY.Cross)) > 0)
			mCross.SetActive(true);
		if ((key & (int)(UIGAMEPADKEY.Up)) > 0)
			mKeyUP.SetActive(true);
		if ((key & (int)(UIGAMEPADKEY.Down)) > 0)
			mKeyDW.SetActive(true);
		if ((key & (int)(UIGAMEPADKEY.Right)) > 0)
			mKeyRT.SetActive(true);
		if ((key & (int)(UIGAMEPADKEY.Left)) > 0)
			mKeyLT.SetActive(true);
		if ((key & (int)(UIGAMEPADKEY.A)) > 0)
			mKeyA.SetActive(true);
		if ((key & (int)(UIGAMEPADKEY.B)) > 0)
			mKeyB.SetActive(true);
		if ((key & (int)(UIGAMEPADKEY.X)) > 0)
			mKeyX.SetActive(true);
		if ((key & (int)(UIGAMEPADKEY.Y)) > 0)
			mKeyY.SetActive(true);
		if ((key & (int)(UIGAMEPADKEY.R)) > 0)
			mKeyR.SetActive(true);
		if ((key & (int)(UIGAMEPADKEY.L)) > 0)
			mKeyL.SetActive(true);
		if ((key & (int)(UIGAMEPADKEY.Start)) > 0)
			mKeyS.SetActive(true);
	}

	/// <summary>
	/// True from invoke until quit.
	/// </summary>
	public bool isActive()
	{ return mEntity.activeSelf; }

	public void quit()
	{
		disableAll();
		mEntity.SetActive(false);
	}

	private void disableAll()
	{
		mCross.SetActive(false);
		mKeyUP.SetActive(false);
		mKeyDW.SetActive(false);
		mKeyRT.SetActive(false);
		mKeyLT.SetActive(false);
		mKeyA.SetActive(false);
		mKeyB.SetActive(false);
		mKeyX.SetActive(false);
		mKeyY.SetActive(false);
		mKeyR.SetActive(false);
		mKeyL.SetActive(false);
		mKeyS.SetActive(false);
	}
}
