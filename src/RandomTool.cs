/// <summary>
/// Random numbers from one shared generator, for the main thread.
/// </summary>
public static class RandomTool
{
    private static System.Random random = new System.Random();

    /// <summary>
    /// From min up to but not including max.
    /// </summary>
    public static int GetRandom(int min, int max)
    {
        return random.Next(min, max);
    }

    /// <summary>
    /// From min up to but not including max.
    /// </summary>
    public static float GetRandom(float min, float max)
    {
        return min + (float)random.NextDouble() * (max - min);
    }

    /// <summary>
    /// True with a chance of chance in 10000.
    /// </summary>
    public static bool GetRandom(int chance)
    {
        return random.Next(10000) < chance;
    }
}
