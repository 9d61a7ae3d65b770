/// <summary>
/// Default value is asc, since it is the first member (zero).
/// </summary>
public enum EMSSortOrder
{
    /// <summary>
    /// Specifies an ascending search
    /// </summary>
    asc,
    /// <summary>
    /// Specifies a descending search
    /// </summary>
    desc
}
