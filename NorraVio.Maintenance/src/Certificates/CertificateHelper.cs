/*
 * Creates or reuses the CA and web server certificates used for HTTPS, either as cert and key
 * files or in the Windows certificate store. Both paths follow the same order. First they decide
 * whether an existing server certificate ends the run. Then they obtain the CA, loading it or
 * generating a self-signed one and persisting it. Finally the shared builder issues a server
 * certificate signed by that CA, and the caller persists it. The builder names the certificate
 * after the configured prefix, the host and the local time, and lists the machine's host names and
 * addresses as alternative names.
 */
using System.Net;
using System.Runtime.Versioning;
using System.Security.Cryptography.X509Certificates;
using NorraVio.Utils.Certificates;
using Microsoft.Extensions.Logging;
using NorraVio.Core.Extensions;
using NorraVio.Maintenance.Certificates.Settings.Certificates;

namespace NorraVio.Maintenance.Certificates;
#nullable enable
public static class CertificateHelper
{
    /// <summary>
    /// Decides what the store path does when a web certificate matching the search string already
    /// exists: Reuse returns it, IgnoreExisting leaves it and issues another, and OverrideExisting
    /// removes it from the personal store first.
    /// </summary>
    public enum CertificateGenerationAction
    {
        Reuse,
        IgnoreExisting,
        OverrideExisting
    }

    /// <summary>
    /// Issues a server certificate signed by ca. The alternative names are the short host name, its
    /// DNS-resolved full name, localhost and every address both names resolve to. The host name is
    /// added twice, and Distinct removes such repeats before logging and issuing. A failed DNS
    /// lookup throws out of this method.
    /// </summary>
    private static X509Certificate2 GenerateWebServerCertificate(
        CertificateGenerator certificateGenerator,
        X509Certificate2 ca,
        string certificateSettingsCommonNamePrefix,
        ILogger logger)
    {
        string localHostName = Dns.GetHostName();
        string localHostNameFull =
            Dns.GetHostEntry(localHostName).HostName;

        List<string> clientConnectionAddresses =
        [
            localHostName,
            localHostNameFull,
            Dns.GetHostName(),
            "localhost"
        ];
        clientConnectionAddresses.AddRange(Dns.GetHostAddresses("localhost").Select(i => i.ToString()));
        clientConnectionAddresses.AddRange(Dns.GetHostAddresses(localHostName).Select(i => i.ToString()));

        var requestAlternativeNames = clientConnectionAddresses.ToArray();
        logger.LogInformation("Generating web certificate for: {Addresses}", requestAlternativeNames.Distinct().JoinByComma());

        // The common name is the trimmed prefix, the host name and the local time, separated by
        // spaces. A prefix of '  Web ' on host srv1 gives 'Web srv1 ' followed by the yyyyMMdd
        // hhmmss stamp, so each run produces a different name.
        return certificateGenerator.GenerateServerCertificate(ca,
            (certificateSettingsCommonNamePrefix.Trim()) + " " + Dns.GetHostName() +
            " " + DateTime.Now.ToString("yyyyMMdd hhmmss"), requestAlternativeNames.Distinct().ToArray());
    }

    /// <summary>
    /// Writes CA and server certificates as files. With overrideCertificate false, an existing
    /// server cert file ends the call before the CA is touched. The CA is loaded from its files
    /// unless overrideCaCertificate is set; when it is not loaded, a new one is generated and saved
    /// over those files. The server certificate is then always issued and saved to cert.CertFile
    /// and cert.KeyFile.
    /// </summary>
    public static void GenerateForCertFile(CertificateOptions certificateSettings, CertificateCert cert,
        bool overrideCertificate, bool overrideCaCertificate, ILogger logger)
    {
        var generator = new CertificateGenerator();

        logger.LogInformation("Found configuration for file system (crt)");

        if (!overrideCertificate && File.Exists(cert.CertFile))
        {
            logger.LogInformation("{CertFile} already exists. Skipping", cert.CertFile);
            return;
        }

        var ca = certificateSettings.Generation.Ca;
        // The CA file paths are needed both to load and to save the CA, so a missing Ca.Cert fails
        // before any file is written.
        if (ca.Cert == null)
        {
            throw new Exception("Generation.Ca.Cert is required");
        }

        X509Certificate2? caCertificate = null;
        if (!overrideCaCertificate)
        {
            caCertificate =
                generator.LoadCertificateFromFiles(ca.Cert.CertFile,
                    ca.Cert.KeyFile, ca.Cert.ReadPassword());
        }

        // Null here covers both cases: overrideCaCertificate skipped the load, or loading returned
        // nothing.
        if (caCertificate == null)
        {
            logger.LogInformation("Generating CA certificate to {CertFile}", ca.Cert.CertFile);

            caCertificate = generator.GenerateSelfSignedCaCertificate(ca.CommonName);
            generator.Save(caCertificate, ca.Cert.CertFile, ca.Cert.KeyFile);

            if (OperatingSystem.IsLinux())
            {
                SetCertificateFilePermissions(ca.Cert.CertFile);
                SetCertificateFilePermissions(ca.Cert.KeyFile);
            }
        }
        else
        {
            logger.LogInformation("Found CA certificate {CertFile}", ca.Cert.CertFile);
        }
        
        logger.LogInformation("Generating web certificate to {CertFile}", cert.CertFile);
        var serverCertificate = GenerateWebServerCertificate(generator, caCertificate, certificateSettings.Generation.CommonNamePrefix, logger);
        generator.Save(serverCertificate, cert.CertFile, cert.KeyFile);

        if (OperatingSystem.IsLinux())
        {
            SetCertificateFilePermissions(cert.CertFile);
            SetCertificateFilePermissions(cert.KeyFile);
        }
    }

