/*
 * Four disconnection reasons, numbered 0 to 3 by declaration order.
 */
namespace SollaRix.Server.Domain.Controllers.Contract.Dtos;

public enum ControllerDisconnectionReasonsDto
{
    UntrustedCertificate,
    Decoupled,
    UpdateRequired,
    NoNetworkConnection
}
