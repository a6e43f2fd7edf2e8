/*
 * Command closing a device update or upgrade; Successful reports the outcome and stays false when
 * left unset.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands
{
    [BelongsToAggregate(typeof(DeviceAggregate), false)]
    public class FinishDeviceUpdateUpgrade : CommandBase
    {
        public bool Successful { get; set; }
    }
}
