using UnityEngine;

/// <summary>
/// Text and bar colours: Black for normal text, white for a selected row, red for rising prices and
/// low health, greenColor for falling prices and good health, yellow in between.
/// </summary>
public static class ConfigColor
{
    public static readonly Color Black = new Color(63 / 255f, 51 / 255f, 51 / 255f, 1f);
    public static readonly Color white = new Color(1f, 1f, 1f, 1f);
    public static readonly Color red = new Color(0.86f, 0.2f, 0.2f, 1f);
    public static readonly Color greenColor = new Color(0.2f, 0.65f, 0.3f, 1f);
    public static readonly Color yellow = new Color(0.95f, 0.75f, 0.1f, 1f);
}
