/*
 * Builds and loads RSA X.509 certificates. GenerateSelfSignedCaCertificate creates a root that can
 * sign, GenerateServerCertificate issues a TLS server certificate signed by such a root, and Save
 * writes a certificate as DER bytes plus its key as PKCS#1 PEM text. The two load methods take the
 * reverse path: they pair a certificate with a PEM RSA key and re-import the result as an
 * exportable PFX, so Save can later export its key. Every generated key is 4096-bit RSA, and every
 * signature uses SHA-256 with PKCS#1 v1.5 padding. The class keeps no state, but issuing needs a
 * CA certificate that still holds its private key.
 */
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Text;
using System.Net;
using NorraVio.Core.Extensions;

namespace NorraVio.Utils.Certificates;

public class CertificateGenerator
{
    /// <summary>
    /// Both byte arrays hold file contents. cert is parsed with password (for example, PFX bytes),
    /// and key must be PEM text in UTF-8. The key is attached only when the certificate does not
    /// already carry one.
    /// </summary>
    public X509Certificate2 LoadCertificateFromStrings(byte[] cert, byte[] key, string password)
    {
        var certificate = new X509Certificate2(cert, password, X509KeyStorageFlags.Exportable);
        var rsa = RSA.Create();
        rsa.ImportFromPem(Encoding.UTF8.GetString(key).ToCharArray());
        if (!certificate.HasPrivateKey)
        {
            // CopyWithPrivateKey returns a new instance, so certificate is reassigned. A key whose
            // public half does not match the certificate makes this call throw.
            certificate = certificate.CopyWithPrivateKey(rsa);
            // Check again after trying to associate the private key
            if (!certificate.HasPrivateKey)
            {
                throw new Exception("Failed to associate private key (hidden) with the certificate " + certificate.Thumbprint + ".");
            }
        }

        // Export as PFX (without password), because this causes problems with the key storage flags
        return new X509Certificate2(certificate.Export(X509ContentType.Pfx), "", X509KeyStorageFlags.Exportable);
    }

    /// <summary>
    /// A missing certificate file or key file gives null rather than an exception. Any parse or
    /// key-matching failure after both files are found still throws.
    /// </summary>
    public X509Certificate2? LoadCertificateFromFiles(string certPath, string keyPath, string password)
    {
        if (!File.Exists(certPath))
        {
            return null;
        }

        if (!File.Exists(keyPath))
        {
            return null;
        }

        var certificate = new X509Certificate2(certPath, password, X509KeyStorageFlags.Exportable);
        var rsa = RSA.Create();
        // The key file is read as text and must hold a PEM-encoded RSA key, such as a PKCS#1 or
        // PKCS#8 block.
        rsa.ImportFromPem(File.ReadAllText(keyPath).ToCharArray());
        if (!certificate.HasPrivateKey)
        {
            certificate = certificate.CopyWithPrivateKey(rsa);
            // Check again after trying to associate the private key
            if (!certificate.HasPrivateKey)
            {
                throw new Exception($"Failed to associate private key {keyPath} with the certificate {certPath}.");
            }
        }

        // Export as PFX (without password), because this causes problems with the key storage flags
        return new X509Certificate2(certificate.Export(X509ContentType.Pfx), "", X509KeyStorageFlags.Exportable);
    }

    /// <summary>
    /// The certificate must carry an RSA private key, because ExportPrivateKey dereferences the
    /// result of GetRSAPrivateKey. Certificates returned by the load methods qualify, since they
    /// were re-imported as exportable.
    /// </summary>
    public void Save(X509Certificate2 caCertificate, string caCertFile, string caKeyFile)
    {
        // Certificate as crt
        caCertificate.Export(X509ContentType.Cert).WriteAllBytesToFile(caCertFile, true);

        // Private key as key
        File.WriteAllText(caKeyFile, ExportPrivateKey(caCertificate));
    }

