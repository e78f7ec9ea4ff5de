/*
 * Stores one dungeon floor's layout: a 60-column by 50-row grid of cell types and of cell IDs, the
 * room and entrance rectangles, and the exit and non-exit points. Both grids are indexed [y, x]
 * internally, while every accessor takes (x, y). The floor type set in the constructor decides the
 * theme, the path width and the category checks. The fill and set methods write the grids, addRoom
 * registers rooms, and findRoomID then maps a point to a room index.
 */
using UnityEngine;
using System.Collections.Generic;

public class FloorData
{
	public FloorData(int floor_num, EFloorType floor_type = EFloorType.DayCity)
	{
		mFloorNum = floor_num;
		mFloorType = floor_type;
		// School and lake floors use one-cell-wide paths; every other type keeps the default width
		// of 2.
		if(isSchool() || isLake()){
			mPathWidth = 1;
		}
	}
	/* Variables */
	private EFloorType mFloorType = EFloorType.DayCity;
	private int mFloorNum = -1;
	private int mPathWidth = 2;
	private List<Rect2D> mRooms = new List<Rect2D>();
	private List<Rect2D> mEntrances = new List<Rect2D>();
	private Point2D mExit = new Point2D();
	private Point2D mNonExit = new Point2D();
	private ECellType[,] mCellTypeArray = new ECellType[50,60];
	private ECellID[,] mCellIDArray = new ECellID[50,60];
	/* Getter/Setter */
	public EFloorTheme getFloorTheme()
	{
		// The checks run in the order school, unknown, lake, so a type that matches more than one
		// takes the first match. Anything else is City.
		return isSchool() ?
			EFloorTheme.School :
			(isUnknown() ?
				EFloorTheme.Unknown :
				(isLake() ?
					EFloorTheme.Lake :
					EFloorTheme.City));
	}
	public EFloorType getFloorType()
	{
		return mFloorType;
	}
	public bool isSchool()
	{
		return mFloorType >= EFloorType.DayTown && mFloorType <= EFloorType.NightTown;
	}
	public bool isUnknown()
	{
		return mFloorType == EFloorType.UnknownFloor || mFloorType == EFloorType.Big4Floor || mFloorType == EFloorType.Big1Floor;
	}
	public bool isBigRoom()
	{
		return mFloorType >= EFloorType.Big1Floor && mFloorType <= EFloorType.BigLvMaxFloor;
	}
	public bool isLake()
	{
		// Relies on the enum order: WaterFloor, the two values after it, and BossFloorW count as
		// lake floors.
		return (mFloorType >= EFloorType.WaterFloor && mFloorType <= EFloorType.WaterFloor + 2) || mFloorType == EFloorType.BossFloorW;
	}
	public int getFloorNum()
	{
		return mFloorNum;
	}
	public int getPathWidth()
	{
		return mPathWidth;
	}
	public ECellType getCellType(int x, int y)
	{
		return mCellTypeArray[y, x];
	}
	public ECellType getCellTypeUnSafe(int x, int y)
	{
		return mCellTypeArray[y, x];
	}
	public ECellType getCellTypeNWall(int x, int y)
	{
		// Cells outside the grid read as Wall, so neighbour checks at the border need no separate
		// bounds test.
		if(isOutArea(x, y)){
			return ECellType.Wall;
		}
		return mCellTypeArray[y, x];
	}
	public ECellID getCellID(int x, int y)
	{
		return mCellIDArray[y, x];
	}
	public ECellID getCellIDUnSafe(int x, int y)
	{
		return mCellIDArray[y, x];
	}
	public bool isRoom(int x, int y)
	{
		return mCellTypeArray[y, x] == ECellType.RoomFloor;
	}
	/// <summary>
	/// Columns run 0 to 59 and rows 0 to 49. For example, (60, 0) and (0, 50) are both outside.
	/// </summary>
	public static bool isOutArea(int x, int y)
	{
		return (x < 0 || y < 0 || x >= 60 || y >= 50);
	}
	public void setCellType(ECellType type, int x, int y)
	{
		mCellTypeArray[y, x] = type;
	}
	public void setCellID(ECellID id, int x, int y)
	{
		mCellIDArray[y, x] = id;
	}
	public void fillType(ECellType type)
	{
		fillType(type, 0, 0, 60 - 1, 50 - 1);
	}
	/// <summary>
	/// Both end coordinates are inclusive, so the overload without a range passes (0, 0, 59, 49)
	/// and covers the whole grid. No bounds check is done.
	/// </summary>
	public void fillType(ECellType type, int begin_x, int begin_y, int end_x, int end_y)
	{
		for(int i = begin_y; i <= end_y; i++){
			for(int j = begin_x; j <= end_x; j++){
				setCellType(type, j, i);
			}
		}
	}
	public void fillTypeExcept(ECellType type, ECellType exception, int begin_x, int begin_y, int end_x, int end_y)
	{
		for(int i = begin_y; i <= end_y; i++){
			for(int j = begin_x; j <= end_x; j++){
				// Cells that already hold the exception type are left as they are.
				if(getCellType(j, i) != exception)
				{
					setCellType(type, j, i);
				}
			}
		}
	}
	public void fillID(ECellID id)
	{
		fillID(id, 0, 0, 60 - 1, 50 - 1);
	}
	public void fillID(ECellID id, int begin_x, int begin_y, int end_x, int end_y)
	{
		for(int i = begin_y; i <= end_y; i++){
			for(int j = begin_x; j <= end_x; j++){
				setCellID(id, j, i);
			}
		}
	}
	public void setExit(Point2D pos)
	{
		mExit = pos;
	}
	public Point2D getExit()
	{
		return mExit;
	}
	public void setNonExit(Point2D pos)
	{
		mNonExit = pos;
	}
	public Point2D getNonExit()
	{
		return mNonExit;
	}
	public void addRoom(ref Rect2D room, ref Rect2D entrance)
	{
		// Room and entrance are appended together, so index i in either list refers to the same
		// room.
		mRooms.Add(room);
		mEntrances.Add(entrance);
	}
	public int getRoomLength()
	{
		return mRooms.Count;
	}
	public Rect2D getRoomUnSafe(int id)
	{
		return mRooms[id];
	}
	public Rect2D getEntranceUnSafe(int id)
	{
		return mEntrances[id];
	}
	public bool isHitRoomUnSafe(ref Point2D point, int id)
	{
		return mRooms[id].isHit(point);
	}
	public int findRoomID(Point2D pos)
	{
		// Returns the index of the first room, in insertion order, whose rectangle contains pos,
		// or -1 when none does.
		int length = getRoomLength();
		for(int i = 0; i < length; ++i)
		{
			if(isHitRoomUnSafe(ref pos, i))
			{
				return i;
			}
		}
		return -1;
	}
}
