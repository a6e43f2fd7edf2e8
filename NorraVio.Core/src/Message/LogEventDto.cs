using Microsoft.Extensions.Logging;

namespace NorraVio.Core.Message;

/// <summary>
/// One entry of the daemon's in-memory log, as api/logging/memory/messages returns it.
/// </summary>
public class LogEventDto
{
    public DateTime Timestamp { get; set; }

    public LogLevel Level { get; set; }

    public string Message { get; set; } = string.Empty;

    public string? ExceptionMessage { get; set; }
}
