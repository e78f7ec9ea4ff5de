/*
 * Draws a minimap of the current dungeon floor on a UI canvas. Walkable cells become road blocks
 * under the "Map" child, and Akari, enemies, friends and items become marker blocks under
 * "MapObj". Blocks are never destroyed: a removed block is parked at cRemovePos and pushed onto a
 * pool, and the create methods take from that pool before instantiating a prefab. Call init first,
 * then setupNewFloor on each floor change, then update after each move. On hidden floors, cells,
 * enemies and items stay parked until Akari comes near, and the Unity Update makes the Akari
 * marker blink.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps the transform, GameObject and Image of one block together so later code reads them
/// directly instead of looking them up again.
/// </summary>
public class MapPiece{
	
	public Transform TF;
	public GameObject Obj;
	public UnityEngine.UI.Image Img;
	
	public MapPiece(GameObject entity)
	{
		Obj = entity;
		TF = entity.transform;
		// GetComponent gives null when the prefab has no Image, and every colour assignment below
		// would then throw.
		Img = entity.GetComponent<UnityEngine.UI.Image>();
	} 
	
}

public class UI2DMap : MonoBehaviour {

	/// <summary>
	/// Prefab instantiated for floor cells when mMapBlockPool is empty.
	/// </summary>
	public GameObject pfRoadBlock;
	/// <summary>
	/// Prefab instantiated for every marker (Akari, enemy, friend, item, object) when mObjBlockPool
	/// is empty.
	/// </summary>
	public GameObject pfObjBlock;
	
    /// <summary>
    /// Set by init, which must run before setupNewFloor or update.
    /// </summary>
    private World mpWorld;
	private CharaManager mpCharaManager;
	private Akari mpAkari;

    private Transform mUIRootMap;
	private Transform mMapRoot;
    private Transform mMapObjRoot;

	/// <summary>
	/// Stays null until a non-village floor is set up, and Update skips the blink while it is null.
	/// </summary>
	private MapPiece mMapAkari;
	
    /// <summary>
    /// Reveals cells in a square of up to 13 by 13 around Akari, and enemies whose Akari distance
    /// is at most this; it drops to 1 under the Blind buff.
    /// </summary>
    private const int cViewDistance = 6;

	private List<MapPiece> mMapFriends = new List<MapPiece>();
	private List<MapPiece> mMapEnemies = new List<MapPiece>();
	private List<MapPiece> mMapItems = new List<MapPiece>();
	private List<MapPiece> mMapObjects = new List<MapPiece>();
	private List<MapPiece>	mMapFloor = new List<MapPiece>();
	
	/// <summary>
	/// Indexed [y, x] over 50 rows by 60 columns, holding a block only for walkable cells and null
	/// elsewhere.
	/// </summary>
	private MapPiece[,] mMapFloorCell = new MapPiece[50,60];
	private bool[] mRoomOpened = new bool[10];
	/// <summary>
	/// When true, cells, enemies and items are shown only near Akari or in her room.
	/// </summary>
	private bool mIsHidden = true;
	
	//色を変える危険回避のため各Chipは色を持たない仕様にしてある. 条件分岐で色付け.
	private Color cAkariColor = new Color(1, 1, 1);
	private Color cFriendColor = new Color((float)155/255, 1, 1);
	private Color cRoadColor = new Color(0, (float)23/255, 1, 0.5f);
	private Color cEnemyColor = new Color(1, (float)3/255, (float)171/255);
	private Color cObjColor = new Color((float)101/255, 1, (float)96/255);
	private Color cItemColor = new Color(1, (float)205/255, (float)3/255);

	/// <summary>
	/// Pooled blocks keep their parent and active state and only sit at cRemovePos until reused.
	/// </summary>
	private LinkedList<MapPiece> mMapBlockPool = new LinkedList<MapPiece>();
	private LinkedList<MapPiece> mObjBlockPool = new LinkedList<MapPiece>();

	/// <summary>
	/// Far off the map so parked blocks cannot be seen; update treats any local x below -100 as
	/// parked.
	/// </summary>
	private Vector3 cRemovePos = new Vector3(-1000,0);
	
    public UI2DMap()
    {}
	
    public void init(World world, Transform rootmap)
    {
        mpWorld = world;
		mpCharaManager = mpWorld.getCharaManager();
        mUIRootMap = rootmap;
        // Transform.Find returns null if either child is missing, and block creation then parents
        // to nothing.
        mMapRoot = mUIRootMap.Find( "Map" );
        mMapObjRoot = mUIRootMap.Find( "MapObj" );
    }
	
    public void setupNewFloor()
    {
		// Returns the previous floor's blocks to the pools before any new ones are taken.
		clearAll();
		
		if(mMapAkari != null)
		{
			// The marker may be caught in the blink's inactive half, so it is switched back on
			// before pooling or it would be reused invisible.
			mMapAkari.Obj.SetActive(true);
			deleteMapObj(mMapAkari);
			mMapAkari = null;
		}
		
		// In a village nothing is built, which leaves mMapAkari null and every list empty.
		if( mpWorld.isVillage() ) return;
		
		FloorData floordata = mpWorld.getDungeonManager().getFloorData();
		
		// The map is fully shown only on floor types inside the HiddenRoom range or on big-room
		// floors.
		mIsHidden = (floordata.getFloorType() < EFloorType.HiddenRoom_Start || floordata.getFloorType() > EFloorType.HiddenRoom_End) && !floordata.isBigRoom();
		
		Point2D	pos;
        for( pos = new Point2D(0,0) ; pos.y < 50 ; ++pos.y )
        {
            for( pos.x = 0 ; pos.x < 60 ; ++pos.x )
            {
                // Cell types ordered before Wall count as walkable and get a road block.
                if (floordata.getCellType(pos.x, pos.y) < ECellType.Wall)
                {
					MapPiece block = createNewMapBlock(ref pos);
					block.Img.color = cRoadColor;
					mMapFloor.Add(block);
					mMapFloorCell[pos.y, pos.x] = block; 
					
					// On hidden floors each new cell is parked until update reveals it.
					if( mIsHidden )
						mMapFloorCell[pos.y, pos.x].TF.localPosition = cRemovePos;
                }
            }
        }
		
		for( int i = 0 ; i < 10 ; ++i)
		{
			mRoomOpened[i] = false;
		}
		
		for( int i = 0, imax = mpWorld.getItemManager().getFloorItemNum(); i < imax ; ++i )
		{
			MapPiece block = createItemBlock();
			
			// Item markers start parked, so on hidden floors update places them later.
			if( !mIsHidden)
				block.TF.localPosition = getMapPos( mpWorld.getItemManager().getFloorItemUnSafe(i).getPosition() );
		}
		
		for( int i = 0, imax = mpCharaManager.getEnemyNum(); i < imax ; ++i )
		{
			MapPiece block = createEnemyBlock();
			
			if( !mIsHidden)
				block.TF.localPosition = getMapPos( mpCharaManager.getEnemy(i).getPosition() );
		}
		
		for( int i = 0, imax = mpWorld.getFloorObjManager().getFloorObjNum(); i < imax; ++i )
		{
			FloorObj fobj = mpWorld.getFloorObjManager().getFloorObjUnSafe(i);
			
			// A floor object tints the road block beneath it rather than taking a marker, so this
			// relies on each floor object standing on a walkable cell, since other cells hold
			// null.
			mMapFloorCell[fobj.getPos().y, fobj.getPos().x].Img.color = cObjColor;
		}
		
		mpAkari = mpCharaManager.getAkari();
		
		mMapAkari = createNewObjBlock();
		mMapAkari.Img.color = cAkariColor;
		// Last sibling draws on top, so Akari stays visible over enemies and items created before
		// her.
		mMapAkari.TF.SetAsLastSibling();
		
		adjustEnemyBlock(1);
		adjustItemBlock(1);
		
		// Places Akari and reveals her surroundings at once instead of waiting for the next move.
		update();
    }

	private void clearAll()
	{
		// Loops use the counts read at the start, and the lists are emptied only after every block
		// has been pooled.
		for( int i = 0, imax = mMapEnemies.Count ; i < imax ; ++i)
		{
			deleteMapObj(mMapEnemies[i]);
		}
		
		for( int i = 0, imax = mMapFriends.Count ; i < imax ; ++i)
		{
			deleteMapObj(mMapFriends[i]);
		}
		
		for( int i = 0, imax = mMapItems.Count ; i < imax ; ++i)
		{
			deleteMapObj(mMapItems[i]);
		}
		
		for( int i = 0, imax = mMapObjects.Count ; i < imax ; ++i)
		{
			deleteMapObj(mMapObjects[i]);
		}
		
		for( int i = 0, imax = mMapFloor.Count ; i < imax ; ++i)
		{
			mMapFloor[i].TF.position = cRemovePos;
			mMapBlockPool.AddLast(mMapFloor[i]);
		}
		
		mMapEnemies.Clear();
		mMapFriends.Clear();
		mMapItems.Clear();
		mMapObjects.Clear();
		mMapFloor.Clear();
		
		// Clears the grid so update and openAll never move a block that is back in the pool.
		for( int i = 0 ; i < 50 ; ++i )
		{
			for ( int j = 0 ; j < 60 ; ++j )
			{
				mMapFloorCell[i,j] = null;
			}
		}
		
	}
	
	/// <summary>
	/// Only parks and pools the block; the caller must also drop it from its list. Nothing checks
	/// for duplicates, so a piece pooled twice would be handed out twice.
	/// </summary>
	public void deleteMapObj( MapPiece piece )
	{
		piece.TF.position = cRemovePos;
		mObjBlockPool.AddLast(piece);
	}
	
    /// <summary>
    /// Takes the most recently pooled block (LIFO) or instantiates pfRoadBlock. The block is then
    /// reparented under Map and placed at the cell's map position.
    /// </summary>
    private MapPiece createNewMapBlock(ref Point2D pos)
    {
		MapPiece ret;
		
		if( mMapBlockPool.Count > 0)
		{
			ret = mMapBlockPool.Last.Value;
			mMapBlockPool.RemoveLast();
		}
		else
		{
			ret = new MapPiece( Instantiate( pfRoadBlock ) );
		}
				
        ret.TF.SetParent( mMapRoot );
        ret.TF.localPosition = getMapPos( pos );
        // SetParent keeps the world scale by default, which changes the local scale, so it is
        // reset to 1.
        ret.TF.localScale = new Vector3(1,1,1);
		
        return ret;
    }

    /// <summary>
    /// Like createNewObjBlock's road counterpart but draws from the marker pool and sets no
    /// position, which every caller then does.
    /// </summary>
    private MapPiece	createNewObjBlock(){
		
		MapPiece ret;
		
		if( mObjBlockPool.Count > 0)
		{
			ret = mObjBlockPool.Last.Value;
			mObjBlockPool.RemoveLast();
		}
		else
		{
			ret = new MapPiece( Instantiate( pfObjBlock ) );
		}
		
        ret.TF.SetParent( mMapObjRoot );
		ret.TF.localScale = new Vector3(1,1,1);
		
		return ret;
	}
	
	private MapPiece	createEnemyBlock(){
		
		MapPiece block = createNewObjBlock();
		block.Img.color = cEnemyColor;
		block.TF.SetAsLastSibling();
		// Starts parked; update puts it at its enemy's position.
		block.TF.localPosition = cRemovePos;
		mMapEnemies.Add(block);
		return block;
	}
	
	private MapPiece	createFriendBlock(){
		
		MapPiece block = createNewObjBlock();
		block.Img.color = cFriendColor;
		block.TF.SetAsLastSibling();
        block.TF.localPosition = cRemovePos;
        mMapFriends.Add(block);
        return block;
	}
	
	private MapPiece createItemBlock(){

		MapPiece block = createNewObjBlock();
		block.Img.color = cItemColor;
		block.TF.SetAsLastSibling();
        block.TF.localPosition = cRemovePos;
        mMapItems.Add(block);
        return block;
	}
	
	/// <summary>
	/// Places a marker at once and records it in mMapObjects so clearAll pools it.
	/// </summary>
	private void		createObjBlock( Point2D pos ){
		
		MapPiece block = createNewObjBlock();
		block.Img.color = cObjColor;
		block.TF.SetAsLastSibling();
		block.TF.localPosition = getMapPos( pos );
		mMapObjects.Add(block);
	}

    public void update()
    {
		if( mpWorld.isVillage() ) return;
		
		// Example: with Akari at x 2, y 10 and distance 6, the loops cover rows 4 to 16 and
		// columns 0 to 8, since the range is clamped to the 50 by 60 grid.
		int viewdistance = mpAkari.isBuffed( EBuff.Blind ) ? 1 : cViewDistance;
		
		Point2D ako = mpAkari.getPosition();
		
		mMapAkari.TF.localPosition = getMapPos( mpAkari.getPosition() );
		
		for( int i = Mathf.Max(0, ako.y - viewdistance), imax = Mathf.Min(49, ako.y + viewdistance) ; i <= imax ; ++i )
		{
			for( int j = Mathf.Max(0, ako.x - viewdistance), jmax = Mathf.Min(59, ako.x + viewdistance) ; j <= jmax ; ++j )
			{
				if( mMapFloorCell[i,j] != null )
				{
					// Only parked cells are moved, so once revealed a cell stays shown for the
					// rest of the floor.
					if( mMapFloorCell[i,j].TF.localPosition.x < -100 )
				    {
						mMapFloorCell[i,j].TF.localPosition = getMapPos( new Point2D(j,i) );
				    }
				}
			}
		}
		
		//NPC位置
		int enemy_dif = mMapEnemies.Count - mpCharaManager.getEnemyNum();
		// Brings the marker count to the live enemy count so mMapEnemies[i] exists for each enemy
		// index below.
		if(enemy_dif != 0) adjustEnemyBlock(enemy_dif);
		for( int i = 0, imax = mpCharaManager.getEnemyNum(); i < imax; ++i )
		{
			// On hidden floors an enemy is shown only within view distance and is parked again
			// once it moves out.
			if( !mIsHidden || mpCharaManager.getEnemy(i).getAkariDistance() <= viewdistance )
				mMapEnemies[i].TF.localPosition = getMapPos( mpCharaManager.getEnemy(i).getPosition() );
			else
				mMapEnemies[i].TF.localPosition = cRemovePos;
		}
		
		//フレンド分、ブロックの数を補正
		int friend_dif = mMapFriends.Count - mpCharaManager.getFriendNum();
		// Friends are always shown, hidden floor or not.
		if(friend_dif != 0) adjustFriendBlock(friend_dif);
		for( int i = 0, imax = mpCharaManager.getFriendNum(); i < imax; ++i )
		{
			mMapFriends[i].TF.localPosition = getMapPos( mpCharaManager.getFriend(i).getPosition() );
		}
		
		int item_dif = mMapItems.Count - mpWorld.getItemManager().getFloorItemNum();
		if(item_dif != 0) adjustItemBlock(item_dif);
		
		
		ItemManager itemmanager = mpWorld.getItemManager();
		
		for( int i = 0, imax = mpWorld.getItemManager().getFloorItemNum(); i < imax; ++i )
		{
			// On hidden floors items are shown only when they share Akari's room ID.
			if( !mIsHidden || itemmanager.getFloorItemUnSafe(i).getRoomID() == mpAkari.getRoomID() )
				mMapItems[i].TF.localPosition = getMapPos( mpWorld.getItemManager().getFloorItemUnSafe(i).getPosition() );
			else
				mMapItems[i].TF.localPosition = cRemovePos;
		}
		
    }

	/// <summary>
	/// Unity's per-frame Update: the Akari marker is on for the first half of each second, e.g.
	/// shown at time 3.2 and hidden at 3.7.
	/// </summary>
	private void Update()
	{
		if( mMapAkari != null)
			mMapAkari.Obj.SetActive( Time.time % 1 < 0.5f );
	}
	
    /// <summary>
    /// A positive difference pools that many markers from the tail, so an enemy count of 3 against
    /// 5 markers removes indexes 4 then 3. A negative difference creates markers. A positive value
    /// larger than the list would index below zero.
    /// </summary>
    private void adjustEnemyBlock(int enemy_dif)
    {
		if( enemy_dif > 0 )
		{
			if(mMapEnemies.Count == 0) return;
			int n = mMapEnemies.Count - 1;
			for( int i = 0 ; i < enemy_dif ; ++i)
			{
				deleteMapObj(mMapEnemies[n-i]);
                mMapEnemies.RemoveAt(n-i);
			}
		}
		else
		{
			for( int i = 0, imax = - enemy_dif ; i < imax ; ++i )
			{
				createEnemyBlock();
			}
		}
        
    }
	
	/// <summary>
	/// Same tail-first removal and creation as adjustEnemyBlock, applied to friend markers.
	/// </summary>
	private void adjustFriendBlock(int friend_dif)
    {
		if( friend_dif > 0 )
		{
			if(mMapFriends.Count == 0) return;
			int n = mMapFriends.Count - 1;
			for( int i = 0 ; i < friend_dif ; ++i)
			{
				deleteMapObj(mMapFriends[n-i]);
                mMapFriends.RemoveAt(n-i);
			}
		}
		else
		{
			for( int i = 0, imax = - friend_dif ; i < imax ; ++i )
			{
				createFriendBlock();
			}
		}
        
    }
	
	/// <summary>
	/// Same tail-first removal and creation as adjustEnemyBlock, applied to item markers.
	/// </summary>
	private void adjustItemBlock(int item_dif)
    {
		if( item_dif > 0 )
		{
			if(mMapItems.Count == 0) return;
			int n = mMapItems.Count - 1;
			for( int i = 0 ; i < item_dif ; ++i)
			{
				deleteMapObj(mMapItems[n-i]);
                mMapItems.RemoveAt(n-i);
			}
		}
		else
		{
			for( int i = 0, imax = - item_dif ; i < imax ; ++i )
			{
				createItemBlock();
			}
		}
        
    }
	
    /// <summary>
    /// Each cell spans 5 UI units, so cell (3, 7) maps to (15, 35, 0). Grid cells never map to
    /// negative x, which the parked test in update relies on.
    /// </summary>
    private Vector3 getMapPos(Point2D pos)
    {
        return new Vector3(pos.x * 5, pos.y * 5);
    }
	
	/// <summary>
	/// Places every road block at once; enemies and items appear on the next update because
	/// mIsHidden is now false.
	/// </summary>
	public void openAll()
	{
		mIsHidden = false;
		
		Point2D pos;
        for( pos = new Point2D(0,0) ; pos.y < 50 ; ++pos.y )
        {
            for( pos.x = 0 ; pos.x < 60 ; ++pos.x )
            {
                if (mMapFloorCell[pos.y, pos.x] != null)
                {
					mMapFloorCell[pos.y, pos.x].TF.localPosition = getMapPos(pos);
                }
            }
        }
	}
}
