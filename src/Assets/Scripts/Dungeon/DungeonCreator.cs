using UnityEngine;
using System.Collections.Generic;

// フロアの地形生成
public class DungeonCreator
{
    private const int cWidth = 60;
    private const int cHeight = 50;
    private const int cSectorX = 3;         // 区画の横の数
    private const int cSectorY = 3;         // 区画の縦の数
    private const int cRoomMin = 4;         // 部屋の最小幅
    private const int cRoomOdds = 75;       // 区画に部屋を置く確率(それ以外は通路の合流点)
    private const int cExtraPathOdds = 40;  // 余分な通路を通す確率

    /// <summary>
    /// 部屋と通路のフロアを生成する(seed が 0 以外なら毎回同じフロア)
    /// </summary>
    public void createFloor(out FloorData data, int floor, EFloorType type, int seed = 0)
    {
        if (seed != 0)
        {
            // A nonzero seed reseeds Unity's global generator, so every later Random call in the
            // game continues from that state, not just this floor.
            Random.InitState(seed);
        }
        data = new FloorData(floor, type);
        data.fillType(getOuterType(data));

        // 区画ごとに部屋か合流点を置く
        int num = cSectorX * cSectorY;
        Rect2D[] area = new Rect2D[num];
        bool[] is_room = new bool[num];
        int must0 = Random.Range(0, num);
        // Range(1, num) yields 1..8, so must1 is never the same sector as must0 and every floor
        // has at least two room sectors. For example, must0 = 7 with an offset of 5 gives must1 =
        // 12 % 9 = 3.
        int must1 = (must0 + Random.Range(1, num)) % num;
        for (int i = 0; i < num; ++i)
        {
            Rect2D sector = getSector(i);
            is_room[i] = (i == must0 || i == must1 || Util.ODDS100(cRoomOdds));
            if (is_room[i])
            {
                // 隣の区画の部屋との間に壁が1マスは残るように、区画の左端と北端を空ける
                int left = sector.left + 1, top = Mathf.Max(sector.top, 1);
                int right = Mathf.Min(sector.right, cWidth - 2), bottom = sector.bottom - 1;
                int w = Random.Range(cRoomMin, right - left);
                int h = Random.Range(cRoomMin, bottom - top);
                area[i] = new Rect2D(Random.Range(left, right - w + 2), Random.Range(top, bottom - h + 2), w, h);
                data.fillType(ECellType.RoomFloor, area[i].left, area[i].top, area[i].right, area[i].bottom);
            }
            else
            {
                area[i] = new Rect2D(Random.Range(sector.left + 2, sector.right - 2), Random.Range(sector.top + 2, sector.bottom - 2), 1, 1);
            }
        }

        // 全ての区画がつながるように木を作り、いくつか余分な通路を足す
        bool[] visited = new bool[num];
        List<int> stack = new List<int>();
        // This is a randomised depth-first walk over the 3x3 sector grid. Each step links the top
        // sector to one unvisited neighbour, so the links form a spanning tree and every room and
        // junction is reachable before extra paths are added.
        stack.Add(Random.Range(0, num));
        visited[stack[0]] = true;
        while (stack.Count > 0)
        {
            int cur = stack[stack.Count - 1];
            List<int> next = new List<int>();
            foreach (int n in getNeighborSectors(cur))
            {
                if (!visited[n]) { next.Add(n); }
            }
            if (next.Count == 0)
            {
                stack.RemoveAt(stack.Count - 1);
                continue;
            }
            int to = next[Random.Range(0, next.Count)];
            connect(data, area, is_room, cur, to);
            visited[to] = true;
            stack.Add(to);
        }
        for (int i = 0; i < num; ++i)
        {
            // The column check stops the right-hand link from wrapping onto the next row. Each
            // sector may gain a link to its right and lower neighbours, which adds loops to the
            // tree.
            if (i % cSectorX < cSectorX - 1 && Util.ODDS100(cExtraPathOdds)) { connect(data, area, is_room, i, i + 1); }
            if (i / cSectorX < cSectorY - 1 && Util.ODDS100(cExtraPathOdds)) { connect(data, area, is_room, i, i + cSectorX); }
        }

        for (int i = 0; i < num; ++i)
        {
            if (is_room[i])
            {
                addRoom(data, area[i]);
            }
        }
        setRandomExit(data);
        setupCellID(ref data);
    }

