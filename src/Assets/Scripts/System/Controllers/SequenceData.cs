/*
 * Holds shared session data: game state, language, an optional alternate font, an optional title
 * logo override and seven alternate sprite slots. GetInstance creates it on first call on a new
 * GameObject that persists across scene loads, and later calls return the same component. Unset
 * font, logo and sprite slots return null, which the has methods test.
 */
using UnityEngine;

public class SequenceData : MonoBehaviour
{
    private static GameObject mEntity = null;
    EGameState  mGameState  = EGameState.None;
    ELanguage   mLanguage   = ELanguage.None;
    Font        mAltFont    = null;
    Sprite      mTitleLogo  = null;
    /// <summary>
    /// Slots are 0 to 6; any index outside that range throws IndexOutOfRangeException in the
    /// getters and setters.
    /// </summary>
    public const int cAltSpriteMax = 7;
    Sprite[] mAltSprite = new Sprite[cAltSpriteMax];

    public EGameState getGameState()
    {
        return mGameState;
    }

    public ELanguage getLanguage()
    {
        return mLanguage;
    }

    public void setLanguage(ELanguage lang)
    {
        mLanguage = lang;
    }

    public Font getAltFont()
    {
        return mAltFont;
    }

    public void setAltFont(Font font)
    {
        mAltFont = font;
    }

    public void clearAltFont()
    {
        mAltFont = null;
    }

    public bool hasAltFont()
    {
        return mAltFont != null;
    }

    public Sprite getTitleLogo()
    {
        return mTitleLogo;
    }

    public void setTitleLogo(Sprite sprite)
    {
        mTitleLogo = sprite;
    }

    public void clearTitleLogo()
    {
        mTitleLogo = null;
    }

    public bool hasTitleLogo()
    {
        return mTitleLogo != null;
    }

    public Sprite getAltSprite(int index)
    {
        return mAltSprite[index];
    }

    public void setAltSprite(Sprite sprite, int index)
    {
        mAltSprite[index] = sprite;
    }

    public void clearAltSprite()
    {
        for (int ii = 0; ii < cAltSpriteMax; ii++) {
            mAltSprite[ii] = null;
        }
    }

    public bool hasAltSprite(int index)
    {
        return mAltSprite[index] != null;
    }

    public static SequenceData GetInstance()
    {
        // Unity's == null is also true for a destroyed object, so a new holder is made if the old
        // one was destroyed.
        if (mEntity == null) {
            mEntity = new GameObject("_SequenceData", typeof(SequenceData));
            DontDestroyOnLoad(mEntity);
        }
        return mEntity.GetComponent<SequenceData>();
    }
}
