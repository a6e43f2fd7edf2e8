/*
 * Holds the prefix for generated web certificate names and the CA settings.
 */
namespace NorraVio.Maintenance.Certificates.Settings.Certificates;

public class WebServerCertificationGenerationOptions
{
    public required string CommonNamePrefix { get; set; }

    public required CertificateCaSettings Ca { get; set; }
}
