/*
 * Keeps per-cell-ID pools of dungeon piece objects over 92 slots, indexed by the integer value of
 * ECellID. It also keeps single instances of a boss floor and two overlay planes. createPiece
 * takes a pooled piece or instantiates the prefab, and records it as on the field. clearAll moves
 * every field piece off-screen and back into its pool instead of destroying it. The unknown and
 * water planes exclude each other: creating either one destroys the other.
 */
using UnityEngine;
using System.Collections.Generic;

public class DungeonResource : MonoBehaviour
{
	public GameObject[] cPiecePrefabList = new GameObject[92];
	/// <summary>
	/// Pieces waiting for reuse. Awake must run before createPiece or clearAll, because Awake fills
	/// both arrays with empty lists.
	/// </summary>
	private LinkedList<GameObject>[] mPiecePool = new LinkedList<GameObject>[92];
	private LinkedList<GameObject>[] mPieceField = new LinkedList<GameObject>[92];
	private Vector3 cRemovePos = new Vector3(-1000.0f, 0.0f, 0.0f);
	public GameObject cPiecesBossFloor;
	public GameObject cUnknownPlane;
	public GameObject cWaterPlane;
	private GameObject mBossFloor;
	private GameObject mUnknownPlane;
	private GameObject mWaterPlane;

	private void Awake()
	{
		for(int i = 0; i < 92; i++){
			mPiecePool[i] = new LinkedList<GameObject>();
			mPieceField[i] = new LinkedList<GameObject>();
		}
	}

	public void createPiece(ECellID id, Transform parent, out GameObject piece)
	{
		piece = cPiecePrefabList[(int)id];
		if(mPiecePool[(int)id].Count > 0)
		{
			// A reused piece is neither reparented nor moved here, so it still sits wherever
			// clearAll left it.
			piece = mPiecePool[(int)id].Last.Value;
			mPiecePool[(int)id].RemoveLast();
		}
		else
		{
			piece = Instantiate(piece, parent);
		}
		mPieceField[(int)id].AddLast(piece);
	}

	public void createBossFloor(Transform parent)
	{
		mBossFloor = Instantiate(cPiecesBossFloor, parent);
	}

	public void createUnknownPlane(Transform parent)
	{
		if(parent == null){
			// With no parent given, the plane is attached to the scene object named AkariCamera.
			// worldPositionStays false keeps the prefab's local offset relative to that parent.
			parent = GameObject.Find("AkariCamera").transform;
		}
		if(!mUnknownPlane){
			mUnknownPlane = Instantiate(cUnknownPlane, parent, false);
		}
		destroyWaterPlane();
	}

	public void destroyUnknownPlane()
	{
		if(mUnknownPlane){
			Destroy(mUnknownPlane);
			mUnknownPlane = null;
		}
	}

	public void createWaterPlane(Transform parent)
	{
		if(!mWaterPlane){
			mWaterPlane = Instantiate(cWaterPlane, parent);
		}
		destroyUnknownPlane();
	}

	public void destroyWaterPlane()
	{
		if(mWaterPlane){
			Destroy(mWaterPlane);
			mWaterPlane = null;
		}
	}

	public void destroyPlanes()
	{
		destroyUnknownPlane();
		destroyWaterPlane();
	}

	public void clearAll()
	{
		for(int i = 0, ei = 92; i < ei; i++){
			// ej is read once and each step takes the last entry. The field list is therefore
			// emptied back to front, and the pool receives those pieces in reverse order.
			for(int j = 0, ej = mPieceField[i].Count; j < ej; ++j){
				mPiecePool[i].AddLast(mPieceField[i].Last.Value);
				mPieceField[i].Last.Value.transform.position = cRemovePos;
				mPieceField[i].RemoveLast();
			}
		}
		if(mBossFloor != null){
			Destroy(mBossFloor);
		}
	}
}
