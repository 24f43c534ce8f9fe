/// <summary>
/// Unit motion ids, numbered 1 to 6, with no id 0.
/// </summary>
public static class IngameUnitMotionIds
{
    public const int idle = 1;

    public const int run = 2;

    public const int attack = 3;

    public const int damage = 4;

    public const int happy = 5;

    public const int stop = 6;
}
