/*
 * Manages certificates in Windows certificate stores, mostly the LocalMachine location. It adds
 * certificates with keys persisted in machine key storage, finds them by thumbprint, common name
 * or subject text, and removes them. It can also grant the current Windows user read access to the
 * CNG key file behind a certificate. The copy returned by SaveCertificateToStore is the one whose
 * key was imported into machine storage, so that copy is what
 * SetPrivateKeyPermissionsToCurrentUser should be given. The injected logger is used only while
 * changing file permissions.
 */
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Extensions.Logging;
using System.Security.AccessControl;
using System.Security.Principal;


namespace NorraVio.Utils.Certificates;

[SupportedOSPlatform("windows")]
public class CertificateStore
{
    private readonly ILogger<CertificateStore> _logger;

    public CertificateStore(ILogger<CertificateStore> logger)
    {
        _logger = logger;
    }
    
    /// <summary>
    /// The input must hold a private key. It is exported to PFX and re-imported with MachineKeySet
    /// and PersistKeySet, so the key is kept in machine key storage after the returned object is
    /// gone. The PFX export itself needs the input's key to be exportable.
    /// </summary>
    public X509Certificate2 SaveCertificateToStore(X509Certificate2 certificate, StoreName storeName, StoreLocation location = StoreLocation.LocalMachine)
    {
        if (!certificate.HasPrivateKey)
        {
            throw new InvalidOperationException("The certificate does not contain a private key.");
        }
    
        // Erstelle eine Kopie des Zertifikats mit dem richtigen Flag
        var exportedCert = new X509Certificate2(
            certificate.Export(X509ContentType.Pfx),
            (string?) null,
            X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable |
            X509KeyStorageFlags.PersistKeySet
        );

        using var store = new X509Store(storeName, location);
        store.Open(OpenFlags.ReadWrite);
        store.Add(exportedCert);
        store.Close();

        return exportedCert;
    }
    
    /*
     *  Set permissions for the private key file to the current user.
     */
    public void SetPrivateKeyPermissionsToCurrentUser(X509Certificate2 certificate)
    {
        if (!certificate.HasPrivateKey)
        {
            throw new InvalidOperationException("The certificate does not contain a private key.");
        }

        // Hole den privaten Schlüssel
        using var privateKey = certificate.GetRSAPrivateKey();
            
        if (privateKey == null)
        {
            throw new Exception("Private RSA key not found.");
        }

        // CNG-Schlüssel erhalten
        var cngKey = privateKey as RSACng;
        if (cngKey != null)
        {
            // Den Schlüsselcontainer finden
            var uniqueKeyContainerName = cngKey.Key.UniqueName ?? throw new Exception("UniqueName from the RSA-Key is null.");

            // This is the machine-wide CNG key folder under CommonApplicationData, for example
            // "C:\ProgramData\Microsoft\Crypto\Keys\" followed by the container's unique name.
            var keyPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Microsoft\\Crypto\\Keys\\" + uniqueKeyContainerName;
            
            ModifyKeyPermissions(keyPath, GetCurrentUserName());
            
        }
        else
        {
            throw new Exception("Unsupported RSA provider.");
        }
    }

    private static string GetCurrentUserName()
    {
        var currentIdentity = WindowsIdentity.GetCurrent();
        return currentIdentity.Name;
    }

