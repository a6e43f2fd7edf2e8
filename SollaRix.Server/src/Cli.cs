/*
 * Builds the command tree that runs when the server starts with arguments. "certificate generate"
 * creates the certificate files named in the Cert entry of the Certificate section through
 * CertificateHelper, with two flags that allow existing files to be replaced.
 */
using System.CommandLine;
using Microsoft.Extensions.Logging;
using SollaRix.Server.Domain.Systems.Certificates;
using SollaRix.Server.Domain.Systems.Certificates.Settings;

namespace SollaRix.Server;

/// <summary>
/// Commands the server runs instead of starting when it is given arguments.
/// </summary>
public class Cli
{
    private readonly CertificateOptions _certificateOptions;
    private readonly ILogger<Cli> _logger;

    public Cli(CertificateOptions certificateOptions, ILogger<Cli> logger)
    {
        _certificateOptions = certificateOptions;
        _logger = logger;
    }

    public RootCommand Create()
    {
        var rootCommand = new RootCommand("SollaRix server CLI tool");

        var certificateCommand = new Command("certificate", "Certificate operations");
        rootCommand.Add(certificateCommand);

        var generateCommand = new Command("generate", "Generate the certificate files configured in the Certificate section");
        certificateCommand.Add(generateCommand);

        // Both flags are false unless given; for example, "certificate generate --override-cert"
        // passes true for the certificate and false for the CA.
        var overrideCertificateOption = new Option<bool>("--override-cert", "Override existing certificate");
        var overrideCaOption = new Option<bool>("--override-ca", "Override CA certificate");
        generateCommand.AddOption(overrideCertificateOption);
        generateCommand.AddOption(overrideCaOption);

        generateCommand.SetHandler((overrideCertificate, overrideCa) =>
        {
            // Without a Cert entry nothing is generated and the handler throws.
            if (_certificateOptions.Cert == null)
                throw new Exception("No certificate files are configured (Certificate:Cert)");

            CertificateHelper.GenerateForCertFile(_certificateOptions, _certificateOptions.Cert, overrideCertificate, overrideCa, _logger);
        }, overrideCertificateOption, overrideCaOption);

        return rootCommand;
    }
}
