/*
 * Positional record pairing a key with a certificate thumbprint, compared by value.
 */
namespace SollaRix.Server.Domain.Controller.Runtime;

public record Coupling(string Key, string CertificateThumbprint);
