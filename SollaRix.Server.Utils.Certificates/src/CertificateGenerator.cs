using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace SollaRix.Server.Utils.Certificates;

/// <summary>
/// Creates an RSA 4096 CA and server certificates signed by it, and moves certificate and key pairs
/// between files and X509Certificate2 instances.
/// </summary>
public class CertificateGenerator
{
    /// <summary>
    /// Load a PEM CA key in the format of PKCS#1.
    /// 
    /// Attention: This method does not(!) work with PKCS#8 (BEGIN PRIVATE KEY) files.
    /// </summary>
    public X509Certificate2 LoadCertificateFromStrings(byte[] cert, byte[] key, string password)
    {
        // Exportable is needed because the certificate is exported to PFX again below once it
        // carries a private key.
        using (var t = new X509Certificate2(cert, password, X509KeyStorageFlags.Exportable))
        {
            using (var rsa = RSA.Create())
            {
                // The key bytes are decoded as UTF-8 PEM text. The password is only passed to the
                // certificate constructor, never to this import.
                rsa.ImportFromPem(Encoding.UTF8.GetString(key));
                
                // If the certificate bytes already carry a private key, that key is kept and the
                // PEM key is not attached. Otherwise the PEM key is attached.
                using (var publicKeyWithPrivate = t.HasPrivateKey ? 
                           new X509Certificate2(t.Export(X509ContentType.Pfx), "", 
                               X509KeyStorageFlags.Exportable) : 
                           t.CopyWithPrivateKey(rsa))
                {
                    if (!publicKeyWithPrivate.HasPrivateKey)
                    {
                        throw new Exception($"Failed to associate private key (hidden) with the certificate {t.Thumbprint}.");
                    }

                    // Exporting and re-importing gives an instance that does not depend on t, rsa
                    // or the copy, all of which are disposed when these using blocks end.
                    return new X509Certificate2(publicKeyWithPrivate.Export(X509ContentType.Pfx), "", 
                        X509KeyStorageFlags.Exportable);
                }
            }
        }
    }
    
    /// <summary>
    /// Load a PEM CA keypair in the format of PKCS#1.
    /// 
    /// Attention: This method does not(!) work with PKCS#8 (BEGIN PRIVATE KEY) files.
    ///
    /// <param name="certPath">PEM CA certificate</param>
    /// <param name="keyPath">PEM-PKCS#1 CA key</param>
    /// <param name="password">in case the key is encrypted</param>
    /// </summary>
    public X509Certificate2? LoadCertificateFromFiles(string certPath, string keyPath, string password)
    {
        // A missing certificate or key file returns null rather than throwing, so callers can
        // treat null as "no pair present yet".
        if (!File.Exists(certPath))
        {
            return null;
        }
        
        if (!File.Exists(keyPath))
        {
            return null;
        }
        
        using (var t = new X509Certificate2(certPath, password, X509KeyStorageFlags.Exportable))
        {
            using (var rsa = RSA.Create())
            {
                // The key file is read as PEM text. Only the certificate constructor gets the
                // password.
                rsa.ImportFromPem(File.ReadAllText(keyPath));
                
                using (var publicKeyWithPrivate = t.HasPrivateKey ? 
                           new X509Certificate2(t.Export(X509ContentType.Pfx), "", 
                               X509KeyStorageFlags.Exportable) : 
                           t.CopyWithPrivateKey(rsa))
                {
                    if (!publicKeyWithPrivate.HasPrivateKey)
                    {
                        throw new Exception($"Failed to associate private key {keyPath} with the certificate {certPath}.");
                    }

                    // The result is re-imported from PFX for the same reason as in
                    // LoadCertificateFromStrings: the temporaries are disposed on return.
                    return new X509Certificate2(publicKeyWithPrivate.Export(X509ContentType.Pfx), "", 
                        X509KeyStorageFlags.Exportable);
                }
            }
        }
    }

    /// <summary>
    /// Save a CA certificate with its corresponding CA key in PEM format (PKCS#1)
    /// </summary>
    public void Save(X509Certificate2 caCertificate, string caCertFile, string caKeyFile)
    {
        // Export(Cert) yields the DER-encoded certificate. The file is overwritten, and its
        // directory is created if missing.
        caCertificate.Export(X509ContentType.Cert).WriteAllBytesToFile(caCertFile, overwrite: true);
        // The certificate file is written first, so a certificate without an RSA private key
        // leaves that file written before this call throws.
        File.WriteAllText(caKeyFile, ExportPrivateKey(caCertificate));    
    }
    
