/*
 * Creates, looks up and removes the objects placed on the current floor. Each object is kept both
 * in a list and in a 50 by 60 table indexed [y, x], so removal has to clear both. setupNewFloor
 * places the exit and, in the Volcano dungeon, scatters burning walls. deleteCurrentFloor destroys
 * everything and resets the table. removeReserved removes flagged objects in one pass. The World
 * component on the same object supplies the dungeon manager, the parent transform and the magic
 * manager.
 */
using UnityEngine;
using System.Collections.Generic;

public class FloorObjManager : MonoBehaviour
{
	public GameObject pfObjExit = null;
	public GameObject pfObjExitNoImage = null;
	public GameObject pfObjExitC = null;
	public GameObject pfObjExitL = null;
	public GameObject pfObjExitPlane = null;
	public GameObject pfObjMine = null;
	public GameObject pfObjWall = null;
	public GameObject pfObjField = null;

	private World mpWorld;
	/// <summary>
	/// Not reset by deleteCurrentFloor, so each object this manager creates gets a distinct ID
	/// across floors.
	/// </summary>
	private int mCurrentID;
	private bool mHasBurningWall;
	private List<FloorObj> mFloorObj = new List<FloorObj>();
	private FloorObj[,] mFloorObjTable = new FloorObj[50,60];

	public int getFloorObjNum()
	{
		return mFloorObj.Count;
	}
	public bool hasAnyObj()
	{
		return mFloorObj.Count > 0;
	}
	public bool hasBurningWall()
	{
		return mHasBurningWall;
	}

	private void Awake()
	{
		mpWorld = GetComponent<World>();
	}

	public void setupNewFloor(FloorData fd)
	{
		EFloorTheme floor_theme = fd.getFloorTheme();
		Point2D exit = fd.getExit();
		// Exits on the right half (x above 30) are mirrored.
		createFloorObj(EObjType.Exit, exit, exit.x > 60 / 2, floor_theme);
		// Themes ordered before School get a second, imageless exit at offset (0, 1). It is stored
		// as type Exit, so both cells act as exits.
		if(floor_theme < EFloorTheme.School)
		{
			createFloorObj(EObjType.ExitNoImage, exit.offset(0, 1), exit.x > 60 / 2, EFloorTheme.City);
		}
		// Reset before burnFloor, which sets it again through createFloorObj for each wall.
		mHasBurningWall = false;
		if(mpWorld.getDungeonManager().getDungeonID() == (int)EDungeonType.Volcano){
			burnFloor(fd);
		}
	}

	/// <summary>
	/// 現在のフロアで設置物を消す
	/// </summary>
	public void deleteCurrentFloor()
	{
		foreach(FloorObj floorobj in mFloorObj)
		{
			floorobj.destroy();
		}
		mFloorObj.Clear();
		mFloorObjTable = new FloorObj[50,60];
	}

	private void burnFloor(FloorData fd)
	{
		Magic magic = new Magic();
		magic.setup("BurnedWall", 10, 0, EArea.AREA1, EGraphicType.Invalid, EElemental.None, 0);
		// Each of ten empty points gets an X made of two diagonals spanning offsets -3 to 3, up to
		// 7 cells each. The x range is checked here and the y range in createBurn.
		for(int i = 0; i < 10; ++i){
			Point2D point = mpWorld.getDungeonManager().getEmptyPoint();
			for(int j = -3; j <= 3; ++j){
				Point2D newPoint = point + j;
				if(newPoint.x < 0 || newPoint.x >= 60)
					continue;
				createBurn(newPoint, fd, magic);	// 左上-右下
				newPoint.y = point.y - j;
				createBurn(newPoint, fd, magic);	// 左下-右上
			}
		}
	}
	private void createBurn(Point2D pos, FloorData fd, Magic m)
	{
		if(pos.y < 0 || pos.y >= 50){
			return;
		}
		// Only cells whose type value lies from 0 up to just below Wall get a wall. Every wall
		// shares the same Magic instance.
		if((int)fd.getCellType(pos.x, pos.y) >= 0 && (int)fd.getCellType(pos.x, pos.y) < (int)ECellType.Wall)
		{
			FloorObj obj = createFloorObj(EObjType.Wall, pos, false, EFloorTheme.City);
			obj.setMagic(m);
		}
	}

