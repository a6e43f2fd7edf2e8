using System.Security.Cryptography.X509Certificates;

namespace NorraVio.Maintenance.Certificates.Settings.Certificates;

public class CertificateStoreSettings
{
    /// <summary>
    /// CN, Thumbprint or Subject. 
    /// Will be used to find current used certificate
    /// </summary>
    public required string FindBySubjectOrThumbprintOrCommonName { get; set; }
    
    /// <summary>
    /// Store used for lookup; generated server certificates are always saved to My under
    /// LocalMachine.
    /// </summary>
    public required StoreName Store { get; set; }
}
