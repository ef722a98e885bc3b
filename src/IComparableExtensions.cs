using System;

public static class IComparableExtensions
{
    /// <summary>
    /// Both bounds are included.
    /// </summary>
    public static bool InBetween<T>(this T value, T min, T max) where T : IComparable<T>
        => value.CompareTo(min) >= 0 && value.CompareTo(max) <= 0;
}
