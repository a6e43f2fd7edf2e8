/*
 * Creates or reuses a CA and a web server certificate for this host, either in the Windows
 * LocalMachine certificate stores or as certificate and key files. Both public entry points build
 * one CertificateGenerator and settle on a CA: they reuse one that was found, or they generate a
 * self-signed CA and persist it. They then issue a server certificate signed by that CA, with the
 * host's names and addresses as its subject alternative names. The store path looks up the
 * existing web certificate through the injected CertificateStore but searches for CAs directly in
 * the LocalMachine Root store. The file path checks the target cert file and loads the CA from its
 * configured files. On Linux, each file that the file path writes is restricted to owner read and
 * write.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Versioning;
using System.Security.Cryptography.X509Certificates;
using SollaRix.Server.Utils.Certificates;
using SollaRix.Server.Domain.Systems.Certificates.Settings;
using SollaRix.Server.Utils.Common.Extensions;
using Microsoft.Extensions.Logging;
using Mono.Unix;

namespace SollaRix.Server.Domain.Systems.Certificates;

public static class CertificateHelper
{
    /// <summary>
    /// Decides what happens when the store lookup already finds a web certificate; it is not
    /// consulted when nothing is found.
    /// </summary>
    public enum CertificateGenerationAction
    {
        /// <summary>
        /// Returns the found certificate as is, without touching the CA or generating anything.
        /// </summary>
        Reuse,
        /// <summary>
        /// Leaves the found certificate in place and issues a new one beside it.
        /// </summary>
        IgnoreExisting,
        /// <summary>
        /// Removes the found certificate from the My store before a new one is generated.
        /// </summary>
        OverrideExisting
    }

    [SupportedOSPlatform("windows")]
    public static X509Certificate2 GenerateForStore(
        CertificateOptions certificateSettings,
        CertificateStoreSettings storeSettings,
        CertificateGenerationAction certificateAction,
        bool overrideCaCertificate,
        Func<CertificateStore> certificateStoreFactory,
        ILogger logger)
    {
        var certificateGenerator = new CertificateGenerator();

        logger.LogInformation("Found configuration for Windows Certificate Store");
        // [SupportedOSPlatform] only informs the platform analyzer, so this check stops a
        // non-Windows call at run time, before the store factory is invoked.
        if (OperatingSystem.IsWindows() == false)
        {
            throw new PlatformNotSupportedException("The certificate store is only supported on windows.");
        }

        return GenerateForStoreInternal(certificateSettings, storeSettings, certificateAction, overrideCaCertificate,
            certificateStoreFactory, logger, certificateGenerator);
    }

    [SupportedOSPlatform("windows")]
    private static X509Certificate2 GenerateForStoreInternal(CertificateOptions certificateSettings,
        CertificateStoreSettings storeSettings, CertificateGenerationAction certificateAction,
        bool overrideCaCertificate,
        Func<CertificateStore> certificateStoreFactory, ILogger logger, CertificateGenerator certificateGenerator)
    {
        // The factory is invoked once per call, and that same store instance serves the lookup,
        // the removals, the saves and the key permissions.
        var certificateStore = certificateStoreFactory.Invoke();

        var certificate =
            certificateStore.LoadCertificateFromStore(storeSettings.Store,
                storeSettings.FindBySubjectOrThumbprintOrCommonName);
        // With no match, the code falls through to generation whatever the action is.
        if (certificate != null)
        {
            if (certificateAction == CertificateGenerationAction.OverrideExisting)
            {
                logger.LogInformation("Deleting web certificate {Subject}", certificate.Subject);
                // Removal targets StoreName.My, independent of the storeSettings.Store value used
                // for the lookup.
                certificateStore.Remove(StoreName.My, certificate);
            }
            else if (certificateAction == CertificateGenerationAction.IgnoreExisting)
            {
                logger.LogInformation("Found web certificate {Subject}, but it will be ignored", certificate.Subject);
            }
            else
            {
                logger.LogInformation("{Subject} already exists by {SearchString}. Skipping", certificate.Subject,
                    storeSettings.FindBySubjectOrThumbprintOrCommonName);
                return certificate;
            }
        }

        var caSettings = certificateSettings.Generation.Ca;
        // Null when no Root certificate has a common name starting with the configured CA common
        // name.
        var ca = FindBestCa(logger, caSettings);

        // Overriding deletes any found CA from Root and then clears ca, so the branch below always
        // generates a fresh CA.
        if (overrideCaCertificate)
        {
            if (ca != null)
            {
                logger.LogInformation("Deleting CA certificate {Subject}", ca.Subject);
                certificateStore.Remove(StoreName.Root, ca);
            }

            ca = null;
        }

        if (ca == null)
        {
            logger.LogInformation("Generating CA certificate");
            ca = certificateGenerator.GenerateSelfSignedCaCertificate(caSettings.CommonName);
            // The CA goes into the LocalMachine Root store, and the instance returned by the save
            // is the one used as issuer below.
            ca = certificateStore.SaveCertificateToStore(ca, StoreName.Root, StoreLocation.LocalMachine);
        }
        else
        {
            logger.LogInformation("Found CA certificate: {Subject}, Thumbprint: {Thumbprint}", ca.Subject,
                ca.Thumbprint);
        }


        logger.LogInformation("Generating web certificate to Windows Certificate Store");
        // Reached under IgnoreExisting and OverrideExisting, or when nothing was found, so a new
        // web certificate is issued in every case except Reuse with a match.
        var webCertificate = GenerateWebServerCertificate(certificateGenerator, ca,
            certificateSettings.Generation.CommonNamePrefix, logger);
        webCertificate = certificateStore.SaveCertificateToStore(webCertificate, StoreName.My,
            StoreLocation.LocalMachine);

        // Applied to the instance returned by the save into My, not to the freshly generated one.
        certificateStore.SetPrivateKeyPermissionsToCurrentUser(webCertificate);

        logger.LogInformation(
            "Dont forget to set the private key permission for {CertificateSubject} for the application user/developer user",
            webCertificate.Subject);

        return webCertificate;
    }

    [SupportedOSPlatform("windows")]
    private static X509Certificate2? FindBestCa(ILogger logger, CertificateCaSettings caSettings)
    {
        // The match is a case-insensitive prefix test, so a configured "My CA" also matches "My CA
        // 2".
        var certificates = FindAllCertificatesByCommonName(StoreName.Root, caSettings.CommonName);

        X509Certificate2? ca = null;

        // With several matches, the certificate with the latest NotBefore wins, so the most
        // recently issued CA is reused.
        if (certificates.Count > 1)
        {
            logger.LogWarning("Multiple CA certificates found with CN={CommonName}. Using newest one.",
                caSettings.CommonName);
            ca = certificates
                .OrderByDescending(c => c.NotBefore)
                .First();
        }
        else if (certificates.Count == 1)
        {
            // No match leaves ca null, which makes the caller generate a CA.
            ca = certificates[0];
        }

        return ca;
    }

    [SupportedOSPlatform("windows")]
    public static List<X509Certificate2> FindAllCertificatesByCommonName(StoreName storeName, string commonName)
    {
        // Only LocalMachine is searched; the store is opened read-only and closed when the method
        // returns.
        using var store = new X509Store(storeName, StoreLocation.LocalMachine);
        store.Open(OpenFlags.ReadOnly);

        var foundCertificates = new List<X509Certificate2>();
        foreach (var cert in store.Certificates)
        {
            // Takes the subject's simple name (false selects the subject rather than the issuer);
            // entries without one are skipped.
            var certCn = cert.GetNameInfo(X509NameType.SimpleName, false);
            if (!string.IsNullOrEmpty(certCn) && certCn.StartsWith(commonName, StringComparison.OrdinalIgnoreCase))
            {
                // Each match is returned as a new X509Certificate2 instance built from the store
                // entry.
                foundCertificates.Add(new X509Certificate2(cert));
            }
        }

        return foundCertificates;
    }

    private static X509Certificate2 GenerateWebServerCertificate(
        CertificateGenerator certificateGenerator,
        X509Certificate2 ca,
        string? certificateSettingsCommonNamePrefix, ILogger logger
    )
    {
        var hostName = Dns.GetHostName();
        var fullHostName = Dns.GetHostEntry(hostName).HostName;
        var hostAddresses = new List<string>
        {
            hostName,
            fullHostName,
            Dns.GetHostName(),
            "localhost"
        };

        hostAddresses.AddRange(Dns.GetHostAddresses("localhost").Select(i => i.ToString()));
        hostAddresses.AddRange(Dns.GetHostAddresses(hostName).Select(i => i.ToString()));

        var dnsAndIpAddresses = hostAddresses.ToArray();

        logger.LogInformation("Generating web certificate for: {Addresses}", dnsAndIpAddresses.Distinct().JoinByComma());

        // The common name is the trimmed prefix, the host name and a local timestamp, for example
        // "Web web01 <yyyyMMdd hhmmss>". The prefix must be non-null here, because it is
        // dereferenced.
        return certificateGenerator.GenerateServerCertificate(
            ca,
            certificateSettingsCommonNamePrefix!.Trim() + " " + Dns.GetHostName() + " " +
            DateTime.Now.ToString("yyyyMMdd hhmmss"),
            dnsAndIpAddresses.Distinct().ToArray());
    }

    public static void GenerateForCertFile(CertificateOptions certificateSettings, CertificateCert cert,
        bool overrideCertificate, bool overrideCaCertificate, ILogger logger)
    {
        var certificateGenerator = new CertificateGenerator();
        logger.LogInformation("Found configuration for file system (crt)");
        // Without override, the mere existence of the cert file ends the call; the key file is not
        // checked.
        if (overrideCertificate == false && File.Exists(cert.CertFile))
        {
            logger.LogInformation("{CertFile} already exists. Skipping", cert.CertFile);
            return;
        }

        var caSettings = certificateSettings.Generation.Ca;

        // The CA file paths are mandatory for this flow. The check comes after the skip test, so
        // an existing web cert file returns before it.
        if (caSettings.Cert == null) throw new InvalidOperationException("Generation.Ca.Cert is required");


        X509Certificate2? ca = null;
        // When the CA is not being overridden, it is loaded from its files; a null result falls
        // into generation below.
        if (overrideCaCertificate == false)
        {
            ca = certificateGenerator.LoadCertificateFromFiles(caSettings.Cert.CertFile, caSettings.Cert.KeyFile,
                caSettings.Cert.ReadPassword());
        }

        if (ca == null)
        {
            logger.LogInformation("Generating CA certificate to {CertFile}", caSettings.Cert.CertFile);
            ca = certificateGenerator.GenerateSelfSignedCaCertificate(caSettings.CommonName);
            certificateGenerator.Save(ca, caSettings.Cert.CertFile, caSettings.Cert.KeyFile);

            // Fresh CA files get owner-only permissions on Linux.
            if (OperatingSystem.IsLinux())
            {
                SetCertificateFilePermissions(caSettings.Cert.CertFile, logger);
                SetCertificateFilePermissions(caSettings.Cert.KeyFile, logger);
            }
        }
        else
        {
            logger.LogInformation("Found CA certificate {CertFile}", caSettings.Cert.CertFile);
        }

        logger.LogInformation("Generating web certificate to {CertFile}", cert.CertFile);
        var webCertificate = GenerateWebServerCertificate(certificateGenerator, ca,
            certificateSettings.Generation.CommonNamePrefix, logger);
        // Saved to the configured web cert and key paths whether or not the CA was just generated.
        certificateGenerator.Save(webCertificate, cert.CertFile, cert.KeyFile);

        if (OperatingSystem.IsLinux())
        {
            SetCertificateFilePermissions(cert.CertFile, logger);
            SetCertificateFilePermissions(cert.KeyFile, logger);
        }
    }

    /// <summary>
    /// Sets Linux file permissions for certificate files to read/write by the owner only (600).
    /// </summary>
    /// <param name="filePath">Path to the certificate file</param>
    [SupportedOSPlatform("linux")]
    private static void SetCertificateFilePermissions(string filePath, ILogger? logger = null)
    {
        // Failures are logged with the path and rethrown, so a chmod failure aborts the flow after
        // the file has already been written.
        try
        {
            // The resulting mode is 0600, which means owner read and write and no access for group
            // or others.
            var fileInfo = new UnixFileInfo(filePath);
            // Mono.Unix equivalent of chmod 600
            fileInfo.FileAccessPermissions =
                FileAccessPermissions.UserRead | FileAccessPermissions.UserWrite; // Same as OpenPermissions.S_IRUSR | OpenPermissions.S_IWUSR
        }
        catch (Exception ex)
        {
            if (logger != null)
            {
                logger.LogWarning(ex, "Failed to set file permissions for {FilePath}. The file may not be properly secured.", filePath);
            }
            throw;
        }
    }
}
