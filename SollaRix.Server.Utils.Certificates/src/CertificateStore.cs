using System.Runtime.Versioning;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Utils.Certificates;

using System.Security.Cryptography.X509Certificates;

/// <summary>
///  The X509Store on Windows provides the ability to share a key among multiple users. This is how .NET handles loading the certificate from the store:
///
///  "A certificate loaded from an X509Store is loaded with the key set flags MachineKeySet in order to indicate that the private key persistence container is associated with
///  the machine and not the user. This has the side effect that if the application is run by different users on the same machine, the private key of the certificate can be shared by all users."
///  (https://learn.microsoft.com/en-us/windows/win32/seccng/key-storage-and-retrieval#local-machine-keys)
///  
/// However, .NET does not import certificates with keep in memory unless explicitly specified.
/// This breaks the use of Kestrel, as Kestrel simply gets the key pair from the store and tries to use it.
///  
/// To make Kestrel work, we need to explicitly import the certificate and set the flags like this:
/// new X509Certificate2(cert, null, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet)
///  
/// Next, the access control needs to be adapted for the service instance. Otherwise, Kestrel cannot get the \microsoft\crypto\keys items (acl).
/// </summary>
[SupportedOSPlatform("windows")]
public class CertificateStore
{
    private readonly ILogger<CertificateStore> _logger;

    public CertificateStore(ILogger<CertificateStore> logger)
    {
        _logger = logger;
    }
    
    /// <summary>
    /// Save a certificate to the location store. Only optimized for testing and simple use cases.
    ///
    /// Attention: After an import, the access control needs to be applied to the product. Therefore,
    /// the function 'SetPrivateKeyPermissionsToCurrentUser' must be called.
    /// </summary>
    public X509Certificate2 SaveCertificateToStore(X509Certificate2 certificate, StoreName storeName, StoreLocation location = StoreLocation.LocalMachine)
    {
        // Exporting to PFX below is only useful with a private key, so a certificate without one
        // is rejected before the store is opened.
        if (!certificate.HasPrivateKey)
        {
            throw new InvalidOperationException("The certificate does not contain a private key.");
        }

        // > "A certificate loaded from an X509Store is loaded with the key set flags MachineKeySet in order to indicate that the private key persistence container is associated with
        // the machine and not the user. This has the side effect that if the application is run by different users on the same machine, the private key of the certificate can be shared by all users."
        // Source: https://learn.microsoft.com/en-us/windows/win32/seccng/key-storage-and-retrieval#local-machine-keys

        // Attention! It seems as if .NET does not import certificates into the Key-Store unless they are explicitly provided with an
        // X509KeyStorageFlags.MachineKeySet flag
        // This will lead to errors in kestrel as it is simply receiving the key pair from the store
        // and tries to load it. The custom machine key storage is lost.
        var reimported = new X509Certificate2(certificate.Export(X509ContentType.Pfx),
            (string)null,
            // Use the machine key set to share the private key with the entire machine. Default certificate store behaviour
            X509KeyStorageFlags.MachineKeySet |
            X509KeyStorageFlags.Exportable |
            X509KeyStorageFlags.PersistKeySet);

        // LocalMachine, the default location, generally needs administrator rights to open for
        // writing.
        using (var myStore = new X509Store(storeName, location))
        {
            myStore.Open(OpenFlags.ReadWrite);
            myStore.Add(reimported);
            myStore.Close();
            // The re-imported instance is returned, not the argument, because only its key lives
            // in the persisted machine key container. Pass it to
            // SetPrivateKeyPermissionsToCurrentUser.
            return reimported;
        }    
    }

