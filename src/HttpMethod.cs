/// <summary>
/// Enums for defining all http request types we may want to  perform
/// </summary>
public enum HttpMethod
{
    /// <summary>
    /// Http post action
    /// </summary>
    POST,
    /// <summary>
    /// Http get action
    /// </summary>
    GET
}
