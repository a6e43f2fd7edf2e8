/*
 * Command setting the device's tester type. It implements ITesterType and ICommunicationObject
 * from the validator components namespace, and its Type is nullable, so a missing type stays null.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands
{
    [BelongsToAggregate(typeof(DeviceAggregate), false)]
    public class ChangeTesterType : CommandBase, ITesterType, ICommunicationObject
    {
        public TesterType? Type { get; set; }
    }
}
