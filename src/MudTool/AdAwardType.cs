namespace MudTool
{
    /// <summary>
    /// Rewarded-ad kinds; the values index the cooldown slots of the award data, so they stay 0..3.
    /// </summary>
    public enum AdAwardType
    {
        money,
        hp,
        timeback,
        Indinvitation,
    }
}
