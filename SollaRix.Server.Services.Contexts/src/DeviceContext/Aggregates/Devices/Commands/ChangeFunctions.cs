/*
 * Command replacing the device's capability flags for heating, cooling, data logging and battery
 * testing. All four are plain bools, so an omitted flag arrives as false.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands
{
    [BelongsToAggregate(typeof(DeviceAggregate), false)]
    public class ChangeFunctions : CommandBase
    {
        public bool CanHeat { get; set; }
        public bool CanCool { get; set; }
        public bool CanLogData { get; set; }
        public bool CanDoBatteryTesting { get; set; }
    }
}
