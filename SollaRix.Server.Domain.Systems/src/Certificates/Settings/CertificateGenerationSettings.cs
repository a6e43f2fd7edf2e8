using System.Security.Cryptography.X509Certificates;

namespace SollaRix.Server.Domain.Systems.Certificates.Settings;

/// <summary>
/// How web server certificates are generated: the common name prefix and the CA that signs them.
/// </summary>
public class WebServerCertificationGenerationOptions
{
    public required string CommonNamePrefix { get; set; }

    public required CertificateCaSettings Ca { get; set; }
}

/// <summary>
/// Where the web server certificate lives in the Windows certificate store.
/// </summary>
public class CertificateStoreSettings
{
    /// <summary>
    /// CN, thumbprint or subject of the certificate in use.
    /// </summary>
    public required string FindBySubjectOrThumbprintOrCommonName { get; set; }

    public required StoreName Store { get; set; }
}