    /// <summary>
    /// Generates an X509 server certificate with extensions for the Kestrel server (x509v3, RSA 4096).
    /// </summary>
    /// <param name="commonName">The subject's common name (CN)</param>
    /// <param name="dnsAndIpList">The hostnames and IPs the server provides TLS for (multiple values)</param>
    public X509Certificate2 GenerateServerCertificate(X509Certificate2 caCertificate, string commonName, string[] dnsAndIpList)
    {
        using (var rsa = RSA.Create(4096))
        {
            var subject = new X500DistinguishedName($"C=DE,O=Example Org GmbH,CN={commonName}");
            var request = new CertificateRequest(
                subject,
                rsa, 
                HashAlgorithmName.SHA256,
                RSASignaturePadding.Pkcs1);

            // Add certificate extensions
            request.CertificateExtensions.Add(
                new X509BasicConstraintsExtension(false, false, 0, false));

            // The key identifier comes from this request's public key, so it changes with every
            // generated key.
            request.CertificateExtensions.Add(
                new X509SubjectKeyIdentifierExtension(request.PublicKey, false));

            // Critical key usage limited to key encipherment and digital signature, which covers
            // RSA TLS key exchange and signed handshakes.
            request.CertificateExtensions.Add(
                new X509KeyUsageExtension(
                    X509KeyUsageFlags.KeyEncipherment | X509KeyUsageFlags.DigitalSignature, true));

            // The OID is the TLS server authentication purpose. Marking it critical restricts the
            // certificate to that use.
            request.CertificateExtensions.Add(
                new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, true));
            
            var sanBuilder = new SubjectAlternativeNameBuilder();
            
            // Each entry becomes a DNS name or an IP address in the SAN. Entries that are neither,
            // such as an empty string, are skipped without an error.
            foreach (var name in dnsAndIpList)
            {
                if (Uri.CheckHostName(name) == UriHostNameType.Dns)
                {
                    sanBuilder.AddDnsName(name);
                }
                
                if (Uri.CheckHostName(name) == UriHostNameType.IPv4 || Uri.CheckHostName(name) == UriHostNameType.IPv6)
                {
                    sanBuilder.AddIpAddress(IPAddress.Parse(name));
                }
            }
            
            request.CertificateExtensions.Add(sanBuilder.Build());

            try
            {
                // The CA must hold a private key, and the 10-year end may not lie past the CA's
                // NotAfter. A 30-year CA from GenerateSelfSignedCaCertificate can therefore sign
                // for 20 years. The 16 Guid bytes form a random serial number.
                return request.Create(caCertificate, 
                    DateTimeOffset.UtcNow, DateTimeOffset.UtcNow.AddYears(10), Guid.NewGuid().ToByteArray()).CopyWithPrivateKey(rsa);
            }
            catch (CryptographicException ex)
            {
                // Unclear why this error can occur. Possibly something is saving a direct
                // reference to the private key and therefore permissions on the private key are created
                // incorrectly.
                throw new Exception($"Failed generating and signing server certificate. " +
                                    $"Check private key permissions for CA ({caCertificate.Subject}, {caCertificate.Thumbprint}) certificate.", ex);
            }
        }
    }
    
    /// <summary>
    /// Export the private key in PEM format (PKCS#1)
    /// </summary>
    private string ExportPrivateKey(X509Certificate2 certificate)
    {
        // GetRSAPrivateKey returns null when there is no key or when the key is not RSA.
        using (var rsa = certificate.GetRSAPrivateKey())
        {
            if (rsa == null)
            {
                throw new InvalidOperationException($"Certificate {certificate.Thumbprint} does not have an RSA private key.");
            }

            // Export private key in PEM format
            return rsa.ExportRSAPrivateKeyPem();
        }
    }
    
    /// <summary>
    /// For product-specific reasons, we only have test certificates at the moment. The CA certificate generated is not(!) dedicated for next-gen TLS, but can be used.
    /// </summary>
    public X509Certificate2 GenerateSelfSignedCaCertificate(string commonName)
    {
        using (RSA rsa = RSA.Create(4096))
        {
            // The UTC timestamp to the second makes each generated CA's CN unique. Exact CN
            // lookups in CertificateStore must therefore include the suffix.
            var timestamp = DateTime
                .UtcNow
                .ToString("yyyyMMdd-HHmmss");
            
            var subject = new X500DistinguishedName($"C=DE,O=Example Org GmbH,CN={commonName} ({timestamp})");
            var request = new CertificateRequest(
                subject,
                rsa, 
                HashAlgorithmName.SHA256,
                RSASignaturePadding.Pkcs1);

            // Critical CA flag with no path length limit, so the CA can sign the server
            // certificates above.
            request.CertificateExtensions.Add(
                new X509BasicConstraintsExtension(true, false, 0, true));

            request.CertificateExtensions.Add(
                new X509SubjectKeyIdentifierExtension(request.PublicKey, false));
            
            // Only certificate and CRL signing, so this certificate cannot serve TLS itself.
            var certKeyUsage = new X509KeyUsageExtension(
                X509KeyUsageFlags.CrlSign | X509KeyUsageFlags.KeyCertSign, true);
            
            request.CertificateExtensions.Add(certKeyUsage);
            

            // The self-signed result already carries the private key, which
            // GenerateServerCertificate and Save need.
            return request.CreateSelfSigned(DateTimeOffset.UtcNow, DateTimeOffset.UtcNow.AddYears(30));
        }
    }
}
