/*
 * Command that carries the initial client logging and module settings and starts a
 * ClientSettingsAggregate. It has the same validator component interfaces as ChangeClientSettings
 * but carries no client version or build date.
 */
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.ClientSettings.Aggregate;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.ClientSettings.Aggregate.Validators.Components;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.ClientSettings.Commands;
/// <summary>
/// With isCreatingInstance true, this command is tied to creating a new aggregate instance.
/// </summary>
[BelongsToAggregate(typeof(ClientSettingsAggregate), isCreatingInstance: true)]
public class CreateClientSettings : CommandBase, ILogEventLevel,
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
    /// Nullable on the command, while ClientSettingsCreated stores a non-nullable level.
    /// </summary>
    public SerilogLogEventLevelEnum? LogEventLevel { get; set; }

    public string? LogToAmqpHostName { get; set; }
    public string? LogToAmqpPassword { get; set; }
    public string? LogToAmqpUsername { get; set; }

    public string? LogToFilePath { get; set; }

    public string? ModulePath { get; set; }
}
