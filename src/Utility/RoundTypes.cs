namespace Utility
{
    /// <summary>
    /// How a number is rounded; the default, None, leaves it as it is. The ByAbs kinds round the
    /// absolute value and keep the sign.
    /// </summary>
    public enum RoundTypes
    {
        None,
        Round,
        ByAbs,
        Ceil,
        CeilByAbs,
        Floor,
        FloorByAbs,
    }
}
