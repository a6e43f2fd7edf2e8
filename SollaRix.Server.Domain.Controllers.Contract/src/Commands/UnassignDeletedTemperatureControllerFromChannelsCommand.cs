/*
 * Identifies only the removed temperature controller, with no controller or channel ids. The id is
 * required in the initializer.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Controllers.Contract.Commands;

[EntityInformation(Name = ControllerConstants.ControllerEntityType)]
public class UnassignDeletedTemperatureControllerFromChannelsCommand : BaseCommand
{
    public required Guid TemperatureControllerId { get; set; }
}
