/// <summary>
/// Integer rectangle with top-left corner x, y and size w, h. right and bottom are the last covered
/// cells, while the hit tests treat x + w and y + h as exclusive.
/// </summary>
public struct Rect2D
{
	public int x;
	public int y;
	public int w;
	public int h;

	public Rect2D(int _x = 0, int _y = 0, int _w = 0, int _h = 0)
	{
		x = _x;
		y = _y;
		w = _w;
		h = _h;
	}

	public Rect2D(Point2D center, int _w, int _h)
	{
		// A centre of (10,10) with width 5 gives x 8, covering 8 to 12.
		x = center.x - _w/2;
		y = center.y - _h/2;
		w = _w;
		h = _h;
	}

	public int left
	{
		get { return x; }
		// Keeps the right edge fixed: x 2, w 5 set to 4 gives w 3, so right stays 6.
		set { w = x+w-value; x = value; }
	}

	public int top
	{
		get { return y; }
		set { h = y+h-value; y = value; }
	}

	public int right
	{
		get { return x+w - 1; }
		set { w = value-x+1; }
	}

	public int bottom
	{
		get { return y+h - 1; }
		set { h = value-y+1; }
	}

	public int centerX
	{
		get { return w/2+x; }
	}

	public int centerY
	{
		get { return h/2+y; }
	}

	public bool isHit(Point2D point)
	{
		return (point.x >= x && point.x < (x+w) && point.y >= y && point.y < (y+h));
	}

	public bool isHit(Rect2D rect)
	{
		return (rect.x < (x+w) && (rect.x+rect.w) > x && rect.y < (y+h) && (rect.y+rect.h) > y);
	}

	public void translate(int _x, int _y)
	{
		x += _x;
		y += _y;
	}

	public override string ToString()
	{
		return "("+x+","+y+")-("+right+","+bottom+")";
	}

};
