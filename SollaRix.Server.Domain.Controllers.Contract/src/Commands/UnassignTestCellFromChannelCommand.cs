/*
 * Names one channel of one controller for test-cell unassignment. Neither id is required, so both
 * may stay Guid.Empty.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Controllers.Contract.Commands;

[EntityInformation(Name = ControllerConstants.ControllerEntityType)]
public class UnassignTestCellFromChannelCommand : BaseCommand
{
    public Guid ControllerId { get; set; }
    public Guid ChannelId { get; set; }
}
