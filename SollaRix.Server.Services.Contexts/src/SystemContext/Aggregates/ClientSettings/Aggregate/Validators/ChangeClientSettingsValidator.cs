/*
 * Validates change client settings commands by combining shared component rules. Module path, the
 * AMQP host name, password and username, and the file path must be non-empty, and the log event
 * level must be set. These checks apply even when the matching logging switch is off.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.ClientSettings.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.ClientSettings.Commands;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.ClientSettings.Aggregate.Validators;

public class ChangeClientSettingsValidator : CommandValidator<ChangeClientSettings>
{
    public ChangeClientSettingsValidator()
    {
        Include(new ModulePath<ChangeClientSettings>());
        Include(new LogToAmqpHostName<ChangeClientSettings>());
        Include(new LogToAmqpPassword<ChangeClientSettings>());
        Include(new LogToAmqpUsername<ChangeClientSettings>());
        Include(new LogToFilePath<ChangeClientSettings>());
        Include(new LogEventLevel<ChangeClientSettings>());
    }
}
