/*
 * Shows a non-negative integer as a row of child Image objects, one per decimal digit, each given
 * that digit's sprite for the configured number type. setup must run before setNumber, because
 * setNumber reads the resource manager, type and per-digit width that setup stores.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

// 複数桁の数字表示 (ダメージ): 桁ごとの子の画像に数字のスプライトを出す
public class UIMultiNumber : MonoBehaviour
{
	private UIResourceManager mpResourceManager;
	private UINumberType mType;
	private float mWidth;
	/// <summary>
	/// Digit images created so far. The list grows to the longest number shown and never shrinks;
	/// unused images are deactivated.
	/// </summary>
	private List<Image> mDigits = new List<Image>();

	public void setup(UIResourceManager manager, UINumberType type, float width)
	{
		mpResourceManager = manager;
		mType = type;
		mWidth = width;
	}

	public void setNumber(int num, NumberAlign align)
	{
		// Negative values are clamped, so -5 is shown as "0".
		string text = Mathf.Max(0, num).ToString();
		while (mDigits.Count < text.Length)
		{
			GameObject digit = new GameObject("Digit", typeof(RectTransform), typeof(Image));
			digit.transform.SetParent(transform, false);
			mDigits.Add(digit.GetComponent<Image>());
		}
		// With Right, width 10 and "123", left is -30, so digit centres fall at -25, -15 and -5
		// and the number ends at x = 0.
		float left = align == NumberAlign.Left ? 0f : (align == NumberAlign.Right ? -mWidth * text.Length : -mWidth * text.Length / 2f);
		for (int i = 0; i < mDigits.Count; ++i)
		{
			mDigits[i].gameObject.SetActive(i < text.Length);
			if (i < text.Length)
			{
				// Subtracting '0' turns the digit character into 0..9 for the sprite lookup.
				mDigits[i].sprite = mpResourceManager.getNumberSprite(mType, text[i] - '0');
				mDigits[i].transform.localPosition = new Vector3(left + mWidth * (i + 0.5f), 0f, 0f);
			}
		}
	}
}
