using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Contract.Logging.Diagram;

/// <summary>
/// Writes one arrow of a sequence diagram to the log: a message of some type going from a source
/// (type and id) to a target, tied to the correlation id of the request it belongs to. The
/// entries are written at Trace level, so they cost nothing unless that level is on.
/// </summary>
public static class LogDiagramExtensions
{
    public static void LogDiagramArrow(this ILogger logger, Guid correlationId, string text, string type,
        string sourceType, string sourceId, string targetType, string targetId, object? payload)
    {
        if (!logger.IsEnabled(LogLevel.Trace)) return;

        var scope = new Dictionary<string, object>
        {
            ["CorrelationId"] = correlationId,
            ["DiagramSource"] = new LogDiagramContext(sourceType, sourceId),
            ["DiagramTarget"] = new LogDiagramContext(targetType, targetId)
        };
        using (logger.BeginScope(scope))
        {
            logger.LogTrace("Diagram {SourceType} -> {TargetType}: {@DiagramArrow}", sourceType, targetType,
                new SollaRix.Server.Contract.Logging.Diagram.LogDiagramArrow(text, type, payload!));
        }
    }
}
