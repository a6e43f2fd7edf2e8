using NorraVio.Core.Extensions;

namespace NorraVio.Maintenance.Certificates.Settings.Certificates;

public class CertificateCert
{
    /// <summary>
    /// The limitation is that the file has to have an other name than the key file
    /// </summary>
    public required string CertFile { get; set; }

    /// <summary>
    /// The limitation is that the file has to have an other name than the cert file
    /// </summary>
    public required string KeyFile { get; set; }

    /// <summary>
    /// Either Password or PasswordFile
    /// </summary>
    public string? PasswordFile { get; set; }

    public string? Password { get; set; }

    /// <summary>
    /// Password takes precedence; the file is read only when Password is null, and a missing file
    /// yields null.
    /// </summary>
    public string? ReadPassword()
    {
        return Password ?? PasswordFile?.ReadAllTextIfExists();
    }
}
