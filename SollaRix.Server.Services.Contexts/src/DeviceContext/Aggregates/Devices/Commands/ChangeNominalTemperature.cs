/*
 * Command pairing a temperature control switch with a target temperature; the decimal stays 0 when
 * not set, even with control switched on.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands
{
    [BelongsToAggregate(typeof(DeviceAggregate), false)]
    public class ChangeNominalTemperature : CommandBase
    {
        public bool ControlTemperature { get; set; }
        public decimal NominalTemperature { get; set; }
    }
}
