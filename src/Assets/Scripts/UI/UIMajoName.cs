using UnityEngine;
using UnityEngine.UI;

// 魔女の名前の札 (しばらく出て消える)
public class UIMajoName : MonoBehaviour
{
	private Image mImage;
	private float mHideTime;
	private const float cShowSec = 2.0f;

	void Awake()
	{
		mImage = GetComponent<Image>();
		mImage.enabled = false;
	}

	public void invoke(ETalkCharacter chara)
	{
		SequenceData data = SequenceData.GetInstance();
		// 黄昏のトラジディの札はトラジディのもの
		int index = chara == ETalkCharacter.TragedyT ? (int)ETalkCharacter.Tragedy : (int)chara;
		// A sprite from SequenceData takes precedence over the default name sprite table.
		mImage.sprite = data.hasAltSprite(index) ? data.getAltSprite(index)
			: Util.GetComponentSafe<UIResourceManager>("UIManager").cNameSprites[index];
		mImage.enabled = true;
		// Calling again while shown restarts the two-second countdown.
		mHideTime = Time.time + cShowSec;
	}

	void Update()
	{
		if (mImage.enabled && Time.time >= mHideTime)
		{
			mImage.enabled = false;
		}
	}
}
