using UnityEngine;

// 自動再生の効果音
public class AutoAudio : MonoBehaviour
{
}

// 複数桁の数字表示 (ダメージ)
public class UIMultiNumber : MonoBehaviour
{
	public void setup(UIResourceManager manager, UINumberType type, float width)
	{ throw new System.NotImplementedException(); }

	public void setNumber(int num, NumberAlign align)
	{ throw new System.NotImplementedException(); }
}
