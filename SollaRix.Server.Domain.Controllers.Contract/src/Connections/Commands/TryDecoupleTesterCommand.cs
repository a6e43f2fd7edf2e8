/*
 * Identifies the tester by network address rather than id. The address and the IsSecure flag are
 * both required initializer values.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Controllers.Contract.Connections.Commands;

[EntityInformation(Name = ControllerConstants.ControllerEntityType)]
public class TryDecoupleTesterCommand : BaseCommand
{
    public required string NetworkAddress { get; set; }
    public required bool IsSecure { get; set; }
}
