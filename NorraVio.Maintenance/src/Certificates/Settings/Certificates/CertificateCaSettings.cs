namespace NorraVio.Maintenance.Certificates.Settings.Certificates;

public class CertificateCaSettings
{
    public required string CommonName { get; set; }

    /// <summary>
    /// Optional: Certificate to use. The ca needs to be trusted, which is not the case if a new one is generated
    /// </summary>
    public CertificateCert? Cert { get; set; }
}
