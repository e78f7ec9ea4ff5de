/*
 * Holds the state of one object placed on a floor cell: an ID, a type, a grid position, a
 * countdown and a Magic. setup positions and parents it. reserveDestroy only sets a flag and
 * leaves removal to code that checks isReservedDestroy.
 */
using UnityEngine;

public class FloorObj : MonoBehaviour
{
	/* Variables */
	private int mID;
	private EObjType mObjType;
	private Point2D mPosition;
	private int mCount;
	private bool mIsReservedDestroy;

	private GameObject mEntity;
	private Transform mTransform;

	private Magic mMagic;
	/* Functions */
	public int getID()
	{
		return mID;
	}
	public EObjType getType()
	{
		return mObjType;
	}
	public Point2D getPos()
	{
		return mPosition;
	}
	public bool isSamePos(ref Point2D pos)
	{
		return mPosition == pos;
	}
	public Magic getMagic()
	{
		return mMagic;
	}
	public void setMagic(Magic magic)
	{
		mMagic = magic;
	}
	public void setCount(int count)
	{
		mCount = count;
	}
	public int subCount()
	{
		// Decrements first and returns the new value, so a count of 3 yields 2.
		return --mCount;
	}
	public void setup(int id, EObjType type, Point2D pos, Transform parent, bool is_flip = false)
	{
		mID = id;
		mObjType = type;
		mPosition = pos;
		mEntity = gameObject;
		mTransform = transform;
		mTransform.position = mPosition.ToVec3(0.01f);
		mTransform.SetParent(parent);
		if(is_flip){
			mTransform.localScale = new Vector3(-1, 1, 1);
		}
	}
	public void destroy()
	{
		// Destroy takes effect after the current frame, so the object is moved out of view first
		// to hide it at once.
		mTransform.position = new Vector3(-1000.0f, 0.0f, 0.0f);
		Destroy(mEntity);
	}
	public void reserveDestroy()
	{
		mIsReservedDestroy = true;
	}
	public bool isReservedDestroy()
	{
		return mIsReservedDestroy;
	}
}
