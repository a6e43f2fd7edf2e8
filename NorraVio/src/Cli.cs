/*
 * Builds the command tree root → certificate → generate, with two boolean flags, and runs
 * certificate generation when the command is invoked. The generate handler binds the "Certificate"
 * configuration section to CertificateOptions at invocation time. It passes that object and both
 * flags to GenerateCertificate, which logs its inputs, checks the flag combination and the
 * configured Cert, then hands off to CertificateHelper.GenerateForCertFile.
 */
using NorraVio.Maintenance.Certificates.Settings.Certificates;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

using System.CommandLine;
using System.Diagnostics.CodeAnalysis;

using NorraVio.Maintenance.Certificates;
using NorraVio.Core.Serialization;

namespace NorraVio;

public class Cli
{
    private readonly IConfiguration _configuration;
    private readonly ILogger<Cli> _logger;

    public Cli(IConfiguration configuration, ILogger<Cli> logger)
    {
        _configuration = configuration;
        _logger = logger;
    }

    /// <summary>
    /// The attributes mark reflection-based configuration binding, so callers of Create get the
    /// same trimming and native-AOT warnings.
    /// </summary>
    [RequiresUnreferencedCode("Uses reflection to get Settings")]
    [RequiresDynamicCode("Uses reflection to get Settings")]
    public RootCommand Create()
    {
        var rootCommand = new RootCommand("NORRAVIO CLI tool");

        var certificateCommand = new Command("certificate", "Certificate operations");
        rootCommand.Add(certificateCommand);

        var generateCertificateCommand = new Command("generate", "Generate a certificate");
        certificateCommand.Add(generateCertificateCommand);

        var overrideCertificatesOption = new Option<bool>("--override-cert", "Override existing certificate");
        var overrideCaCertificateOption = new Option<bool>("--override-ca", "Override CA certificate");

        generateCertificateCommand.AddOption(overrideCertificatesOption);
        generateCertificateCommand.AddOption(overrideCaCertificateOption);

        // Option values reach the lambda in the order the options are listed after it, so the
        // first parameter is --override-cert and the second is --override-ca.
        generateCertificateCommand.SetHandler((overrideCertificate, overrideCaCertificate) =>
        {
            GenerateCertificate(
                    _configuration.GetSection("Certificate").Get<CertificateOptions>()!,
                    overrideCertificate,
                    overrideCaCertificate);
        }, overrideCertificatesOption, overrideCaCertificateOption);

        return rootCommand;
    }

    [RequiresUnreferencedCode("Uses reflection to get Settings")]
    [RequiresDynamicCode("Uses reflection to get Settings")]
    private void GenerateCertificate(CertificateOptions certificateSettings, bool overrideCertificate, bool overrideCaCertificate)
    {
        // Inputs are logged before validation, so they appear even when a check below throws.
        _logger.LogInformation("Generating Certificate:");
        _logger.LogInformation("Override certificate: {Override}", overrideCertificate);
        _logger.LogInformation("Override CA: {Override}", overrideCaCertificate);
        _logger.LogInformation("Settings:\n{CertificationSettings}", certificateSettings.Serialize<object>());

        // Replacing the CA without replacing the server certificate is rejected: --override-ca
        // alone throws, while both flags or --override-cert alone proceed.
        if (overrideCaCertificate && !overrideCertificate)
        {
            throw new Exception("Overriding CA certificate requires the server certificate to be overridden");
        }

        var certFile = certificateSettings.Cert;

        // Without a configured Cert nothing is generated and the command fails.
        if (certFile != null)
        {
            CertificateHelper.GenerateForCertFile(
                certificateSettings,
                certFile,
                overrideCertificate,
                overrideCaCertificate,
                _logger);
        }
        else
        {
            throw new Exception("Please configure a certificate for https");
        }
    }
}
