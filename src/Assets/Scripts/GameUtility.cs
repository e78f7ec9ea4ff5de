/*
 * Grid direction helpers built around EDirec10: they convert between signed step pairs,
 * keypad-style numbers, angles and directions, turn or mirror a direction, and measure distances
 * between Point2D cells. The offset rotations take their angles from GetDegreeFromEDirec, so they
 * share its convention that Right is 0 degrees and Top is -90. The elemental checks treat a zero
 * element as empty.
 */
using UnityEngine;

public class GameUtil {
	/// <summary>
	/// Results follow a numeric keypad layout: 8 is up, 2 is down, 5 is no movement, 9 is up-right
	/// and 1 is down-left. Only the sign of h and v matters, so (3,-7) gives 3.
	/// </summary>
	public static int GetDirec10FromHV(int h, int v) {
		if (h == 0) {
			if (v > 0) {
				return 8;
			} else if (v < 0) {
				return 2;
			} else {
				return 5;
			}
		} else if (h > 0) {
			if (v == 0) {
				return 6;
			} else if (v > 0) {
				return 9;
			} else {
				return 3;
			}
		} else {
			if (v == 0) {
				return 4;
			} else if (v > 0) {
				return 7;
			} else {
				return 1;
			}
		}
	}
	/// <summary>
	/// Same sign-only mapping as GetDirec10FromHV, returning enum members. (0,0) gives Neutral.
	/// </summary>
	public static EDirec10 GetEDirec10FromHV( int h, int v ) {
		if ( h == 0 ) {
			if ( v > 0 ) {
				return EDirec10.Top;
			}
			else if ( v < 0 ) {
				return EDirec10.Bottom;
			}
			else {
				return EDirec10.Neutral;
			}
		}
		else if ( h > 0 ) {
			if ( v == 0 ) {
				return EDirec10.Right;
			}
			else if ( v > 0 ) {
				return EDirec10.TopRight;
			}
			else {
				return EDirec10.RightBottom;
			}
		}
		else {
			if ( v == 0 ) {
				return EDirec10.Left;
			}
			else if ( v > 0 ) {
				return EDirec10.TopLeft;
			}
			else {
				return EDirec10.LeftBottom;
			}
		}
	}
	/// <summary>
	/// A target counts as straight up, down, left or right only when one axis is at least twice the
	/// other. Otherwise it is the diagonal matching both signs.
	/// </summary>
	public static EDirec10 GetEDirec10ToTarget( Point2D from, Point2D to ) {
		if ( from == to ) {
			return EDirec10.Neutral;
		}
		int dx = to.x - from.x;
		int dy = to.y - from.y;
		// Example: from (0,0) to (1,3) gives dx=1, dy=3, ax=2. Since 3 >= 2 the result is Top. To
		// (2,3) gives ax=4 and ay=6, which fails all four straight tests, so the result is
		// TopRight.
		const int equal_rate = 2;
		int ax = Mathf.Abs(dx) * equal_rate;
		int ay = Mathf.Abs(dy) * equal_rate;
		if ( dy >= ax ) {
			return EDirec10.Top;
		}
		else if ( dy <= -ax ) {
			return EDirec10.Bottom;
		}
		else if ( dx >= ay ) {
			return EDirec10.Right;
		}
		else if ( dx <= -ay ) {
			return EDirec10.Left;
		}
		else {
			if ( dx > 0 && dy > 0 ) {
				return EDirec10.TopRight;
			}
			else if ( dx < 0 && dy > 0 ) {
				return EDirec10.TopLeft;
			}
			else if ( dx > 0 && dy < 0 ) {
				return EDirec10.RightBottom;
			}
			else if ( dx < 0 && dy < 0 ) {
				return EDirec10.LeftBottom;
			}
			else {
				return EDirec10.Neutral;
			}
		}
	}

	/// <summary>
	/// Neutral and any other value fall to default(Point2D), giving a zero step.
	/// </summary>
	public static Point2D GetHVFromEDirec( EDirec10 direc ) {
		switch ( direc ) {
		case EDirec10.Top:			return new Point2D(0,1);
		case EDirec10.TopRight:		return new Point2D(1,1);
		case EDirec10.TopLeft:		return new Point2D(-1,1);
		case EDirec10.Right:		return new Point2D(1,0);
		case EDirec10.Left:			return new Point2D(-1,0);
		case EDirec10.RightBottom:	return new Point2D(1,-1);
		case EDirec10.Bottom:		return new Point2D(0,-1);
		case EDirec10.LeftBottom:	return new Point2D(-1,-1);
		default:					return default(Point2D);
		}
	}

	/// <summary>
	/// Degrees for a rotation about the y axis, with Right at 0, Top at -90 and Bottom at 90.
	/// Neutral returns 0, the same as Right.
	/// </summary>
	public static float GetDegreeFromEDirec( EDirec10 direc ) {
		switch ( direc ) {
		case EDirec10.TopLeft:		return -135.0f;
		case EDirec10.Top:			return -90.0f;
		case EDirec10.TopRight:		return -45.0f;
		case EDirec10.Right:		return 0.0f;
		case EDirec10.RightBottom:	return 45.0f;
		case EDirec10.Bottom:		return 90.0f;
		case EDirec10.LeftBottom:	return 135.0f;
		case EDirec10.Left:			return 180.0f;
		default:					return 0.0f;
		}
	}

