/*
 * Carries only the controller id whose certificate trust is renewed. It defaults to Guid.Empty.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Controllers.Contract.Connections.Commands;

[EntityInformation(Name = ControllerConstants.ControllerEntityType)]
public class RenewPatTesterCertificateTrustCommand : BaseCommand
{
    public Guid ControllerId { get; set; }
}
