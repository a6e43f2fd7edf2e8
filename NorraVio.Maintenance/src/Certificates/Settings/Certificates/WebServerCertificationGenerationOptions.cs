using System.Diagnostics.CodeAnalysis;

namespace NorraVio.Maintenance.Certificates.Settings.Certificates;

/// <summary>
/// Options that describe how web server certificates should be generated.
/// </summary>
public record WebServerCertificationGenerationOptions
{
   /// <summary>
   /// The common name prefix that should be used for generated certificates.
   /// </summary>
   public required string CommonNamePrefix { get; set; }

   /// <summary>
   /// The <see cref="CertificateCaSettings" /> that were used when the certificates associated with this instance were initially generated.
   /// </summary>
   public required CertificateCaSettings Ca { get; set; }
}
