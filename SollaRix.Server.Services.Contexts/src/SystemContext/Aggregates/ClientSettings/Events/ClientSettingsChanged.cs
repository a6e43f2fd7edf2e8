/*
 * Event that records a changed set of client settings. It holds the same fields as
 * ChangeClientSettings, but the log level cannot be null.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.ClientSettings.Events;
public class ClientSettingsChanged : EventBase
{
    public string? ModulePath { get; set; }

    public bool LogToConsoleIsActive { get; set; }

    public bool LogToAmqpIsActive { get; set; }
    public string? LogToAmqpHostName { get; set; }
    public string? LogToAmqpPassword { get; set; }
    public string? LogToAmqpUsername { get; set; }

    public bool LogToFileIsActive { get; set; }
    public string? LogToFilePath { get; set; }

    /// <summary>
    /// Non-nullable, unlike the command property, so the event always holds some level value.
    /// </summary>
    public SerilogLogEventLevelEnum LogEventLevel { get; set; }

    public Version? ClientVersion { get; set; }

    public DateTimeOffset ClientBuildDate { get; set; }
}
