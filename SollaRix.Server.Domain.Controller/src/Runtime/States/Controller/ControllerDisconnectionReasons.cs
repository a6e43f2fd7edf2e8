/*
 * Reasons a controller is disconnected: untrusted certificate, decoupling, required update, or no
 * network.
 */
namespace SollaRix.Server.Domain.Controller.Runtime.States.Controller;

public enum ControllerDisconnectionReasons {
    UntrustedCertificate,
    Decoupled,
    UpdateRequired,
    NoNetworkConnection,
}