    /// <summary>
    /// 大部屋(川渡りの森)
    /// </summary>
    public void createBig1Floor(FloorData data)
    {
        data.fillType(ECellType.Wall);
        Rect2D room = new Rect2D(2, 2, cWidth - 4, cHeight - 4);
        data.fillType(ECellType.RoomFloor, room.left, room.top, room.right, room.bottom);

        // 縦に川を流し、橋を二本かける
        int river = Random.Range(20, 38);
        data.fillType(ECellType.Water, river, room.top, river + 2, room.bottom);
        for (int i = 0; i < 2; ++i)
        {
            // Bridge rows come from separate bands, top+2..top+19 and top+24..top+41 (4..21 and
            // 26..43 with top = 2), so the two bridges never overlap. They are painted after the
            // water, so they replace it.
            int bridge = Random.Range(room.top + 2 + i * 22, room.top + 20 + i * 22);
            data.fillType(ECellType.PathFloor, river, bridge, river + 2, bridge + 1);
        }
        addRoom(data, room);
        setRandomExit(data);
        setupCellID(ref data);
    }

    /// <summary>
    /// 大部屋4つ
    /// </summary>
    public void createBig4Floor(FloorData data)
    {
        data.fillType(getOuterType(data));
        Rect2D[] rooms = new Rect2D[4];
        bool[] is_room = { true, true, true, true };
        for (int i = 0; i < 4; ++i)
        {
            // x0 is 0 or 30 and y0 is 0 or 25, so each room stays inside its own 30x25 quadrant
            // with at least a two-cell margin.
            int x0 = (i % 2) * cWidth / 2, y0 = (i / 2) * cHeight / 2;
            int w = Random.Range(18, 25), h = Random.Range(14, 20);
            rooms[i] = new Rect2D(Random.Range(x0 + 2, x0 + cWidth / 2 - w - 1), Random.Range(y0 + 2, y0 + cHeight / 2 - h - 1), w, h);
            data.fillType(ECellType.RoomFloor, rooms[i].left, rooms[i].top, rooms[i].right, rooms[i].bottom);
        }
        // The links 0-1, 2-3, 0-2 and 1-3 form a ring, so every room has two paths. Each pair
        // already has the lower index first, as connectRooms expects.
        connectRooms(data, rooms, is_room, 0, 1);
        connectRooms(data, rooms, is_room, 2, 3);
        connectRooms(data, rooms, is_room, 0, 2);
        connectRooms(data, rooms, is_room, 1, 3);
        foreach (Rect2D r in rooms)
        {
            addRoom(data, r);
        }
        setRandomExit(data);
        setupCellID(ref data);
    }

    /// <summary>
    /// ボスフロア(標準): アカリ(8,7) ボス(8,11)
    /// </summary>
    public void createBossFloor(FloorData data)
    {
        createArena(data, new Rect2D(3, 3, 11, 12), ECellType.Wall);
    }

    /// <summary>
    /// 炎ボス: アカリ(4,2) ボス(4,5)
    /// </summary>
    public void createBossFloorTypeB(FloorData data)
    {
        createArena(data, new Rect2D(1, 1, 7, 7), ECellType.Wall);
    }

    /// <summary>
    /// 闇ボス: アカリ(3,5) ボス(3,8)
    /// </summary>
    public void createBossFloorTypeC(FloorData data)
    {
        createArena(data, new Rect2D(1, 1, 5, 10), ECellType.Wall);
    }

    /// <summary>
    /// 風ボス(池): アカリ(4,4) ボス(7,4)
    /// </summary>
    public void createBossFloorTypeD(FloorData data)
    {
        createArena(data, new Rect2D(1, 1, 9, 7), ECellType.Water);
    }

    /// <summary>
    /// 村: 入口(8,2) 出口(8,1)、人の立つマスは壁
    /// </summary>
    public void createVillageFloor(FloorData data)
    {
        createArena(data, new Rect2D(6, 1, 8, 8), ECellType.Wall);
        data.fillType(ECellType.Wall, 11, 8, 13, 8);
        data.fillType(ECellType.Wall, 12, 7, 13, 7);
        data.setExit(new Point2D(8, 1));
    }

