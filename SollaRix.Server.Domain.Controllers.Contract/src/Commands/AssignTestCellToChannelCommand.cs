/*
 * Request data that names a test cell to assign to one channel of one controller. All three
 * identifiers default to Guid.Empty.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Controllers.Contract.Commands;

[EntityInformation(Name = ControllerConstants.ControllerEntityType)]
public class AssignTestCellToChannelCommand : BaseCommand
{
    public Guid ControllerId { get; set; }
    public Guid ChannelId { get; set; }
    public Guid TestCellId { get; set; }
}