    /// <summary>
    /// Apply access modifiers to the generated key.
    /// </summary>
    public void SetPrivateKeyPermissionsToCurrentUser(X509Certificate2 certificate)
    {
        if (!certificate.HasPrivateKey)
        {
            throw new InvalidOperationException("The certificate does not contain a private key.");
        }

        // Only RSA keys are handled. A certificate with another key type fails on the null check.
        using (var privateKey = certificate.GetRSAPrivateKey())
        {
            if (privateKey == null)
            {
                throw new Exception("Private RSA key not found.");
            }

            // Attention: The private key lookup in ADVAPI is complicated. The key is not always stored in the directory that it
            // purports to be in the CryptoAPI. Therefore, they might not be accessible - the file permissions.
            // Instead, one key might point to other keys (https://learn.microsoft.com/de-de/windows/win32/seccng/key-storage-and-retrieval)
            // Permissions must be entered in the key, found in the registry:
            // Computer\HKEY_CURRENT_USER\SOFTWARE\Microsoft\SystemCertificates\My\Private Keys\{Thumbprint}
            // or
            // Computer\HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\SystemCertificates\My\Private Keys\{Thumbprint}
            //
            // (It is important to check the correct Thumbprint of the generated certificate.)
            // The key is located in %ProgramData%\Microsoft\Crypto\Keys\[hex]
            // There needs to be a CryptoAPIPrivateKey Blob.
            // This key will be used as a basis for the LOCAL_MACHINE key from the certificate store and then copied from it.
            // In the local_machine key the privateKey located on the registry path above must be modified.
            //
            // Kestrel will NOT create custom access permissions for the imported x509; it requires access to the private key
            // for private TLS connections!
            
            if (privateKey is RSACng rsacng)
            {
                // Note:
                // Private RSA key data directory:
                // %AllUsersProfile%\Crypto\RSA\MachineKeys
                // Private DSA key data directory:
                // %AllUsersProfile%\Crypto\DSS\<SID>
                var keyName = rsacng.Key.UniqueName ?? throw new Exception("UniqueName from the RSA-Key is null.");
                // For example, a UniqueName of abc gives %ProgramData%\Microsoft\Crypto\Keys\abc,
                // the CNG machine key folder.
                var keyPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                              "\\Microsoft\\Crypto\\Keys\\" + keyName;

                // The account that runs this process receives access. Call this under the same
                // account that later serves TLS.
                ModifyKeyPermissions(keyPath, GetCurrentUserName());
                return;
            }

            // Non-CNG RSA keys, whose files live elsewhere, end here.
            throw new Exception("Unsupported RSA provider.");
        }
    }
    
    /// <summary>
    /// Modify permissions on the key. Requires to run the application as administrator.
    ///
    /// Native .NET file-system access control functions are used instead of the PowerShell cmdlet
    /// https://learn.microsoft.com/de-de/powershell/module/pki/add-privatekeyacerule?view=windowsserver2022-ps
    /// </summary>
    private void ModifyKeyPermissions(string keyPath, string newUsername)
    {
        _logger.LogInformation("Adding user {NewUsername} to private key permission ({KeyPath})", newUsername, keyPath);

        try
        {
            var fileInfo = new FileInfo(keyPath);
            var fileSecurity = fileInfo.GetAccessControl();
            // Read access is enough to use the key for TLS without being able to change or delete
            // it.
            var newRule = new FileSystemAccessRule(newUsername, FileSystemRights.Read, AccessControlType.Allow);

            fileSecurity.AddAccessRule(newRule);
            // Nothing changes on disk until the modified ACL is written back here.
            fileInfo.SetAccessControl(fileSecurity);
            
            _logger.LogInformation("Permissions for {NewUsername} have been added", newUsername);
            
        } catch (UnauthorizedAccessException)
        {
            _logger.LogWarning("Insufficient permissions to modify the file {KeyPath}. Please try running the program as an administrator",
                keyPath);
            // The warning is logged, and the exception is rethrown so callers still see the
            // failure.
            throw;
        }
    }

    /// <summary>
    /// Retrieves the currently active user (Domain\Username).
    /// </summary>
    private static string GetCurrentUserName()
    {
        // Name has the Domain\Username form, which FileSystemAccessRule accepts as an account.
        return WindowsIdentity.GetCurrent().Name;
    }
    
    /// <summary>
    /// Load all certificates from the store.
    /// </summary>
    /// <param name="storeName"></param>
    public X509Certificate2[] LoadCertificateFromStore(StoreName storeName)
    {
        // Always LocalMachine. Certificates saved with SaveCertificateToStore to another location
        // are not found here.
        using (var store = new X509Store(storeName, StoreLocation.LocalMachine))
        {
            store.Open(OpenFlags.ReadOnly);
            var certificates = store.Certificates.ToArray();
            store.Close();

            return certificates;
        }
    }
    
