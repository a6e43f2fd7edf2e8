namespace NorraVio.Scripts.Commands;

/// <summary>
/// Statusinformation when returning data
/// </summary>
public enum StreamDataResultEvent
{
    /// <summary>
    /// Starts streaming (can also be live data directly)
    /// </summary>
    Started,

    /// <summary>
    /// Last chunk of data sent is live data
    /// </summary>
    Live,

    /// <summary>
    /// Last chunk of data through chunking
    /// </summary>
    EndOfFile,

    /// <summary>
    /// Output stopped and live data dont expected any more
    /// </summary>
    PausedScript
}
