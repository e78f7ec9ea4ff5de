using UnityEngine;
using UnityEngine.UI;

// UIImageEX のテキスト版
public class UITextEX
{
    private Text mText;

    private RectTransform mTransform;
    private GameObject mEntity;

    /// <summary>
    /// _t must carry a RectTransform; otherwise all fields stay null and setActive and setText
    /// throw.
    /// </summary>
    public UITextEX(Transform _t)
    {
        mTransform = _t.GetComponent<RectTransform>();
        if (mTransform)
        {
            mText = mTransform.GetComponent<Text>();
            mEntity = mTransform.gameObject;
        }
    }

    public void setActive(bool b)
    {
        mEntity.SetActive(b);
    }

    public void setText(string s)
    {
        mText.text = s;
    }
}