    /// <summary>
    /// イベントフロア: 左の部屋に友達とアイテム、通路の右端にアカリ(57,12)
    /// </summary>
    public void createEventFloor00(FloorData data)
    {
        data.fillType(ECellType.Wall);
        Rect2D left = new Rect2D(7, 7, 11, 11);
        Rect2D right = new Rect2D(53, 10, 6, 5);
        data.fillType(ECellType.RoomFloor, left.left, left.top, left.right, left.bottom);
        data.fillType(ECellType.RoomFloor, right.left, right.top, right.right, right.bottom);
        // Both ends of the corridor are marked Entrance, so each room's entrance ring contains a
        // door cell.
        data.fillType(ECellType.PathFloor, left.right + 1, 12, right.left - 1, 12);
        data.setCellType(ECellType.Entrance, left.right + 1, 12);
        data.setCellType(ECellType.Entrance, right.left - 1, 12);
        addRoom(data, left);
        addRoom(data, right);
        data.setExit(new Point2D(8, 16));
        setupCellID(ref data);
    }

    /// <summary>
    /// 地形から各マスのチップを決める
    /// </summary>
    public void setupCellID(ref FloorData data)
    {
        // Each theme owns a block of ThemeSize IDs, and every cell's base ID is offset into the
        // block for the floor's theme.
        int theme = (int)data.getFloorTheme() * (int)ECellID.ThemeSize;
        for (int y = 0; y < cHeight; ++y)
        {
            for (int x = 0; x < cWidth; ++x)
            {
                ECellID id;
                switch (data.getCellType(x, y))
                {
                    case ECellType.RoomFloor: id = ECellID.Floor; break;
                    case ECellType.PathFloor: id = ECellID.Path; break;
                    case ECellType.Entrance: id = ECellID.Entrance; break;
                    case ECellType.Water: id = ECellID.Water; break;
                    // Types not listed above get a wall shape chosen from their walkable
                    // neighbours, so this must run after every terrain edit.
                    default: id = ECellID.Wall0 + (int)getWallDirec(data, x, y); break;
                }
                data.setCellID((ECellID)(theme + (int)id), x, y);
            }
        }
    }

    /// <summary>
    /// 1マスに1つ地形チップを置く
    /// </summary>
    public void createDungeonPieces(ref FloorData data, Transform root, DungeonResource resource)
    {
        for (int y = 0; y < cHeight; ++y)
        {
            for (int x = 0; x < cWidth; ++x)
            {
                GameObject piece;
                resource.createPiece(data.getCellID(x, y), root, out piece);
                piece.transform.position = new Vector3(x, 0.0f, y);
            }
        }
    }

    /// <summary>
    /// 開始地点の部屋に出入口があり、そこから出口まで歩いて行けるか
    /// </summary>
    public bool checkFloorThrough(FloorData data, Point2D pos, Rect2D room, Rect2D entrance)
    {
        if (!room.isHit(pos) || !isWalkable(data, pos.x, pos.y))
        {
            return false;
        }
        bool has_entrance = false;
        for (int y = entrance.top; y <= entrance.bottom; ++y)
        {
            for (int x = entrance.left; x <= entrance.right; ++x)
            {
                // The entrance ring reaches one cell past the room and can leave the grid, so
                // cells outside the area are skipped.
                if (!FloorData.isOutArea(x, y) && data.getCellType(x, y) == ECellType.Entrance)
                {
                    has_entrance = true;
                }
            }
        }
        if (!has_entrance)
        {
            return false;
        }

        // 開始地点から塗りつぶして出口に届くか
        bool[,] reached = new bool[cHeight, cWidth];
        Queue<Point2D> queue = new Queue<Point2D>();
        queue.Enqueue(pos);
        reached[pos.y, pos.x] = true;
        while (queue.Count > 0)
        {
            Point2D p = queue.Dequeue();
            if (p == data.getExit())
            {
                return true;
            }
            for (int d = 0; d < 4; ++d)
            {
                Point2D n = p.offset(d == 0 ? 1 : (d == 1 ? -1 : 0), d == 2 ? 1 : (d == 3 ? -1 : 0));
                // This is a breadth-first fill over four neighbours. isWalkable is tested before
                // reached is indexed, so blocked neighbours never touch the array.
                if (isWalkable(data, n.x, n.y) && !reached[n.y, n.x])
                {
                    reached[n.y, n.x] = true;
                    queue.Enqueue(n);
                }
            }
        }
        return false;
    }

