/// <summary>
/// Answers whether a grid cell, or every cell of a grid rect, passes one rule, such as "plane" or
/// "walkable" in IngameTileMap.
/// </summary>
public class IngameCellMatcher
{
	public delegate bool CellRule(ref Vector2I gridPos);

	readonly CellRule rule;

	public IngameCellMatcher(CellRule _rule)
	{
		rule = _rule;
	}

	public bool IsMatch(ref Vector2I gridPos)
	{
		return rule(ref gridPos);
	}

	public bool IsMatch(Vector2I gridPos)
	{
		return rule(ref gridPos);
	}

	/// <summary>
	/// True only when every cell of the rect matches. An empty rect matches.
	/// </summary>
	public bool IsMatch(ref RectI gridRect)
	{
		for (int y = gridRect.y, ye = gridRect.y + gridRect.height; y < ye; ++y)
		{
			for (int x = gridRect.x, xe = gridRect.x + gridRect.width; x < xe; ++x)
			{
				var pos = new Vector2I(x, y);
				if (!rule(ref pos))
				{
					return false;
				}
			}
		}
		return true;
	}
}
