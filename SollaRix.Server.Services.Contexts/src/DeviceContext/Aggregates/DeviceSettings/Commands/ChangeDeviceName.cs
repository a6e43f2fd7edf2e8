/*
 * Command that carries a new device name and is tied by attribute to DeviceSettingsAggregate.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Aggregate.Validators;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Commands
{
    [BelongsToAggregate(typeof(DeviceSettingsAggregate))]
    public class ChangeDeviceName : CommandBase, IChangeDeviceName
    {
        /// <summary>
        /// The default! initialiser only silences the nullable warning, so the name is null until
        /// assigned.
        /// </summary>
        public string DeviceName { get; set; } = default!;
    }
}
