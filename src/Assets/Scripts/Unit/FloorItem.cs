/*
 * Drives an item lying on the floor. setup places it at its grid cell, records its room and picks
 * the item's icon from a texture atlas. setThrow animates it flying to a cell. setup must run
 * first, because it caches the transform and the Pane child that the throw uses. At the end of a
 * throw, the item is either used by the target character and destroyed, or left lying at the
 * landing cell.
 */
using UnityEngine;
using System.Collections;

public class FloorItem : MonoBehaviour
{
	/* Constant variable */
	private const float cThrowTime = 0.2f;
	private const float cThrowWaitTime = 0.3f;
	/* Variables */
	private GameObject mEntity;
	private Transform mTransform;
	private Transform mPane;
	private Item mItem;
	private Point2D mPosition;
	private CharaBase mTarget;
	private Vector3 mThrowFrom = Vector3.zero;
	private Vector3 mThrowTo = Vector3.zero;
	private int mRoomID;
	private bool mIsDiscovered;
	private bool mIsDestroyOnEnd;
	/* Functions */
	public Point2D getPosition()
	{
		return mPosition;
	}
	public int getRoomID()
	{
		return mRoomID;
	}
	public bool isSamePos(ref Point2D pos)
	{
		return mPosition == pos;
	}
	public bool isDiscovered()
	{
		return mIsDiscovered;
	}
	public void destroyOnEnd()
	{
		mIsDestroyOnEnd = true;
	}
	public Item getItem()
	{
		return mItem;
	}
	public void setup(Item item, Point2D position, Transform parent, int roomid)
	{
		mEntity = gameObject;
		mTransform = transform;
		mTransform.SetParent(parent);
		mItem = item;
		mPosition = position;
		mTransform.position = mPosition.ToVec3();
		mRoomID = roomid;
		// An item outside any room (room ID below 0) starts out discovered.
		mIsDiscovered = roomid < 0;
		mPane = mTransform.Find("Pane");
		Material material = mPane.GetComponent<Renderer>().material;
		// Item types map row by row onto an 8 by 8 atlas. Type 10, for example, gives column 2,
		// row 1, an offset of (0.25, -0.125).
		material.mainTextureOffset = new Vector2(0.125f * ((int)mItem.data.type % 8), -0.125f * ((int)mItem.data.type / 8));
	}
	public void setThrow(Vector3 from, Point2D to, CharaBase target)
	{
		mThrowFrom = from;
		mThrowTo = to.ToVec3(0.1f);
		mPane.localPosition = new Vector3(0.0f, 0.8f, 0.0f);
		// The logical position moves to the landing cell at once, before the animation finishes.
		mPosition = to;
		mTarget = target;
		StartCoroutine(seq_Throw());
	}
	private IEnumerator seq_Throw()
	{
		// The object is parked far off-screen during the 0.3 s wait.
		mTransform.position = new Vector3(-10000.0f, 0.0f, 0.0f);
		yield return new WaitForSeconds(cThrowWaitTime);
		float time = Time.time + cThrowTime;
		while(Time.time <= time)
		{
			// Progress runs from 0 to 1 over 0.2 s: with 0.05 s left it is 1 - 0.05 / 0.2 = 0.75,
			// which OutCube then eases.
			mTransform.position = UITween.TweenVector3(ETweenType.OutCube, ref mThrowFrom, ref mThrowTo, 1.0f - (time - Time.time) / cThrowTime);
			yield return null;
		}
		mTransform.position = mThrowTo;
		if(mTarget != null){
			mTarget.useItem(mItem);
			destroy();
		}
		else{
			mPane.localPosition = new Vector3(0.0f, 0.35f, 0.0f);
			if(mIsDestroyOnEnd){
				destroy();
			}
		}
	}
	public void destroy()
	{
		Destroy(mEntity);
	}
}