    /// <summary>
    /// Sets the file to owner read and write only, leaving no access for group or others; this
    /// matters most for the key file, which holds the private key.
    /// </summary>
    [SupportedOSPlatform("linux")]
    private static void SetCertificateFilePermissions(string filePath)
    {
        var fileInfo = new Mono.Unix.UnixFileInfo(filePath)
        {
            FileAccessPermissions = Mono.Unix.FileAccessPermissions.UserWrite |
                                    Mono.Unix.FileAccessPermissions.UserRead
        };
    }

    /// <summary>
    /// Public entry for the store path. The runtime check throws PlatformNotSupportedException on
    /// other systems, and the generator created here is handed to the internal method.
    /// </summary>
    [SupportedOSPlatform("windows")]
    public static X509Certificate2 GenerateForStore(CertificateOptions certificateSettings,
        CertificateStoreSettings storeSettings, CertificateGenerationAction certificateAction,
        bool overrideCaCertificate, Func<CertificateStore> certificateStoreFactory, ILogger logger)
    {
        var generator = new CertificateGenerator();
        logger.LogInformation("Found configuration for Windows Certificate Store");

        if (OperatingSystem.IsWindows())
        {
            return GenerateForStoreInternal(certificateSettings, storeSettings, certificateAction,
                overrideCaCertificate, certificateStoreFactory, logger, generator);
        }
        else
        {
            throw new PlatformNotSupportedException(
                "The certificate store is only supported on windows.");
        }
    }

    [SupportedOSPlatform("windows")]
    private static X509Certificate2 GenerateForStoreInternal(CertificateOptions certificateSettings,
        CertificateStoreSettings storeSettings, CertificateGenerationAction certificateAction,
        bool overrideCaCertificate, Func<CertificateStore> certificateStoreFactory, ILogger logger,
        CertificateGenerator certificateGenerator)
    {
        // The factory is called once, so every lookup, removal and save in this run uses the same
        // store instance.
        CertificateStore certificateStore = certificateStoreFactory();

        var serverCertificate =
            certificateStore.LoadCertificateFromStore(storeSettings.Store,
                storeSettings.FindBySubjectOrThumbprintOrCommonName);
        if (serverCertificate != null)
        {
            if (certificateAction == CertificateGenerationAction.OverrideExisting)
            {
                logger.LogInformation("Deleting web certificate {Subject}", serverCertificate.Subject);
                // Removal is from the personal store, which is also where the new certificate is
                // saved below.
                certificateStore.Remove(StoreName.My, serverCertificate);
            }
            else if (certificateAction == CertificateGenerationAction.IgnoreExisting)
            {
                logger.LogInformation("Found web certificate {Subject}, but it will be ignored", serverCertificate.Subject);
            }
            else
            {
                logger.LogInformation("{Subject} already exists by {SearchString}. Skipping", serverCertificate.Subject, storeSettings.FindBySubjectOrThumbprintOrCommonName);
                // Reuse returns the found certificate, and no CA work happens.
                return serverCertificate;
            }
        }

        var ca = certificateSettings.Generation.Ca;
        
        // The CA is looked up by common name in the trusted root store; with overrideCaCertificate
        // set, a found CA is removed so that a new one is generated.
        var caCertificate =
            certificateStore.LoadCertificateFromStoreByCommonName(StoreName.Root, ca.CommonName);
        if (overrideCaCertificate && caCertificate != null)
        {
            logger.LogInformation("Deleting ca certificate {Subject}", caCertificate.Subject);
            certificateStore.Remove(StoreName.Root, caCertificate);
            caCertificate = null;
        }

        if (caCertificate == null)
        {
            logger.LogInformation("Generating CA certificate");

            caCertificate =
                certificateGenerator.GenerateSelfSignedCaCertificate(ca.CommonName);
            // The instance returned by the store replaces the generated one, and this stored CA is
            // the one that signs the server certificate.
            caCertificate = certificateStore.SaveCertificateToStore(caCertificate, StoreName.Root,
                StoreLocation.LocalMachine);
        }
        else
        {
            logger.LogInformation("Found CA certificate: {CertificateSubject}", caCertificate.Subject);
        }

        logger.LogInformation("Generating web certificate to Windows Certificate Store");
        serverCertificate = GenerateWebServerCertificate(certificateGenerator,
            caCertificate, certificateSettings.Generation.CommonNamePrefix, logger);
        // The server certificate goes to the local machine personal store. The stored instance is
        // the one whose private key permissions are set and that is returned.
        serverCertificate = certificateStore.SaveCertificateToStore(serverCertificate,
            StoreName.My, StoreLocation.LocalMachine);

        certificateStore.SetPrivateKeyPermissionsToCurrentUser(serverCertificate);
        logger.LogInformation(
            "Dont forget to set the private key permission for {CertificateSubject} for the application user/developer user",
            serverCertificate.Subject);
        return serverCertificate;
    }
}
