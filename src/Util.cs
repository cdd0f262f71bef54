/// <summary>
/// Small math helpers.
/// </summary>
public static class Util
{
    public static float Square(float value)
    {
        return value * value;
    }
}
