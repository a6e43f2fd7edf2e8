/*
 * Command that carries a full set of client logging and module settings to an existing
 * ClientSettingsAggregate. Its interfaces come from the validator components namespace and cover
 * log level, AMQP host, password, username, file path and module path, so component validators for
 * those fields can be applied to it.
 */
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.ClientSettings.Aggregate;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.ClientSettings.Aggregate.Validators.Components;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.ClientSettings.Commands;
/// <summary>
/// With isCreatingInstance false, this command is tied to an aggregate that already exists rather
/// than one it starts.
/// </summary>
[BelongsToAggregate(typeof(ClientSettingsAggregate), isCreatingInstance: false)]
public class ChangeClientSettings : CommandBase, ILogEventLevel,
                                      ILogToAmqpHostName,
                                      ILogToAmqpPassword,
                                      ILogToAmqpUsername,
                                      ILogToFilePath,
                                      IModulePath
{
    public bool LogToConsoleIsActive { get; set; }

    public bool LogToAmqpIsActive { get; set; }

    public bool LogToFileIsActive { get; set; }

    /// <summary>
    /// Unlike CreateClientSettings, this command also carries the client version and build date.
    /// </summary>
    public Version? ClientVersion { get; set; }

    public DateTimeOffset ClientBuildDate { get; set; }

    /// <summary>
    /// This is nullable here, but the settings events declare a non-nullable level, so a null
    /// cannot be copied over as it is.
    /// </summary>
    public SerilogLogEventLevelEnum? LogEventLevel { get; set; }

    public string? LogToAmqpHostName { get; set; }
    public string? LogToAmqpPassword { get; set; }
    public string? LogToAmqpUsername { get; set; }

    public string? LogToFilePath { get; set; }

    public string? ModulePath { get; set; }
}
