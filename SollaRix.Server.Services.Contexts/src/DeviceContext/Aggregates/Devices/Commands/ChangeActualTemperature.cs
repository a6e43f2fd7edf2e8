/*
 * Command carrying a device's measured temperature as a decimal, tagged as belonging to the device
 * aggregate with a false flag.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands
{
    [BelongsToAggregate(typeof(DeviceAggregate), false)]
    public class ChangeActualTemperature : CommandBase
    {
        public decimal ActualTemperature { get; set; }
    }
}
