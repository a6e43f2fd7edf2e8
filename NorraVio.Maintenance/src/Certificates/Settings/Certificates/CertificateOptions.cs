namespace NorraVio.Maintenance.Certificates.Settings.Certificates;

#nullable enable
public class CertificateOptions
{
    /// <summary>
    /// Configuration section name these options bind from.
    /// </summary>
    public const string Position = "Certificate";

    /// <summary>
    /// Optional: Certificate to use. Otherwise a certificate will be generated automatically.
    /// </summary>
    public CertificateCert? Cert { get; set; }

    /// <summary>
    /// Optional: Certificate store to use. Otherwise a certificate will be generated automatically.
    /// </summary>
    public CertificateStoreSettings? Store { get; set; }

    /// <summary>
    /// Used for every generation, whether the target is files or the Windows store.
    /// </summary>
    public required WebServerCertificationGenerationOptions Generation { get; set; }
}
