/*
 * Handles certificate queries and commands for the server: listing Windows store certificates,
 * reporting the configured certificate, generating or uploading a certificate, and selecting a
 * store certificate. Settings come from the injected CertificateOptions. A file-based Cert setting
 * is checked before a Store setting in the generate and upload handlers, and it takes precedence
 * when the current or configured certificate is determined. A store certificate is selected by
 * writing its thumbprint into a registry value whose name follows the options path Certificate,
 * Store, FindBySubjectOrThumbprintOrCommonName joined by double underscores. Generation is
 * delegated to CertificateHelper, and parsing and loading go through CertificateGenerator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Versioning;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using SollaRix.Server.Utils.Certificates;
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Systems.Contract.Certificates;
using SollaRix.Server.Domain.Systems.Certificates.Settings;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Json;
using SollaRix.Server.Utils.Server.Regestries;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Domain.Systems.Certificates;

/// <summary>
/// Each handler does its work synchronously and returns an already completed task.
/// </summary>
public class CertificatesService
    : ISingleQueryHandler<ListAvailableCertificates, AvailableCertificates>,
        ICommandHandler<ApplyCertificateFromCertificateStore>,
        ISingleQueryHandler<GetCertificateConfiguration, CertificateConfiguration>,
        ICommandHandler<GenerateCertificate>,
        ICommandHandler<UploadCertificate>
{
    private readonly CertificateStore _certificateStore;
    private readonly RegistryService _registryService;
    /// <summary>
    /// Shared by every request; GenerateCertificate sets the requested prefix on a clone rather
    /// than on this instance.
    /// </summary>
    private readonly CertificateOptions _certificateOptions;
    private readonly ILogger<CertificatesService> _logger;

    public CertificatesService(CertificateStore certificateStore, RegistryService registryService,
        CertificateOptions certificateOptions,
        ILogger<CertificatesService> logger)
    {
        _certificateStore = certificateStore;
        _registryService = registryService;
        _certificateOptions = certificateOptions;
        _logger = logger;
    }


    /// <summary>
    /// On non-Windows the handler returns an empty list rather than failing.
    /// </summary>
    public Task<SingleResult<AvailableCertificates>> HandleAsync(QueryContext<ListAvailableCertificates> context)
    {
        if (OperatingSystem.IsWindows())
        {
            // It can throw when configured cert files cannot be loaded, which fails the whole
            // listing.
            var currentCertificate = GetCurrentCertificate();

            // Lists every certificate in the My store. A certificate is flagged current when its
            // thumbprint is Like the current one, which is null when no certificate is configured.
            return Task.FromResult(new AvailableCertificates(_certificateStore.LoadCertificateFromStore(StoreName.My)
                    .Select(c => new AvailableCertificate(c.Thumbprint, c.Subject, GetDnsAndIpEntries(c), c.NotBefore,
                        c.NotAfter, c.Thumbprint.Like(currentCertificate?.Thumbprint)))
                    .ToArray())
                .ToSingleResult());
        }

        return Task.FromResult(new AvailableCertificates(Array.Empty<AvailableCertificate>()).ToSingleResult());
    }

    private static List<string> GetDnsAndIpEntries(X509Certificate2 certificate)
    {
        var names = new List<string>();

        var sanExt = certificate.Extensions["2.5.29.17"];
        if (sanExt != null)
        {
            // Splitting on both newlines and commas handles the multi-line and the single-line
            // formatted output.
            string[] splitNames = sanExt.Format(true).Split(new[] { Environment.NewLine, "," },
                StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

            foreach (var name in splitNames)
            {
                // An entry such as "DNS Name=web01" contributes "web01".
                if (name.Contains("="))
                {
                    var parts = name.Split('=', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                    // Entries with a label but no value are skipped.
                    if (parts.Length > 1)
                    {
                        names.Add(parts[1].Trim());
                    }
                }
                else
                {
                    // An entry such as "IP Address:fe80::1" contributes "fe80::1", because the
                    // limit of 2 splits only at the first colon.
                    var parts = name.Split(':', 2, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                    if (parts.Length > 1)
                    {
                        names.Add(parts[1].Trim());
                    }
                }
            }
        }

        return names;
    }

    /// <summary>
    /// The store setting is resolved first, and a file setting then replaces that result. It throws
    /// when a store is configured on non-Windows or when the cert files cannot be loaded, and
    /// returns null when neither setting exists.
    /// </summary>
    private X509Certificate2? GetCurrentCertificate()
    {
        X509Certificate2? certificate = null;
        var certificateStoreSettings = _certificateOptions.Store;
        if (certificateStoreSettings != null)
        {
            if (OperatingSystem.IsWindows())
            {
                certificate = _certificateStore.LoadCertificateFromStore(certificateStoreSettings.Store,
                    certificateStoreSettings.FindBySubjectOrThumbprintOrCommonName);
            }
            else
            {
                throw new Exception("A certificate store is configured for a non windows os");
            }
        }

        var certificateCert = _certificateOptions.Cert;
        if (certificateCert != null)
        {
            certificate = new CertificateGenerator().LoadCertificateFromFiles(certificateCert.CertFile,
                                             certificateCert.KeyFile, certificateCert.ReadPassword()) ??
                          throw new Exception("Did not find certificate " + certificateCert.CertFile);
        }

        return certificate;
    }


    /// <summary>
    /// Selects a store certificate by writing its thumbprint under a fixed registry key; the store
    /// itself is not changed.
    /// </summary>
    [SupportedOSPlatform("windows")]
    public Task<ICommandResult> HandleAsync(CommandContext<ApplyCertificateFromCertificateStore> context)
    {
        var request = context.Command;
        if (OperatingSystem.IsWindows())
        {
            _registryService.SetValue("SOFTWARE\\WOW6432Node\\EL-SoftwareV2",
                "Certificate__Store__FindBySubjectOrThumbprintOrCommonName", request.Thumbprint);
            return Task.FromResult<ICommandResult>(CommandResult.Ok());
        }

        throw new Exception("A certificate store is used on a non windows os to apply a certificate");
    }

    /// <summary>
    /// The file setting is reported when present. The store setting is reported only in its
    /// absence, so at most one of the two is filled.
    /// </summary>
    public Task<SingleResult<CertificateConfiguration>> HandleAsync(QueryContext<GetCertificateConfiguration> context)
    {
        CertificateConfigurationFiles? certificateFilesInfo = null;
        var certificateCert = _certificateOptions.Cert;
        if (certificateCert != null)
        {
            X509Certificate2? certificate;
            try
            {
                // A null load becomes an exception, which the catch then wraps with both file
                // paths.
                certificate = new CertificateGenerator().LoadCertificateFromFiles(certificateCert.CertFile,
                    certificateCert.KeyFile, certificateCert.ReadPassword()) ?? throw new Exception("Could not load certificate");
            }
            catch (Exception e)
            {
                throw new Exception(
                    $"Could not read certificate from file {certificateCert.CertFile} and {certificateCert.KeyFile} system",
                    e);
            }

            certificateFilesInfo = new CertificateConfigurationFiles(certificateCert.CertFile,
                certificateCert.KeyFile,
                certificate.Thumbprint, certificate.Subject, certificate.NotBefore, certificate.NotAfter,
                GetDnsAndIpEntries(certificate));
        }

        CertificateConfigurationCertificateStore? certificateStoreInfo = null;
        if (certificateFilesInfo == null)
        {
            var certificateStoreSettings = _certificateOptions.Store;
            if (certificateStoreSettings != null)
            {
                certificateStoreInfo = new CertificateConfigurationCertificateStore(
                    certificateStoreSettings.FindBySubjectOrThumbprintOrCommonName);
            }
        }

        return Task.FromResult(new CertificateConfiguration(certificateStoreInfo, certificateFilesInfo)
            .ToSingleResult());
    }

    /// <summary>
    /// File configuration is tried before store configuration.
    /// </summary>
    public Task<ICommandResult> HandleAsync(CommandContext<GenerateCertificate> context)
    {
        var request = context.Command;
        if (_certificateOptions.Cert != null)
        {
            // The requested prefix is set on the clone, so _certificateOptions keeps its
            // configured prefix for later calls.
            var certificateSettings = _certificateOptions.CloneUsingJson();
            certificateSettings.Generation.CommonNamePrefix = request.CommonNamePrefix;
            // Passing true always regenerates the web files, while false reuses the CA files when
            // they load.
            CertificateHelper.GenerateForCertFile(certificateSettings, _certificateOptions.Cert, true, false,
                _logger);

            return Task.FromResult<ICommandResult>(CommandResult.Ok());
        }

        if (_certificateOptions.Store != null)
        {
            if (OperatingSystem.IsWindows() == false)
                throw new NotSupportedException("Certificate store only available on windows");


            var certificateSettings = _certificateOptions.CloneUsingJson();
            certificateSettings.Generation.CommonNamePrefix = request.CommonNamePrefix;
            // IgnoreExisting issues a new certificate even if one matches, and false keeps the
            // existing CA. The thumbprint is then written to the registry so that the new
            // certificate becomes the selected one.
            var certificate = CertificateHelper.GenerateForStore(certificateSettings,
                _certificateOptions.Store,
                CertificateHelper.CertificateGenerationAction.IgnoreExisting, false, () => _certificateStore,
                _logger);

            _registryService.SetValue("SOFTWARE\\WOW6432Node\\EL-SoftwareV2",
                "Certificate__Store__FindBySubjectOrThumbprintOrCommonName", certificate.Thumbprint);
            return Task.FromResult<ICommandResult>(CommandResult.Ok());
        }

        throw new Exception("Neither certificate store nor certificate from files are configured");
    }

    /// <summary>
    /// File configuration wins over store configuration when both are set.
    /// </summary>
    public Task<ICommandResult> HandleAsync(CommandContext<UploadCertificate> context)
    {
        var request = context.Command;
        if (_certificateOptions.Cert != null)
        {
            UploadCertificateToFile(request, _certificateOptions.Cert);
            return Task.FromResult<ICommandResult>(CommandResult.Ok());
        }

        if (_certificateOptions.Store != null)
        {
            UploadCertificateToStore(request);
            return Task.FromResult<ICommandResult>(CommandResult.Ok());
        }

        throw new Exception("Neither certificate store nor certificate from files are configured");
    }

    /// <summary>
    /// Parses, stores in LocalMachine My and then updates the registry, each step wrapping its
    /// error in its own message. A registry failure leaves the certificate stored but not selected.
    /// </summary>
    private void UploadCertificateToStore(UploadCertificate request)
    {
        if (OperatingSystem.IsWindows() == false)
            throw new NotSupportedException("Certificate store only available on windows");


        var certificateGenerator = new CertificateGenerator();
        X509Certificate2 certificate;
        try
        {
            certificate = certificateGenerator.LoadCertificateFromStrings(
                request.CertFileBytes,
                request.KeyFileBytes, request.Password);
        }
        catch (Exception e)
        {
            throw new Exception("Could not read the provided certificate from request", e);
        }

        try
        {
            _certificateStore.SaveCertificateToStore(certificate, StoreName.My, StoreLocation.LocalMachine);
        }
        catch (Exception e)
        {
            throw new Exception("Could not store the provided certificate to certificate store", e);
        }


        try
        {
            _registryService.SetValue("SOFTWARE\\WOW6432Node\\EL-SoftwareV2",
                "Certificate__Store__FindBySubjectOrThumbprintOrCommonName", certificate.Thumbprint);
        }
        catch (Exception e)
        {
            throw new Exception("Could not update registry", e);
        }
    }

    /// <summary>
    /// Parsing only validates the input; its result is discarded, and the request bytes are written
    /// unchanged.
    /// </summary>
    private static void UploadCertificateToFile(UploadCertificate request, CertificateCert cert)
    {
        var certificateGenerator = new CertificateGenerator();
        try
        {
            certificateGenerator.LoadCertificateFromStrings(
                request.CertFileBytes,
                request.KeyFileBytes, request.Password);
        }
        catch (Exception e)
        {
            throw new Exception("Could not read the provided certificate from request", e);
        }

        try
        {
            // The cert file is written before the key file, so a failure on the second write
            // leaves the first one replaced. Write and permission errors share one message.
            File.WriteAllBytes(cert.CertFile, request.CertFileBytes);
            File.WriteAllBytes(cert.KeyFile, request.KeyFileBytes);
            
            if (OperatingSystem.IsLinux())
            {
                SetCertificateFilePermissions(cert.CertFile);
                SetCertificateFilePermissions(cert.KeyFile);
            }
        }
        catch (Exception e)
        {
            throw new Exception("Could not store the provided certificate to file", e);
        }
    }

    /// <summary>
    /// Sets Linux file permissions for certificate files to read/write by the owner only (600).
    /// </summary>
    /// <param name="filePath">Path to the certificate file</param>
    [SupportedOSPlatform("linux")]
    private static void SetCertificateFilePermissions(string filePath)
    {
        // There is no catch here; the caller wraps any failure.
        var fileInfo = new Mono.Unix.UnixFileInfo(filePath);
        // Mono.Unix equivalent of chmod 600
        fileInfo.FileAccessPermissions = Mono.Unix.FileAccessPermissions.UserRead | Mono.Unix.FileAccessPermissions.UserWrite;
    }
}
