/*
 * Backs the HTTPS certificate maintenance commands using the configured certificate options and
 * store. It reports the current configuration: when files are configured it reads the file-based
 * certificate, and otherwise it only names the store search string. It generates a new certificate
 * by copying the options with the requested prefix and passing them to CertificateHelper for the
 * file or store path. It accepts uploaded cert and key bytes, which are checked by loading before
 * they replace the configured files. File configuration takes precedence over the store whenever
 * both are set.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Versioning;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using NorraVio.Utils.Certificates;
using NorraVio.Core.Extensions;
using NorraVio.Maintenance.Certificates.Settings.Certificates;
using NorraVio.Maintenance.Messages.Commands;
using Microsoft.Extensions.Logging;

namespace NorraVio.Maintenance.Certificates;

#nullable enable
public class CertificatesService
{
    private readonly CertificateStore _certificateStore;
    private readonly CertificateOptions _certificateOptions;
    private readonly ILogger<CertificatesService> _logger;

    public CertificatesService(CertificateStore certificateStore, CertificateOptions certificateOptions, ILogger<CertificatesService> logger)
    {
        _certificateOptions = certificateOptions;
        _logger = logger;
        _certificateStore = certificateStore;
    }

    private static List<string> GetDnsAndIpEntries(X509Certificate2 certificate)
    {
        List<string> result = [];
        X509Extension? extension = certificate.Extensions["2.5.29.17"];
        if (extension != null)
        {
            var formatted = extension.Format(true);
            var strings = formatted.Split([Environment.NewLine, ","], StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            foreach (var s in strings)
            {
                if (s.Contains("="))
                {
                    var split = s.Split('=', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
                    if (split.Length > 1)
                    {
                        result.Add(split[1].Trim());
                    }
                }
                else
                {
                    var split = s.Split(':', 2, StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
                    if (split.Length > 1)
                    {
                        result.Add(split[1].Trim());
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Returns the certificate in use. A configured store is searched on Windows and throws
    /// elsewhere. A configured file certificate then replaces that result, and a file that cannot
    /// be loaded throws. With neither configured, it returns null.
    /// </summary>
    private X509Certificate2? GetCurrentCertificate()
    {
        X509Certificate2? certificate = null;
        var store = _certificateOptions.Store;
        if (store != null)
        {
            if (OperatingSystem.IsWindows())
            {
                certificate = _certificateStore.LoadCertificateFromStore(store.Store, store.FindBySubjectOrThumbprintOrCommonName);
            }
            else
            {
                throw new Exception("A certificate store is configured for a non windows os");
            }
        }

        CertificateCert? certificateSettings = _certificateOptions.Cert;
        if (certificateSettings != null)
        {
            CertificateGenerator certificateGenerator = new();
            certificate =
                certificateGenerator.LoadCertificateFromFiles(certificateSettings.CertFile,
                    certificateSettings.KeyFile, certificateSettings.ReadPassword()) ?? throw new Exception("Did not find certificate " + certificateSettings.CertFile);
        }

        return certificate;
    }

    /// <summary>
    /// Only the file branch loads a certificate, yielding its thumbprint, subject, validity dates
    /// and alternative names. Any load failure, including a null result, is rethrown naming both
    /// files. The store branch is used only when no files are configured and carries just the
    /// search string, so either part of the result can be null.
    /// </summary>
    public CertificateConfiguration GetConfiguration(GetHttpsCertificateConfiguration request, CancellationToken cancellationToken)
    {
        CertificateConfigurationFiles? filesConfig = null;
        CertificateCert? certConfig = _certificateOptions.Cert;
        if (certConfig != null)
        {
            X509Certificate2? certificate;
            try
            {
                CertificateGenerator generator = new();
                certificate = generator.LoadCertificateFromFiles(certConfig.CertFile, certConfig.KeyFile, certConfig.ReadPassword()) ?? throw new Exception("Could not load certificate");
            }
            catch (Exception exception)
            {
                throw new Exception($"Could not read certificate from file {certConfig.CertFile} and {certConfig.KeyFile} system", exception);
            }

            filesConfig = new CertificateConfigurationFiles(certConfig.CertFile, certConfig.KeyFile, certificate.Thumbprint, certificate.Subject, certificate.NotBefore, certificate.NotAfter, GetDnsAndIpEntries(certificate));
        }

        CertificateConfigurationCertificateStore? storeConfig = null;
        if (filesConfig == null)
        {
            CertificateStoreSettings? store = _certificateOptions.Store;
            if (store != null)
            {
                storeConfig = new CertificateConfigurationCertificateStore(store.FindBySubjectOrThumbprintOrCommonName);
            }
        }

        return new CertificateConfiguration(storeConfig, filesConfig);
    }

    public void Generate(GenerateHttpsCertificate request, CancellationToken cancellationToken)
    {
        if (_certificateOptions.Cert != null)
        {
            // The options are cloned so the requested prefix does not change the shared options.
            // overrideCertificate is true, so the existing server files are replaced, while the CA
            // files are reused when they load.
            var options = _certificateOptions.CloneUsingJson();
            options.Generation.CommonNamePrefix = request.CommonNamePrefix;
            CertificateHelper.GenerateForCertFile(options, _certificateOptions.Cert, true, false, _logger);
        }
        else if (_certificateOptions.Store != null)
        {
            if (!OperatingSystem.IsWindows())
            {
                throw new NotSupportedException("Certificate store only available on windows");
            }

            var options = _certificateOptions.CloneUsingJson();
            options.Generation.CommonNamePrefix = request.CommonNamePrefix;
            // IgnoreExisting means a new certificate is always issued into the store, even when
            // one matching the search string exists; the factory hands back the injected store.
            CertificateHelper.GenerateForStore(options, _certificateOptions.Store,
                CertificateHelper.CertificateGenerationAction.IgnoreExisting, false, () => _certificateStore, _logger);
        }
        else
        {
            throw new Exception("Neither certificate store nor certificate from files are configured");
        }
    }

    /// <summary>
    /// Uploading works only with file configuration; a store-only configuration throws.
    /// </summary>
    public void Upload(UploadHttpsCertificate request, CancellationToken cancellationToken)
    {
        var cert = _certificateOptions.Cert;
        if (cert != null)
        {
            UploadCertificateToFile(request, cert);
            return;
        }

        throw new Exception("Certificate from files are not configured");
    }

    private static void UploadCertificateToFile(UploadHttpsCertificate request, CertificateCert cert)
    {
        CertificateGenerator certificateGenerator = new();
        try
        {
            // The bytes are loaded first and the result is discarded, so an unreadable
            // certificate, key or password fails before the existing files are overwritten.
            certificateGenerator.LoadCertificateFromStrings(request.CertFileBytes, request.KeyFileBytes,
                request.Password);
        }
        catch (Exception exception)
        {
            throw new Exception("Could not read the provided certificate from request", exception);
        }

        try
        {
            // The raw bytes are written unchanged to the configured paths, cert first and key
            // second.
            File.WriteAllBytes(cert.CertFile, request.CertFileBytes);
            File.WriteAllBytes(cert.KeyFile, request.KeyFileBytes);

            if (OperatingSystem.IsLinux())
            {
                SetCertificateFilePermissions(cert.CertFile);
                SetCertificateFilePermissions(cert.KeyFile);
            }
        }
        catch (Exception exception)
        {
            throw new Exception("Could not store the provided certificate to file", exception);
        }
    }

    /// <summary>
    /// Makes the same permission change as in CertificateHelper: owner read and write only.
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
}
