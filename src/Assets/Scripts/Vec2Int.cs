/*
 * Mutable pair of integer coordinates, copied by value as a struct.
 */
using UnityEngine;

public struct Vec2Int
{
	public int		x;
	public int		y;

	public Vec2Int( int in_x, int in_y ) {
		x = in_x;
		y = in_y;
	}
}
