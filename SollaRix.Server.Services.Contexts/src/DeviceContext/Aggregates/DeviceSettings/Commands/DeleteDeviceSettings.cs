/*
 * Payload-free command that makes DeviceSettingsAggregate emit DeviceSettingsDeleted, which marks
 * the aggregate deleted on replay.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Aggregate;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Commands;

[BelongsToAggregate(typeof(DeviceSettingsAggregate), false)]
public class DeleteDeviceSettings : CommandBase
{
}
