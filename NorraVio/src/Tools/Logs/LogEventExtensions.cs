/*
 * Converts a Serilog event into a LogEventDto holding its time, level, rendered text and exception
 * message.
 */
using NorraVio.Core.Message;
using Serilog.Events;

namespace NorraVio.Tools.Logs;

public static class LogEventExtensions
{
    public static LogEventDto ToDto(this LogEvent logEvent)
    {
        // DateTime drops the offset from the event's DateTimeOffset and gives a value of
        // unspecified kind.
        var dto = new LogEventDto
        {
            Timestamp = logEvent.Timestamp.DateTime,
            // Serilog and Microsoft levels share their numbers (Verbose/Trace 0 ... Fatal/Critical 5).
            Level = (Microsoft.Extensions.Logging.LogLevel)(int)logEvent.Level,
            Message = logEvent.RenderMessage()
        };

        // Only the outer exception's message is copied; with no exception the field keeps its
        // default.
        if (logEvent.Exception != null)
        {
            dto.ExceptionMessage = logEvent.Exception.Message;
        }

        return dto;
    }
} 