    /// <summary>
    /// Each entry of dnsAndIpList becomes a subject alternative name. caCertificate signs the
    /// request, so it must hold its private key.
    /// </summary>
    public X509Certificate2 GenerateServerCertificate(X509Certificate2 caCertificate, string commonName, string[] dnsAndIpList)
    {
        using var keyPair = RSA.Create(4096);
        var distinguishedName = new X500DistinguishedName($"C=DE,O=ValroLin GmbH,CN={commonName}");
        var certificateRequest = new CertificateRequest(distinguishedName, keyPair, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);

        // Marks an end-entity certificate that cannot issue others; the extension is left
        // non-critical.
        var basicConstraints = new X509BasicConstraintsExtension(
            certificateAuthority: false, // false für Endzertifikate
            hasPathLengthConstraint: false,
            pathLengthConstraint: 0,
            critical: false);
        certificateRequest.CertificateExtensions.Add(basicConstraints);

        var subjectKeyIdentifierExtension = new X509SubjectKeyIdentifierExtension(certificateRequest.PublicKey, false);
        certificateRequest.CertificateExtensions.Add(subjectKeyIdentifierExtension);

        // Critical key usage allows signatures, key encipherment, key agreement and
        // non-repudiation, which covers RSA and key-exchange TLS handshakes.
        var keyUsageExtension = new X509KeyUsageExtension(
            X509KeyUsageFlags.KeyAgreement  |
            X509KeyUsageFlags.KeyEncipherment |
            X509KeyUsageFlags.NonRepudiation |
            X509KeyUsageFlags.DigitalSignature, 
            critical: true);
        certificateRequest.CertificateExtensions.Add(keyUsageExtension);

        // The critical extended key usage limits the certificate to TLS server authentication, so
        // clients that check it reject it for client authentication.
        var extendedKeyUsageExtension = new X509EnhancedKeyUsageExtension(
            new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, // Server Authentication (TLS)
            critical: true);
        certificateRequest.CertificateExtensions.Add(extendedKeyUsageExtension);

        var subjectAlternativeName = new SubjectAlternativeNameBuilder();
        
        foreach (var san in dnsAndIpList)
        {
            if (Uri.CheckHostName(san) == UriHostNameType.Dns)
            {
                subjectAlternativeName.AddDnsName(san);
            }
            else if (Uri.CheckHostName(san) == UriHostNameType.IPv4 || Uri.CheckHostName(san) == UriHostNameType.IPv6)
            {
                subjectAlternativeName.AddIpAddress(IPAddress.Parse(san));
            }
        }

        certificateRequest.CertificateExtensions.Add(subjectAlternativeName.Build());
        
        // The certificate is valid from now for 10 years, and its serial number is the 16 bytes of
        // a new Guid. Create returns a certificate with only the public key, so CopyWithPrivateKey
        // attaches the generated key pair.
        return certificateRequest.Create(caCertificate, DateTimeOffset.UtcNow, DateTimeOffset.UtcNow.AddYears(10), Guid.NewGuid().ToByteArray()).CopyWithPrivateKey(keyPair);
    }
    
    private string ExportPrivateKey(X509Certificate2 certificate)
    {
        var rsa = certificate.GetRSAPrivateKey();
        return rsa!.ExportRSAPrivateKeyPem();
    }


    /// <summary>
    /// The root is signed by its own key and valid for 30 years. CreateSelfSigned returns it with
    /// its private key attached, ready for GenerateServerCertificate.
    /// </summary>
    public X509Certificate2 GenerateSelfSignedCaCertificate(string commonName)
    {
        using var keyPair = RSA.Create(4096);
        var distinguishedName = new X500DistinguishedName($"C=DE,O=ValroLin GmbH,CN={commonName}");
        var certificateRequest = new CertificateRequest(distinguishedName, keyPair, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);

        // The critical CA flag has no path-length limit, so chains below this root may have any
        // depth.
        var basicConstraints = new X509BasicConstraintsExtension(
            certificateAuthority: true, // Markiert das Zertifikat als CA
            hasPathLengthConstraint: false, 
            pathLengthConstraint: 0,
            critical: true);
        certificateRequest.CertificateExtensions.Add(basicConstraints);
        
        var subjectKeyIdentifierExtension = new X509SubjectKeyIdentifierExtension(certificateRequest.PublicKey, false);
        certificateRequest.CertificateExtensions.Add(subjectKeyIdentifierExtension);

        // Key usage is restricted to signing certificates and CRLs.
        var keyUsageExtension = new X509KeyUsageExtension(
            X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign, 
            critical: true);
        certificateRequest.CertificateExtensions.Add(keyUsageExtension);
        
        return certificateRequest.CreateSelfSigned(DateTimeOffset.UtcNow, DateTimeOffset.UtcNow.AddYears(30));
    }
}
