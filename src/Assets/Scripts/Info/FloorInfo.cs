/*
 * Plain field record per dungeon and floor: enemy ID lists, item group, floor type and numeric
 * settings.
 */
using System.Collections.Generic;

public class FloorInfo
{
	public int DungeonID							= 0;
	public int Floor								= 0;
	/// <summary>
	/// All three enemy lists start null, so readers must check before iterating.
	/// </summary>
	public List<EEnemyID> MainEnemy					= null;
	public List<EEnemyID> RareEnemy					= null;
	public List<EEnemyID> FearEnemy					= null;
	public int ItemGroupID							= 0;
	public EFloorType FloorType						= default(EFloorType);
	public float Attrition							= 0.0f;
	public int EnemyNum								= 0;
}
