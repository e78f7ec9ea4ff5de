/*
 * Per-run dungeon counters; the constructor starts floor and turn at 1 and the tallies at 0.
 */
using UnityEngine;

public struct DungeonParam
{
	public int dungeon_id;
	public int floor;
	public int turn;
	public int defeated_enemy;
	public int used_magic;
	public int used_item;

	public DungeonParam(int _dungeon_id)
	{
		dungeon_id 			= _dungeon_id;
		defeated_enemy 		= used_magic = used_item = 0;
		// default(DungeonParam) skips this constructor and leaves floor and turn at 0.
		floor = turn		= 1;
	}
}
