/*
 * Payload-free command that makes the aggregate emit transport-mode, shutdown and deletion events,
 * unless a shutdown is already recorded.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Aggregate;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Commands;

[BelongsToAggregate(typeof(DeviceSettingsAggregate), false)]
public class EnableTransportMode : CommandBase
{
}
