using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Systems.Contract.Certificates;

/// <summary>
/// The certificates of the machine's certificate store (Windows only; elsewhere the list is empty).
/// </summary>
[EntityInformation(Name = "Certificates")]
public record ListAvailableCertificates : ISingleQuery<AvailableCertificates>;

public record AvailableCertificates(AvailableCertificate[] Certificates) : IServerDto;

public record AvailableCertificate(
    string Thumbprint,
    string Subject,
    List<string> Addresses,
    DateTime ValidFrom,
    DateTime ValidUntil,
    bool IsCurrentlyUsed);

/// <summary>
/// Where the server takes its web certificate from: the store or files.
/// </summary>
[EntityInformation(Name = "Certificates")]
public record GetCertificateConfiguration : ISingleQuery<CertificateConfiguration>;

public record CertificateConfiguration(
    CertificateConfigurationCertificateStore? CertificateStore,
    CertificateConfigurationFiles? File) : IServerDto;

public record CertificateConfigurationCertificateStore(string FindBySubjectOrThumbprintOrCommonName);

public record CertificateConfigurationFiles(
    string CertFile,
    string KeyFile,
    string Thumbprint,
    string Subject,
    DateTime NotBefore,
    DateTime NotAfter,
    List<string> Addresses);
