/*
 * Shows a gold amount through the UIMultiNumber7 on the same object and resizes its rect to fit
 * the digit count.
 */
using UnityEngine;

public class UIGoldNum : MonoBehaviour
{
	private GameObject mEntity;
	private RectTransform mTransform;
	private UIMultiNumber7 mNumber;

	const float cWidthEach = 16.0f;
	const float cWidthBase = 60.0f;
	const float cHeightBase = 32.0f;

	void Awake()
	{
		mEntity = gameObject;
		mTransform = GetComponent<RectTransform>();
		mNumber = GetComponent<UIMultiNumber7>();
	}

	public void setActive(bool b)
	{
		mEntity.SetActive(b);
	}

	public void setPos(Vector3 pos)
	{
		mTransform.localPosition = pos;
	}

	public UIMultiNumber7 getNumber()
	{
		return mNumber;
	}

	public void setGold(int num)
	{
		mNumber.setNumber(num);
		// Each digit past the first adds 16 to the width: 3 digits give 60 + 2*16 = 92 wide and 32
		// high.
		mTransform.sizeDelta = new Vector2(cWidthBase + (mNumber.getDigit() - 1) * cWidthEach, cHeightBase);
	}
}