    /// <summary>
    /// Load a certificate based on a subject string or thumbprint.
    /// If multiple certificates match, the one valid the longest is returned.
    /// </summary>
    public X509Certificate2? LoadCertificateFromStore(StoreName storeName, string subjectOrThumbprintOrCommonName)
    {
        using (var store = new X509Store(storeName, StoreLocation.LocalMachine))
        {
            store.Open(OpenFlags.ReadOnly);

            // order by validity, so the most current cert is on top.
            var ordered = store.Certificates.OrderByDescending(i => i.NotAfter).ToList();
            foreach (var certificate in ordered)
            {
                if (certificate.Thumbprint.Equals(subjectOrThumbprintOrCommonName, StringComparison.OrdinalIgnoreCase))
                {
                    store.Close();
                    return certificate;
                }

                // compare common name 
                if (string.Equals(GetCommonName(certificate.Subject), subjectOrThumbprintOrCommonName, StringComparison.OrdinalIgnoreCase))
                {
                    store.Close();
                    return certificate;
                }
                
            }

            // exact matches take precedence over partial subject matches
            foreach (var certificate in ordered)
            {
                // try to find the value partially in the subject
                if (certificate.Subject.Contains(subjectOrThumbprintOrCommonName, StringComparison.OrdinalIgnoreCase))
                {
                    store.Close();
                    return certificate;
                }
            }

            store.Close();
            return null;
        }
    }

    /// <summary>
    /// Load a certificate from the store based on common name 
    /// </summary>
    public X509Certificate2? LoadCertificateFromStoreByCommonName(StoreName storeName, string commonName)
    {
        using (var store = new X509Store(storeName, StoreLocation.LocalMachine))
        {
            store.Open(OpenFlags.ReadOnly);

            // Store order, first exact CN match, with no ordering by validity, unlike the overload
            // above.
            foreach (X509Certificate2 certificate in store.Certificates)
            {
                var foundCommonName = GetCommonName(certificate.Subject);
                // Certificates without a CN give null and are skipped.
                if (!string.IsNullOrEmpty(foundCommonName) && foundCommonName.Equals(commonName, StringComparison.OrdinalIgnoreCase))
                {
                    // close store first
                    store.Close();
                    return certificate;
                }
            }

            store.Close();
            return null;
        }
    }

    /// <summary>
    /// Removes a certificate from the store.
    /// </summary>
    public void Remove(StoreName storeName, X509Certificate2 certificate)
    {
        if (certificate == null)
        {   
            throw new ArgumentNullException("certificate", "Certificate cannot be null.");
        }
        
        // Always LocalMachine, matching the load methods.
        using (var store = new X509Store(storeName, StoreLocation.LocalMachine))
        {
            store.Open(OpenFlags.ReadWrite);
            store.Remove(certificate);
            store.Close();
        }
    }
    
    /// <summary>
    /// Extract the common name from an X.500 distinguished name
    ///  X.500 supports the following list of attribute types.
    /// Attribute definition (nice and concise): https://oidref.com/2.5.4.3
    ///
    /// C (countryName),
    /// O (organizationName),
    /// OU (organizationalUnitName),
    /// CN (commonName),
    /// L (localityName),
    /// ST (stateOrProvinceName),
    /// SerialNumber,
    /// DC (domainComponent),
    /// E (emailAddress),
    /// STREET
    /// </summary>
    public static string GetCommonName(string subject)
    {
        // Splits on every comma, so a quoted value containing a comma is cut there. For example,
        // "C=DE, O=Org, CN=srv01" gives "srv01".
        var parts = subject.Split(',');
        foreach (var part in parts)
        {
            // When several CN parts exist, the first one wins.
            if (part.Trim().StartsWith("CN=", StringComparison.OrdinalIgnoreCase))
            {
                return part.Trim().Substring(3).Trim(); 
            }
        }
        // No CN part returns null. Callers compare with string.Equals or check IsNullOrEmpty.
        return null; 
    }
}
