/*
 * Names one channel of one controller for unassignment. Both ids are required, and no
 * temperature-controller id is carried.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Controllers.Contract.Commands;

[EntityInformation(Name = ControllerConstants.ControllerEntityType)]
public class UnassignTemperatureControllerFromChannelCommand : BaseCommand
{
    public required Guid ControllerId { get; set; }
    public required Guid ChannelId { get; set; }
}
