/*
 * Floating text balloon that removes itself when its lifetime runs out. setup places it at a
 * position; bindTarget makes it follow a world transform through the main camera each frame, with
 * its offset eased toward a target offset. addText appends a line and replaces the remaining
 * lifetime.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIInfoBalloon : MonoBehaviour
{
	private Transform mTransform;
	private Transform mTarget;
	private RectTransform mBalloon;
	private Text mText;

	private bool mHasTarget;
	private Vector2 mTargetOffset;
	private Vector2 mOffset;

	private float mLifeSec;
	public const float cDefaultBalloonLife = 2f;
	public float cWidthBase = 50f;
	public float cWidthLine = 20f;
	public float cHeightBase = 45f;
	public float cHeightLine = 25f;

	void Awake()
	{
		mTransform = transform;
		mBalloon = Util.GetComponentSafe<RectTransform>(mTransform, "Balloon");
		mText = Util.GetComponentSafe<Text>(mBalloon, "Text");
    }

	public void setup(string text, Vector3 pos, float life_sec)
	{
		mText.text = text;
		mTransform.position = pos;
		mLifeSec = life_sec;
	}

    public void addText(string text, float new_life_sec)
    {
        mText.text = mText.text + "\n" + text;
        // The lifetime is replaced, not extended.
        mLifeSec = new_life_sec;
    }

    public void setup(string text, int lines, Vector3 pos, float life_sec)
	{
		mText.text = text;
		mTransform.position = pos;
		mLifeSec = life_sec;
    }

	public void bindTarget(Transform target, Vector2 offset)
	{
		mHasTarget = true;
		mTarget = target;
		mTargetOffset = mOffset = offset;
		// Placing the balloon at once keeps the first frame from showing it at a stale position.
		mTransform.position = RectTransformUtility.WorldToScreenPoint(Camera.main, mTarget.position) + mOffset;
	}

	public void addOffset(Vector2 add_offset)
	{
		// Only the target offset moves; Update eases mOffset toward it, so the balloon slides.
		mTargetOffset += add_offset;
	}

	void Update()
	{
		if (mHasTarget)
		{
			// A destroyed Unity object compares equal to null, so the balloon goes away with its
			// target.
			if (mTarget == null)
			{
				Destroy(gameObject);
			}
			else
			{
				mTransform.position = RectTransformUtility.WorldToScreenPoint(Camera.main, mTarget.position) + mOffset;
				// A factor of 20*deltaTime closes about a third of the gap per frame at 60 fps;
				// below 20 fps the factor passes 1, Lerp clamps it, and the offset jumps to the
				// target.
				mOffset = Vector2.Lerp(mOffset, mTargetOffset, 20.0f * Time.deltaTime);
			}
		}
		mLifeSec -= Time.deltaTime;
		if (mLifeSec <= 0)
		{
			Destroy(gameObject);
		}
	}

	public void destroy()
	{
		Destroy(gameObject);
	}
}
