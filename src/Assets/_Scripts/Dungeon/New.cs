using UnityEngine;

// フロアの地形生成
public class DungeonCreator
{
    public void createFloor(out FloorData data, int floor, EFloorType type, int seed = 0)
    { throw new System.NotImplementedException(); }

    public void createBig1Floor(FloorData data)
    { throw new System.NotImplementedException(); }

    public void createBig4Floor(FloorData data)
    { throw new System.NotImplementedException(); }

    public void createBossFloor(FloorData data)
    { throw new System.NotImplementedException(); }

    public void createBossFloorTypeB(FloorData data)
    { throw new System.NotImplementedException(); }

    public void createBossFloorTypeC(FloorData data)
    { throw new System.NotImplementedException(); }

    public void createBossFloorTypeD(FloorData data)
    { throw new System.NotImplementedException(); }

    public void createVillageFloor(FloorData data)
    { throw new System.NotImplementedException(); }

    public void createEventFloor00(FloorData data)
    { throw new System.NotImplementedException(); }

    public void setupCellID(ref FloorData data)
    { throw new System.NotImplementedException(); }

    public void createDungeonPieces(ref FloorData data, Transform root, DungeonResource resource)
    { throw new System.NotImplementedException(); }

    public bool checkFloorThrough(FloorData data, Point2D pos, Rect2D room, Rect2D entrance)
    { throw new System.NotImplementedException(); }
}
