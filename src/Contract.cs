using System;

/// <summary>
/// Checks that the code relies on; a broken contract throws.
/// </summary>
public static class Contract
{
    public static void Assert(bool condition)
    {
        if (!condition)
        {
            throw new InvalidOperationException("Contract assertion failed");
        }
    }

    /// <summary>
    /// Also fails for a destroyed engine object, which equals null.
    /// </summary>
    public static void NotNull(object value)
    {
        if (value == null || value.Equals(null))
        {
            throw new ArgumentNullException("value", "Contract violated: value is null");
        }
    }
}