    private static bool isWalkable(FloorData data, int x, int y)
    {
        // Walkability rests on ECellType order: every type below Wall is walkable, while Wall and
        // everything after it, including Water, is not.
        return (int)data.getCellTypeNWall(x, y) < (int)ECellType.Wall;
    }

    // 池のフロアは外側が水
    private static ECellType getOuterType(FloorData data)
    {
        return data.isLake() ? ECellType.Water : ECellType.Wall;
    }

    private static Rect2D getSector(int index)
    {
        int sx = index % cSectorX, sy = index / cSectorX;
        int x0 = sx * cWidth / cSectorX, y0 = sy * cHeight / cSectorY;
        return new Rect2D(x0, y0, (sx + 1) * cWidth / cSectorX - x0, (sy + 1) * cHeight / cSectorY - y0);
    }

    private static List<int> getNeighborSectors(int index)
    {
        List<int> ret = new List<int>();
        int sx = index % cSectorX, sy = index / cSectorX;
        if (sx > 0) { ret.Add(index - 1); }
        if (sx < cSectorX - 1) { ret.Add(index + 1); }
        if (sy > 0) { ret.Add(index - cSectorX); }
        if (sy < cSectorY - 1) { ret.Add(index + cSectorX); }
        return ret;
    }

    private void connect(FloorData data, Rect2D[] area, bool[] is_room, int a, int b)
    {
        // Putting the lower index first makes b the sector to the right or further along y, which
        // connectRooms needs to pick the facing edges.
        if (a > b) { int t = a; a = b; b = t; }
        connectRooms(data, area, is_room, a, b);
    }

    // a の右か上に b がある時に、向かい合う辺から通路を通す
    private void connectRooms(FloorData data, Rect2D[] area, bool[] is_room, int a, int b)
    {
        Rect2D ra = area[a], rb = area[b];
        int width = data.getPathWidth();
        // Sectors joined by index + 1 lie in the next column, so b starts past a's right edge.
        // Pairs joined by index + cSectorX take the else branch.
        bool horizontal = rb.left > ra.right;
        Point2D from, to;
        if (horizontal)
        {
            // The door row is drawn so the whole width-wide door fits along the room's side. Range
            // excludes its max, so the highest start is bottom - width + 1. A junction uses its
            // single cell instead.
            from = is_room[a] ? new Point2D(ra.right + 1, Random.Range(ra.top, ra.bottom - width + 2)) : new Point2D(ra.x, ra.y);
            to = is_room[b] ? new Point2D(rb.left - 1, Random.Range(rb.top, rb.bottom - width + 2)) : new Point2D(rb.x, rb.y);
            // The bend column lies between the two doors. The cap at to.x - width + 1 keeps the
            // bend leg, which widens toward larger x, from passing the destination door. With
            // from.x = 15, to.x = 24 and width 2, mid is drawn from 15..23.
            int mid = Random.Range(Mathf.Min(from.x, to.x - width + 1), Mathf.Max(from.x, to.x - width + 1) + 1);
            carve(data, from.x, from.y, mid, from.y, width);
            carve(data, mid, from.y, mid, to.y, width);
            carve(data, mid, to.y, to.x, to.y, width);
        }
        else
        {
            from = is_room[a] ? new Point2D(Random.Range(ra.left, ra.right - width + 2), ra.bottom + 1) : new Point2D(ra.x, ra.y);
            to = is_room[b] ? new Point2D(Random.Range(rb.left, rb.right - width + 2), rb.top - 1) : new Point2D(rb.x, rb.y);
            int mid = Random.Range(Mathf.Min(from.y, to.y - width + 1), Mathf.Max(from.y, to.y - width + 1) + 1);
            carve(data, from.x, from.y, from.x, mid, width);
            carve(data, from.x, mid, to.x, mid, width);
            carve(data, to.x, mid, to.x, to.y, width);
        }
        markEntrance(data, from, is_room[a], horizontal, width);
        markEntrance(data, to, is_room[b], horizontal, width);
    }

