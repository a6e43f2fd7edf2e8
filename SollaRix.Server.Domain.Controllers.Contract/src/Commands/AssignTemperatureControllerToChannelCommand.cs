/*
 * Request data that names a temperature controller to assign to one channel of one controller. All
 * three Guids are settable and default to Guid.Empty.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Controllers.Contract.Commands;

/// <summary>
/// Tagged with the shared controller entity-type name, like every other command in these files.
/// </summary>
[EntityInformation(Name = ControllerConstants.ControllerEntityType)]
public class AssignTemperatureControllerToChannelCommand : BaseCommand
{
    public Guid ControllerId { get; set; }
    public Guid ChannelId { get; set; }
    public Guid TemperatureControllerId { get; set; }
}
