/*
 * Thin wrappers around one UI element. UIImageEX caches its RectTransform, Image, GameObject and
 * an optional SubText child, and forwards position, scale, size, color, sprite and fill calls to
 * them. UIAnimatedImageEX also collects the element's UIController components and plays, resets or
 * pauses those whose ControllerID matches an animation id. When the path constructor cannot find
 * the child, no fields are filled and the setters reach null fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIImageEX
{
    private Image mImage;

    private RectTransform mTransform;
    private GameObject mEntity;
    private Text mSubText;

    /// <summary>
    /// Holds the last value passed to setActive or setActiveCheck and starts true whatever the
    /// object's real state; isActiveSelf asks the object instead.
    /// </summary>
    private bool mIsActive = true;

    public UIImageEX(Transform _t)
    {
        mTransform = _t.GetComponent<RectTransform>();
        setup();
    }

    public UIImageEX(Transform _parent, string addr)
    {
        Transform _s = _parent.Find(addr);
        if (_s)
        {
            mTransform = _s.GetComponent<RectTransform>();
        }
        setup();
    }

    /// <summary>
    /// Does nothing when no transform was found; SubText is optional and mSubText stays null
    /// without it.
    /// </summary>
    void setup()
    {
        if (mTransform)
        {
            mImage = mTransform.GetComponent<Image>();
            mEntity = mTransform.gameObject;

            var subtran = mTransform.Find("SubText");
            if (subtran)
            {
                mSubText = subtran.GetComponent<Text>();
            }
        }
    }

    public RectTransform getTransform()
    { return mTransform; }

    public GameObject getEntity()
    { return mEntity; }

    public void setActive(bool b)
    {
        mEntity.SetActive(b);
        mIsActive = b;
    }

    /// <summary>
    /// Calls SetActive only when the cached flag differs, so state changes made to the GameObject
    /// outside this wrapper are not seen.
    /// </summary>
    public void setActiveCheck(bool b)
    {
        if (mIsActive != b)
        {
            mEntity.SetActive(b);
            mIsActive = b;
        }
    }

    public bool isActive()
    {
        return mIsActive;
    }

    public bool isActiveSelf()
    {
        return mEntity.activeSelf;
    }

    public void setPos(Vector3 pos)
    { mTransform.localPosition = pos; }

    public void setPosX(float pos)
    { mTransform.localPosition = new Vector3(pos, mTransform.localPosition.y, mTransform.localPosition.z); }

    public void setPosY(float pos)
    { mTransform.localPosition = new Vector3(mTransform.localPosition.x, pos, mTransform.localPosition.z); }

    public void setPosZ(float pos)
    { mTransform.localPosition = new Vector3(mTransform.localPosition.x, mTransform.localPosition.y, pos); }

    public Vector3 getPos()
    { return mTransform.localPosition; }

    /// <summary>
    /// The vector holds Euler angles in degrees.
    /// </summary>
    public void setRot(Vector3 pos)
    { mTransform.localRotation = Quaternion.Euler(pos); }

    public Vector3 getScale()
    { return mTransform.localScale; }

    public void setScale(Vector3 scale)
    {
        mTransform.localScale = scale;
    }

    public void setSprite(Sprite sprite)
    {
        mImage.sprite = sprite;
    }

    /// <summary>
    /// Resizes the rect to the sprite's native pixel size.
    /// </summary>
    public void snap()
    {
        mImage.SetNativeSize();
    }

    public void setSize(Vector2 size)
    {
        mTransform.sizeDelta = size;
    }

    public Vector2 getSize()
    {
        return mTransform.sizeDelta;
    }

    public void setColor(Color color)
    {
        mImage.color = color;
    }

    public Color getColor()
    {
        return mImage.color;
    }

    public void setSubText(string text)
    {
        mSubText.text = text;
    }

    public void setFill(float ratio)
    {
        // fillAmount uses 0..1 and only shows when the Image type is Filled.
        mImage.fillAmount = ratio;
    }
}

public class UIAnimatedImageEX : UIImageEX
{
    private UIController[] mControllerList;

    public UIAnimatedImageEX(Transform _t) : base(_t)
    {
        // The base constructor has already found the transform; this private setup is separate
        // from the base one and only adds the controllers.
        setup();
    }

    public UIAnimatedImageEX(Transform _parent, string addr) : base(_parent, addr)
    {
        setup();
    }

    void setup()
    {
        if (getTransform())
        {
            mControllerList = getTransform().GetComponents<UIController>();
        }
    }

    /// <summary>
    /// Every controller with the matching id plays, not only the first, and reset rewinds each one
    /// before play. mControllerList is null when the element was not found.
    /// </summary>
    public void play(UIAnimID controller_id, bool reset = false)
    {
        var cid = (int)controller_id;
        for (int i = 0, max = mControllerList.Length; i < max; i++)
        {
            if (mControllerList[i].ControllerID == cid)
            {
                if (reset) 
                {
                    mControllerList[i].reset();
                }
                mControllerList[i].play();
            }
        }
    }

    public void reset(UIAnimID controller_id)
    {
        var cid = (int)controller_id;
        for (int i = 0, max = mControllerList.Length; i < max; i++)
        {
            if (mControllerList[i].ControllerID == cid)
            {
                mControllerList[i].reset();
            }
        }
    }

    public void pause(UIAnimID controller_id)
    {
        var cid = (int)controller_id;
        for (int i = 0, max = mControllerList.Length; i < max; i++)
        {
            if (mControllerList[i].ControllerID == cid)
            {
                mControllerList[i].pause();
            }
        }
    }
}