    /// <summary>
    /// Always searches LocalMachine. Thumbprint or exact CN is tried on all certificates before a
    /// substring of the subject, all ignoring case. A short value such as "web" also matches
    /// "CN=webserver".
    /// </summary>
    public X509Certificate2? LoadCertificateFromStore(StoreName storeName, string subjectOrThumbprintOrCommonName)
    {
        // StoreLocation.LocalMachine is necessary to access the private key with a non-admin account
        using var store = new X509Store(storeName, StoreLocation.LocalMachine);
        store.Open(OpenFlags.ReadOnly);

        // Sorting by NotAfter descending makes the certificate that expires latest win when
        // several match. Thumbprint and common name are checked in the same pass, so a
        // later-expiring certificate matched by common name is returned before an earlier-expiring
        // one matched by thumbprint.
        var certificates = store.Certificates.OrderByDescending(i => i.NotAfter).ToList();
        foreach (var certificate in certificates)
        {
            if (certificate.Thumbprint.Equals(subjectOrThumbprintOrCommonName, StringComparison.OrdinalIgnoreCase))
            {
                store.Close();
                return certificate;
            }

            if (string.Equals(GetCommonName(certificate.Subject), subjectOrThumbprintOrCommonName,
                    StringComparison.OrdinalIgnoreCase))
            {
                store.Close();
                return certificate;
            }
        }

        // exact matches take precedence over partial subject matches
        foreach (var certificate in certificates)
        {
            if (certificate.Subject.Contains(subjectOrThumbprintOrCommonName, StringComparison.OrdinalIgnoreCase))
            {
                store.Close();
                return certificate;
            }
        }

        store.Close();

        return null;
    }

    /// <summary>
    /// The store's own enumeration order decides which match is returned, because nothing is
    /// sorted. Certificates whose subject has no CN are skipped.
    /// </summary>
    public X509Certificate2? LoadCertificateFromStoreByCommonName(StoreName storeName, string commonName)
    {
        // StoreLocation.LocalMachine is necessary to access the private key with a non-admin account
        using var store = new X509Store(storeName, StoreLocation.LocalMachine);
        store.Open(OpenFlags.ReadOnly);

        foreach (var certificate in store.Certificates)
        {
            var cn = GetCommonName(certificate.Subject);
            if (string.IsNullOrEmpty(cn))
            {
                continue;
            }

            if (cn.Equals(commonName, StringComparison.OrdinalIgnoreCase))
            {
                store.Close();
                return certificate;
            }
        }
        store.Close();
        return null;
    }

    /// <summary>
    /// Splits the subject on commas and returns the trimmed value after the first part starting
    /// with "CN=". For example, "CN=web01, O=Org, C=DE" gives "web01", and a subject without CN
    /// gives null.
    /// </summary>
    public string? GetCommonName(string subject)
    {
        var parts = subject.Split(',');
        foreach (var part in parts)
        {
            if (part.Trim().StartsWith("CN=", StringComparison.OrdinalIgnoreCase))
            {
                return part.Trim()[3..].Trim();
            }
        }
        return null;
    }
    
    /*
     * Enhance the permissions of a private key file to read access for a new user
     */
    private void ModifyKeyPermissions(string keyPath, string newUsername)
    {
        _logger.LogInformation("Adding user {NewUsername} to private key permission ({KeyPath})", newUsername, keyPath);
       
        try
        {
            var fileInfo = new FileInfo(keyPath);
            var fileSecurity = fileInfo.GetAccessControl();
            var accessRule = new FileSystemAccessRule(
                newUsername,
                FileSystemRights.Read,
                AccessControlType.Allow);

            fileSecurity.AddAccessRule(accessRule);
            fileInfo.SetAccessControl(fileSecurity);

            _logger.LogInformation("Permissions for {NewUsername} have been added", newUsername);
           
        }
        catch (UnauthorizedAccessException)
        {
            // Only a missing-rights failure is logged; it is still rethrown. Other errors, such as
            // a missing key file, pass through without a log entry.
            _logger.LogWarning("Insufficient permissions to modify the file {KeyPath}. Please try running the program as an administrator", keyPath);
            throw;
        }
    }
    
    /// <summary>
    /// This always opens the LocalMachine store with write access, whatever location the
    /// certificate was saved to.
    /// </summary>
    public void Remove(StoreName storeName, X509Certificate2 certificate)
    {
        if (certificate == null)
        {
            throw new ArgumentNullException(nameof(certificate), "Certificate cannot be null.");
        }

        using var store = new X509Store(storeName, StoreLocation.LocalMachine);
        store.Open(OpenFlags.ReadWrite);
        store.Remove(certificate);
        store.Close();
    }
}
