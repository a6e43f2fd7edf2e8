/*
 * Records describing HTTPS certificate settings: a store lookup string, or certificate and key
 * file details with validity dates and addresses.
 */
using System;
using System.Collections.Generic;

namespace NorraVio.Maintenance.Messages.Commands
{
    public record CertificateConfiguration(
        CertificateConfigurationCertificateStore CertificateStore,
        CertificateConfigurationFiles File);

    public record CertificateConfigurationCertificateStore(string FindBySubjectOrThumbprintOrCommonName)
    {
    }

    /// <summary>
    /// Record equality compares Addresses by list reference, not by contents.
    /// </summary>
    public record CertificateConfigurationFiles(
            string CertFile,
            string KeyFile,
            string Thumbprint,
            string Subject,
            DateTime NotBefore,
            DateTime NotAfter,
            List<string> Addresses)
    {
    }
}
