/*
 * Holds the configuration model for the Certificate section: how certificates are generated, and
 * where the active certificate lives, either as a Windows store lookup or as cert and key files.
 */
using SollaRix.Server.Utils.Certificates;
using SollaRix.Server.Utils.Server.Configuration;

namespace SollaRix.Server.Domain.Systems.Certificates.Settings;

public class CertificateCaSettings
{
    public required string CommonName { get; set; }
    public CertificateCert? Cert { get; set; }
}

#nullable disable
/// <summary>
/// With nullable checks disabled, the non-required properties may be null.
/// </summary>
public class CertificateCert
{
    public required string CertFile { get; set; }
    public required string KeyFile { get; set; }
    public string PasswordFile { get; set; }

    public string Password { get; set; }

    /// <summary>
    /// Password wins; otherwise the result is PasswordFile read through ReadAllTextIfExists, and
    /// null when neither is set.
    /// </summary>
    public string ReadPassword()
    {
        return Password ?? PasswordFile?.ReadAllTextIfExists();
    }
}

/// <summary>
/// Options for the application server.
/// </summary>
[ConfigurationSection("Certificate")]
public class CertificateOptions
{
    /// <summary>
    /// Matches the section name given in the ConfigurationSection attribute.
    /// </summary>
    public const string OptionsName = "Certificate";

    public required WebServerCertificationGenerationOptions Generation { get; set; }
    /// <summary>
    /// Consumers check Cert before Store when both are set.
    /// </summary>
    public CertificateStoreSettings Store { get; set; }
    public CertificateCert Cert { get; set; }
}
