/// <summary>
/// A pair of counters; + adds them field by field.
/// </summary>
public class intPoint
{
	public int x;
	public int y;

	public intPoint(int x, int y)
	{
		this.x = x;
		this.y = y;
	}

	public static intPoint operator +(intPoint a, intPoint b)
	{
		return new intPoint(a.x + b.x, a.y + b.y);
	}
}
