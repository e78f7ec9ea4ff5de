/*
 * Floor-number dialog. setupImpl finds the number display and the unit label, setFloor shows a
 * value and shows the unit only for Japanese, and setScale resizes the number.
 */
using UnityEngine;

public class UIFloorDialog : UIDialog
{
	private UIMultiNumber7 mFloorNum;
	private GameObject mFloorUnit;

	protected override void setupImpl()
	{
		mFloorNum = Util.GetComponentSafe<UIMultiNumber7>(transform, "FloorNum");
		mFloorUnit = transform.Find("FloorUnit").gameObject;
		mFloorNum.setup(
			Util.GetComponentSafe<UIResourceManager>("UIManager"),
			UINumberType.FloorNum, 40);
	}

	public void setFloor(int floor, ELanguage lang)
	{
		mFloorNum.setNumber(floor);
		mFloorUnit.SetActive(lang == ELanguage.JP);
	}

	public void setScale(float scale)
	{
		mFloorNum.transform.localScale = Vector3.one * scale;
	}
}
