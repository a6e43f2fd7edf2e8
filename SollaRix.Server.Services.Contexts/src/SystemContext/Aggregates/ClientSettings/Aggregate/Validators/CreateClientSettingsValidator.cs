/*
 * Validates create client settings commands with the same six component rules as the change
 * validator. It requires a non-empty module path, AMQP host name, password and username, and file
 * path, plus a set log event level. Rules added here do not affect change commands.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.ClientSettings.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.ClientSettings.Commands;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.ClientSettings.Aggregate.Validators;

public class CreateClientSettingsValidator : CommandValidator<CreateClientSettings>
{
    public CreateClientSettingsValidator()
    {
        Include(new ModulePath<CreateClientSettings>());
        Include(new LogToAmqpHostName<CreateClientSettings>());
        Include(new LogToAmqpPassword<CreateClientSettings>());
        Include(new LogToAmqpUsername<CreateClientSettings>());
        Include(new LogToFilePath<CreateClientSettings>());
        Include(new LogEventLevel<CreateClientSettings>());
    }
}
