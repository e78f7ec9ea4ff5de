/*
 * Holds an integer 2D grid coordinate as a mutable value type, with componentwise arithmetic and
 * value equality. It is built from a Unity Vector2 and turned into a Vector3 on the horizontal
 * plane.
 */
using UnityEngine;

public struct Point2D
{
	public int x;
	public int y;
	public Point2D(int _x = 0, int _y = 0)
	{
		this.x = _x;
		this.y = _y;
	}

	/// <summary>
	/// The int casts truncate toward zero, so (2.7, -2.7) becomes (2, -2).
	/// </summary>
	public Point2D(Vector2 vec)
	{
		this.x = (int)vec.x;
		this.y = (int)vec.y;
	}

	public void set(int _x, int _y)
	{
		this.x = _x;
		this.y = _y;
	}

	public Point2D offset(int _xoffset, int _yoffset)
	{
		return new Point2D(this.x + _xoffset, this.y + _yoffset);
	}

	public Point2D offset(ref Point2D offset)
	{
		return new Point2D(this.x + offset.x, this.y + offset.y);
	}

	public Point2D offset(Point2D offset)
	{
		return new Point2D(this.x + offset.x, this.y + offset.y);
	}

	/// <summary>
	/// Grid y goes to world z, with height 0, so (3,4) becomes (3, 0, 4).
	/// </summary>
	public Vector3 ToVec3()
	{
		return new Vector3((float)this.x, 0f, (float)this.y);
	}

	public Vector3 ToVec3(float ypos)
	{
		return new Vector3((float)this.x, ypos, (float)this.y);
	}

	public override string ToString()
	{
		return "(" + this.x + "," + this.y + ")";
	}

	public static Point2D operator +(Point2D r, Point2D l)
	{
		return new Point2D(r.x + l.x, r.y + l.y);
	}

	/// <summary>
	/// Adds d to both coordinates: (1,2) + 3 gives (4,5).
	/// </summary>
	public static Point2D operator +(Point2D r, int d)
	{
		return new Point2D(r.x + d, r.y + d);
	}

	public static Point2D operator -(Point2D r, Point2D l)
	{
		return new Point2D(r.x - l.x, r.y - l.y);
	}

	public static Point2D operator -(Point2D r, int d)
	{
		return new Point2D(r.x - d, r.y - d);
	}

	public static Point2D operator *(Point2D r, int d)
	{
		return new Point2D(r.x * d, r.y * d);
	}

	public static bool operator ==(Point2D r, Point2D l)
	{
		return r.x == l.x && r.y == l.y;
	}

	public static bool operator !=(Point2D r, Point2D l)
	{
		return !(r == l);
	}

	public override bool Equals(object obj)
	{
		if (obj == null || base.GetType() != obj.GetType())
		{
			return false;
		}
		Point2D other = (Point2D)obj;
		return other.x == this.x && other.y == this.y;
	}

	/// <summary>
	/// Int's GetHashCode returns the value itself, so the hash is x XOR y; (3,5) and (5,3) both
	/// give 6.
	/// </summary>
	public override int GetHashCode()
	{
		return this.x ^ this.y.GetHashCode();
	}
}