    // 2点間をまっすぐ掘る(幅は右か上に広げる)
    private static void carve(FloorData data, int x0, int y0, int x1, int y1, int width)
    {
        for (int y = Mathf.Min(y0, y1); y <= Mathf.Max(y0, y1) + width - 1; ++y)
        {
            for (int x = Mathf.Min(x0, x1); x <= Mathf.Max(x0, x1) + width - 1; ++x)
            {
                // Only cells at or above Wall in ECellType order (walls and water) become path, so
                // room floors and door cells stay as they are. The outermost ring of the grid is
                // never dug.
                if (x > 0 && y > 0 && x < cWidth - 1 && y < cHeight - 1 && (int)data.getCellType(x, y) >= (int)ECellType.Wall)
                {
                    data.setCellType(ECellType.PathFloor, x, y);
                }
            }
        }
    }

    private static void markEntrance(FloorData data, Point2D door, bool is_room, bool horizontal, int width)
    {
        if (!is_room)
        {
            return;
        }
        for (int i = 0; i < width; ++i)
        {
            data.setCellType(ECellType.Entrance, door.x + (horizontal ? 0 : i), door.y + (horizontal ? i : 0));
        }
    }

    private static void addRoom(FloorData data, Rect2D room)
    {
        // The entrance rectangle is the room grown by one cell on every side, the ring where
        // markEntrance puts door cells. A room at x=10, y=5, w=6, h=4 gives x=9, y=4, w=8, h=6.
        Rect2D entrance = new Rect2D(room.x - 1, room.y - 1, room.w + 2, room.h + 2);
        data.addRoom(ref room, ref entrance);
    }

    // 部屋の床で、上のマスも床の所に出口を置く
    private static void setRandomExit(FloorData data)
    {
        Rect2D room = data.getRoomUnSafe(Random.Range(0, data.getRoomLength()));
        for (int n = 0; n < 200; ++n)
        {
            // y is drawn below room.bottom so that y + 1 stays inside the room, because the exit
            // needs floor on both cells. After 200 misses, the room's left/top corner is used
            // without the check.
            int x = Random.Range(room.left, room.right + 1), y = Random.Range(room.top, room.bottom);
            if (data.isRoom(x, y) && data.isRoom(x, y + 1))
            {
                data.setExit(new Point2D(x, y));
                return;
            }
        }
        data.setExit(new Point2D(room.left, room.top));
    }

    private static void createArena(FloorData data, Rect2D room, ECellType outer)
    {
        data.fillType(outer);
        data.fillType(ECellType.RoomFloor, room.left, room.top, room.right, room.bottom);
        addRoom(data, room);
    }

    // 周りの床の向きから壁の形を決める
    private static EWallDirec getWallDirec(FloorData data, int x, int y)
    {
        // y + 1 counts as up. For border cells, these neighbour coordinates can fall outside the
        // grid.
        bool up = isWalkable(data, x, y + 1), down = isWalkable(data, x, y - 1);
        bool left = isWalkable(data, x - 1, y), right = isWalkable(data, x + 1, y);
        int sides = (up ? 1 : 0) + (down ? 1 : 0) + (left ? 1 : 0) + (right ? 1 : 0);
        if (sides >= 3) { return EWallDirec.Wall0; }
        if (up && down) { return EWallDirec.WallH5; }
        if (left && right) { return EWallDirec.WallV5; }
        if (up) { return left ? EWallDirec.Wall7 : (right ? EWallDirec.Wall9 : EWallDirec.Wall8); }
        if (down) { return left ? EWallDirec.Wall1 : (right ? EWallDirec.Wall3 : EWallDirec.Wall2); }
        if (left) { return EWallDirec.Wall4; }
        if (right) { return EWallDirec.Wall6; }
        // A wall with no open side takes its corner shape from an open diagonal. A wall enclosed
        // on all eight sides is Wall5.
        if (isWalkable(data, x - 1, y + 1)) { return EWallDirec.Wall7; }
        if (isWalkable(data, x + 1, y + 1)) { return EWallDirec.Wall9; }
        if (isWalkable(data, x - 1, y - 1)) { return EWallDirec.Wall1; }
        if (isWalkable(data, x + 1, y - 1)) { return EWallDirec.Wall3; }
        return EWallDirec.Wall5;
    }
}
