/*
 * Left-aligned digit display that also records the digit count of the last number, after clamping
 * at zero.
 */
using UnityEngine;

// 7桁までの数字表示 (所持金・階数)
public class UIMultiNumber7 : UIMultiNumber
{
	private int mDigit;

	public void setNumber(int num)
	{
		mDigit = Mathf.Max(0, num).ToString().Length;
		setNumber(num, NumberAlign.Left);
	}

	public int getDigit() { return mDigit; }
}
