/*
 * Holds prefabs and sprites assigned in the inspector and maps enum values to array slots. Each
 * getter indexes an array directly, so a value past the array length throws an
 * IndexOutOfRangeException.
 */
using UnityEngine;

// UI用のプレハブとスプライトの管理
public class UIResourceManager : MonoBehaviour
{
	public GameObject[] pfBuffEffects = new GameObject[(int)EBuff.MAX];
	public GameObject[] pfAkariAlterEffects = new GameObject[9];
	/// <summary>
	/// Ten sprites per number type, stored one type after another, so digit d of type t is at t *
	/// 10 + d.
	/// </summary>
	public Sprite[] cNumberSprites = new Sprite[(int)UINumberType.Max * 10];
	public Sprite[] cItemSprites = new Sprite[(int)EItemType.Max];
	public Sprite[] cMagiciteSprites = new Sprite[7];
	public Sprite[] cFaceSprites = new Sprite[(int)ETalkCharacter.Max];
	public Sprite[] cAkariFaceSprites = new Sprite[(int)ETalkEmotion.Max];
	public Sprite[] cNameSprites = new Sprite[SequenceData.cAltSpriteMax];
	public Sprite[] cHintSprites = new Sprite[4];

	public GameObject getBuffEffect(EBuff buff) { return pfBuffEffects[(int)buff]; }
	public GameObject getAkariAlterEffect(EAkariAlter id) { return pfAkariAlterEffects[(int)id]; }
	public GameObject createAkariAlterEffect(EAkariAlter id) { return Instantiate(getAkariAlterEffect(id)); }
	public Sprite getItemSprite(EItemType type) { return cItemSprites[(int)type]; }

	// 無属性が0、基本属性はビットの位置+1
	public Sprite getMagiciteSprite(EBasicElemental elemental)
	{
		int index = 0;
		// Counts right shifts until the value is zero, which gives the highest set bit's position
		// plus one. For example, 4 (binary 100) gives index 3, and 0 gives index 0.
		for (int bit = (int)elemental; bit > 0; bit >>= 1)
		{
			++index;
		}
		return cMagiciteSprites[index];
	}

	// 会話の顔 (アカリは表情ごと)
	public Sprite getFaceSprite(ETalkCharacter chara, int emotion)
	{
		// A negative emotion, such as talk's default of -1, is clamped to the first Akari face
		// sprite.
		return chara == ETalkCharacter.Akari ? cAkariFaceSprites[Mathf.Max(0, emotion)] : cFaceSprites[(int)chara];
	}

	// 数字の種類ごとに0～9
	public Sprite getNumberSprite(UINumberType type, int digit)
	{
		return cNumberSprites[(int)type * 10 + digit];
	}
}
