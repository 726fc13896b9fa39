namespace ComandaApp.Domain.Enums;

/// <summary>
/// Values start at 1, so 0 is not a valid origin.
/// </summary>
public enum OperationOrigin
{
    /// <summary>
    /// Localhost:7115
    /// </summary>
    Desktop = 1,

    /// <summary>
    /// [DEFAULT] URL: http://localhost:5275/api
    ///</summary>
    ComandaMobile = 2,

    /// <summary>
    /// URL: http://localhost:5124/api
    /// </summary>
    Agent = 3
}
