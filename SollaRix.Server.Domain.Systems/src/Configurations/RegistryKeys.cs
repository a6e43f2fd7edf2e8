/*
 * Holds a constant registry path and a configuration key name shared across the server.
 */
namespace SollaRix.Server.Domain.Systems.Configurations;

public static class RegistryKeys
{
    public const string RegistryPath = "SOFTWARE\\WOW6432Node\\EL-SoftwareV2";
    public const string HttpsCertificateThumbprint  = "Certificate__Store__FindBySubjectOrThumbprintOrCommonName";
}