	/// <summary>
	/// 通れない床オブジェクト（階段と火の壁）
	/// </summary>
	public FloorObj createFloorObj(EObjType type, Point2D pos, bool is_flip = false, EFloorTheme theme = EFloorTheme.City)
	{
		GameObject instance = null;
		switch(type)
		{
			case EObjType.Exit:
				instance = theme == EFloorTheme.School ? pfObjExitC :
											theme == EFloorTheme.Unknown ? pfObjExitPlane :
											theme == EFloorTheme.Lake ? pfObjExitL : pfObjExit;
				break;
			case EObjType.ExitNoImage:
				instance = pfObjExitNoImage;
				type = EObjType.Exit;
				break;
			case EObjType.Mine:
				instance = pfObjMine;
				break;
			case EObjType.Wall:
				instance = pfObjWall;
				// Set whenever any wall is created, including walls added after setupNewFloor.
				mHasBurningWall = true;
				break;
			case EObjType.HolyField:
				instance = pfObjField;
				break;
		}
		// A type with no prefab here returns null and registers nothing. So does a prefab without
		// a FloorObj component.
		if(instance == null){
			return null;
		}
		GameObject obj = Instantiate(instance);
		FloorObj floorobj = obj.GetComponent<FloorObj>();
		if(floorobj)
		{
			floorobj.setup(mCurrentID++, type, pos, mpWorld.getRootField(), is_flip);
			mFloorObj.Add(floorobj);
			// Each cell has one table entry. A later object on the same cell replaces the earlier
			// one in the table, while both stay in the list.
			mFloorObjTable[pos.y, pos.x] = floorobj;
			if(type == EObjType.Wall)
			{
				// Walls start with a count of 3, for subCount to run down.
				floorobj.setCount(3);
			}
			return floorobj;
		}
		return null;
	}

	public void removeFloorObj(Point2D point)
	{
		if(mFloorObjTable[point.y, point.x] == null){
			return;
		}
		// The list entry is found by ID rather than by reference.
		int id = mFloorObjTable[point.y, point.x].getID();
		mFloorObjTable[point.y, point.x] = null;
		int len = mFloorObj.Count;
		for(int i = 0; i < len; i++)
		{
			if(mFloorObj[i].getID() == id)
			{
				mFloorObj[i].destroy();
				mFloorObj.RemoveAt(i);
				return;
			}
		}
	}

	public void removeFloorObj(int index)
	{
		if(mFloorObj[index] == null)
			return;
		Point2D point = mFloorObj[index].getPos();
		mFloorObjTable[point.y, point.x] = null;
		mFloorObj[index].destroy();
		mFloorObj.RemoveAt(index);
	}

	public void removeReserved()
	{
		// The index advances only when nothing was removed, because RemoveAt shifts the next entry
		// into slot i.
		for(int i = 0; i < mFloorObj.Count; ){
			if(mFloorObj[i].isReservedDestroy())
			{
				mpWorld.getMagicManager().emitAlterEffect(EAlterEffectID.SmokeWhite, mFloorObj[i].getPos().ToVec3());
				removeFloorObj(i);
			}
			else
			{
				++i;
			}
		}
	}

	public FloorObj getFloorObj(Point2D point)
	{
		// No bounds check here; getFloorObjSafe returns null for points outside the 60 by 50 grid.
		return mFloorObjTable[point.y, point.x];
	}

	public FloorObj getFloorObjSafe(Point2D point)
	{
		return (point.x >= 0 && point.x < 60 && point.y >= 0 && point.y < 50) ? mFloorObjTable[point.y, point.x] : null;
	}

	public FloorObj getFloorObjUnSafe(int index)
	{
		return mFloorObj[index];
	}
}
