/*
 * On Start, puts the alternate font on this Text when SequenceData has one, with Korean spacing
 * for KO and SpaceCH for every other language.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFontChanger : MonoBehaviour {
    public float SpaceKO = 1.0f;
    public float SpaceCH = 1.0f;

	private void Start()
	{
        // 代替フォント対応
        SequenceData seq_data = SequenceData.GetInstance();
        if(seq_data.hasAltFont()) {
            Text cText = GetComponent<Text>();
            cText.font = seq_data.getAltFont();
            cText.lineSpacing = (seq_data.getLanguage() == ELanguage.KO) ? SpaceKO : SpaceCH;
        }
	}
}