	/// <summary>
	/// Turns a quarter clockwise, and a diagonal snaps to the next straight direction clockwise.
	/// For example, TopRight becomes Right rather than RightBottom.
	/// </summary>
	public static EDirec10 TurnRight( EDirec10 direc ) {
		switch ( direc ) {
		case EDirec10.Top:			return EDirec10.Right;
		case EDirec10.TopRight:		return EDirec10.Right;
		case EDirec10.Right:		return EDirec10.Bottom;
		case EDirec10.RightBottom:	return EDirec10.Bottom;
		case EDirec10.Bottom:		return EDirec10.Left;
		case EDirec10.LeftBottom:	return EDirec10.Left;
		case EDirec10.Left:			return EDirec10.Top;
		case EDirec10.TopLeft:		return EDirec10.Top;
		default:					return EDirec10.Neutral;
		}
	}

	/// <summary>
	/// Mirror of TurnRight: counter-clockwise, with diagonals snapping to the next straight
	/// direction, so TopLeft becomes Left.
	/// </summary>
	public static EDirec10 TurnLeft( EDirec10 direc ) {
		switch ( direc ) {
		case EDirec10.Top:			return EDirec10.Left;
		case EDirec10.TopLeft:		return EDirec10.Left;
		case EDirec10.Left:			return EDirec10.Bottom;
		case EDirec10.LeftBottom:	return EDirec10.Bottom;
		case EDirec10.Bottom:		return EDirec10.Right;
		case EDirec10.RightBottom:	return EDirec10.Right;
		case EDirec10.Right:		return EDirec10.Top;
		case EDirec10.TopRight:		return EDirec10.Top;
		default:					return EDirec10.Neutral;
		}
	}

	/// <summary>
	/// One 45-degree clockwise step through all eight directions. Neutral stays Neutral.
	/// </summary>
	public static EDirec10 RotateRight( EDirec10 direc ) {
		switch ( direc ) {
		case EDirec10.Top:			return EDirec10.TopRight;
		case EDirec10.TopRight:		return EDirec10.Right;
		case EDirec10.Right:		return EDirec10.RightBottom;
		case EDirec10.RightBottom:	return EDirec10.Bottom;
		case EDirec10.Bottom:		return EDirec10.LeftBottom;
		case EDirec10.LeftBottom:	return EDirec10.Left;
		case EDirec10.Left:			return EDirec10.TopLeft;
		case EDirec10.TopLeft:		return EDirec10.Top;
		default:					return EDirec10.Neutral;
		}
	}

	public static EDirec10 RotateLeft( EDirec10 direc ) {
		switch ( direc ) {
		case EDirec10.Top:			return EDirec10.TopLeft;
		case EDirec10.TopLeft:		return EDirec10.Left;
		case EDirec10.Left:			return EDirec10.LeftBottom;
		case EDirec10.LeftBottom:	return EDirec10.Bottom;
		case EDirec10.Bottom:		return EDirec10.RightBottom;
		case EDirec10.RightBottom:	return EDirec10.Right;
		case EDirec10.Right:		return EDirec10.TopRight;
		case EDirec10.TopRight:		return EDirec10.Top;
		default:					return EDirec10.Neutral;
		}
	}

	/// <summary>
	/// Two 45-degree steps give a quarter turn that keeps diagonals diagonal, unlike TurnRight.
	/// </summary>
	public static EDirec10 RotateRightTwice( EDirec10 direc ) {
		return RotateRight(RotateRight(direc));
	}

	public static EDirec10 RotateLeftTwice( EDirec10 direc ) {
		return RotateLeft(RotateLeft(direc));
	}

	/// <summary>
	/// Opposite direction, a 180-degree flip.
	/// </summary>
	public static EDirec10 Reverse( EDirec10 direc ) {
		switch ( direc ) {
		case EDirec10.Top:			return EDirec10.Bottom;
		case EDirec10.TopLeft:		return EDirec10.RightBottom;
		case EDirec10.Left:			return EDirec10.Right;
		case EDirec10.LeftBottom:	return EDirec10.TopRight;
		case EDirec10.Bottom:		return EDirec10.Top;
		case EDirec10.RightBottom:	return EDirec10.TopLeft;
		case EDirec10.Right:		return EDirec10.Left;
		case EDirec10.TopRight:		return EDirec10.LeftBottom;
		default:					return EDirec10.Neutral;
		}
	}

