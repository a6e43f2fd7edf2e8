/*
 * Event that records the initial client settings, including client version and build date.
 * CreateClientSettings itself does not carry those two fields.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.ClientSettings.Events;
public class ClientSettingsCreated : EventBase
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
    /// Non-nullable, so the event always holds a level, even though the creating command's level
    /// may be null.
    /// </summary>
    public SerilogLogEventLevelEnum LogEventLevel { get; set; }

    public Version? ClientVersion { get; set; }

    public DateTimeOffset ClientBuildDate { get; set; }
}
