using UnityEngine;

// 自動再生の効果音
public class AutoAudio : MonoBehaviour
{
}
