/*
 * Holds PFX certificate settings and resolves the password from an inline value or a password
 * file.
 */
using SollaRix.Server.Utils.Certificates;

namespace SollaRix.Server.Domain.Systems.Certificates.Settings;

public class CertificatePfx
{
    public required string PfxFile { get; set; }
    public string? PasswordFile { get; set; }
    public string? Password { get; set; }

    public string? ReadPassword()
    {
        // Password wins when non-null; otherwise a null PasswordFile yields null.
        return Password ?? PasswordFile?.ReadAllTextIfExists();
    }
}
