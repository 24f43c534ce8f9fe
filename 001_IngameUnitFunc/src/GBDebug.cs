/// <summary>
/// Debug output of the battle, named by a file that aliases it as Debug (using Debug = GBDebug)
/// without calling it.
/// </summary>
public static class GBDebug
{
}