	/// <summary>
	/// Mirrors left and right only, so Top and Bottom are unchanged.
	/// </summary>
	public static EDirec10 ReverseHorizontal( EDirec10 direc ) {
		switch ( direc ) {
		case EDirec10.Top:			return EDirec10.Top;
		case EDirec10.TopLeft:		return EDirec10.TopRight;
		case EDirec10.Left:			return EDirec10.Right;
		case EDirec10.LeftBottom:	return EDirec10.RightBottom;
		case EDirec10.Bottom:		return EDirec10.Bottom;
		case EDirec10.RightBottom:	return EDirec10.LeftBottom;
		case EDirec10.Right:		return EDirec10.Left;
		case EDirec10.TopRight:		return EDirec10.TopLeft;
		default:					return EDirec10.Neutral;
		}
	}

	public static EDirec10 GetRandomDirec( bool allow_skew = false ) {
		var dirs = allow_skew ? new EDirec10[] { 
			EDirec10.Top , EDirec10.TopLeft , EDirec10.Left , EDirec10.LeftBottom , 
			EDirec10.Bottom , EDirec10.RightBottom , EDirec10.Right , EDirec10.TopRight } 
			: new EDirec10[] { EDirec10.Top , EDirec10.Left , EDirec10.Right , EDirec10.Bottom };
		// The integer Random.Range excludes its upper bound, so each listed direction is equally
		// likely.
		return dirs[Random.Range(0,dirs.Length)];
	}

	// roate vector by y axis
	public static Vector3 RotateOffset( Vector3 offset , EDirec10 direc ) {
		// z is set aside so that only x and y are rotated about y. The rotated z is then
		// overwritten by the original. Example: with Left (180 degrees), (1,2,5) becomes about
		// (-1,2,5).
		float tmp = offset.z;
		offset.z = 0.0f;
		offset = Quaternion.Euler(0,GameUtil.GetDegreeFromEDirec(direc),0) * offset;
		offset.z = tmp;
		return offset;
	}

	/// <summary>
	/// Like RotateOffset, but the original z is added to the z that the rotation produced instead
	/// of replacing it.
	/// </summary>
	public static Vector3 RotateOffsetAddDepth( Vector3 offset , EDirec10 direc ) {
		float tmp = offset.z;
		offset.z = 0.0f;
		offset = Quaternion.Euler(0,GameUtil.GetDegreeFromEDirec(direc),0) * offset;
		offset.z += tmp;
		return offset;
	}

	public static bool isLeft( EDirec10 direc ) {
		return direc == EDirec10.Left || direc == EDirec10.TopLeft || direc == EDirec10.LeftBottom;
	}

	/// <summary>
	/// True only for the four diagonals. Neutral counts as none of left, skew or top.
	/// </summary>
	public static bool isSkew( EDirec10 direc ) {
		return direc == EDirec10.TopRight || direc == EDirec10.TopLeft || direc == EDirec10.RightBottom || direc == EDirec10.LeftBottom;
	}

	public static bool isTop( EDirec10 direc ) {
		return direc == EDirec10.TopRight || direc == EDirec10.Top || direc == EDirec10.TopLeft;
	}

	/// <summary>
	/// Steps without diagonal moves: (0,0) to (3,1) is 4.
	/// </summary>
	public static int GetDistance( Point2D from , Point2D to ) {
		return Mathf.Abs(from.x - to.x) + Mathf.Abs(from.y - to.y);
	}

	public static int GetDistanceSkew( Point2D from , Point2D to ) {
		// Diagonal steps cost 1, so (0,0) to (3,1) is 3.
		return Mathf.Max( Mathf.Abs(from.x - to.x) , Mathf.Abs(from.y - to.y) );
	}

	/// <summary>
	/// Unit step toward the target on each axis: (0,0) to (5,-2) gives (1,-1), and the same cell
	/// gives (0,0).
	/// </summary>
	public static Point2D GetHVtoTarget( Point2D from , Point2D to ) {
		int x = to.x - from.x;
		int y = to.y - from.y;
		return new Point2D( x < 0 ? -1 : ( x > 0 ? 1 : 0 ) , y < 0 ? -1 : ( y > 0 ? 1 : 0 ) );
	}

	/// <summary>
	/// Square neighbourhood, diagonals included. The same cell also counts as a neighbour.
	/// </summary>
	public static bool IsNeighbor( Point2D from , Point2D to, int distance = 1 ) {
		return Mathf.Abs(from.x - to.x) <= distance && Mathf.Abs(from.y - to.y) <= distance ;
	}

	public static bool isSameElemental( EElemental base_element, EElemental e0, EElemental e1 ) {
		// A zero e0 or e1 never matches, even when base_element is also zero.
		if ( e0 != 0 && base_element == e0 ) {
			return true;
		}
		if ( e1 != 0 && base_element == e1 ) {
			return true;
		}
		return false;
	}

	public static bool isSameBasicElemental( EElemental base_element, EElemental e0, EElemental e1 ) {
		// Compares after reducing every element through MagicGenerator.GetBasicElemental. Zero e0
		// and e1 are still skipped.
		EBasicElemental base_basic = MagicGenerator.GetBasicElemental(base_element);
		if ( e0 != 0 && base_basic == MagicGenerator.GetBasicElemental(e0) ) {
			return true;
		}
		if ( e1 != 0 && base_basic == MagicGenerator.GetBasicElemental(e1) ) {
			return true;
		}
		return false;
	}
}
