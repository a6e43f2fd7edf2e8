/*
 * Writes a generated certificate authority and a server certificate it signs to files, then reads
 * them back. The test checks that the server certificate comes back with its private key, its
 * issuer and subject, and only the alternative names that are valid.
 */
using System.Security.Cryptography.X509Certificates;
using NorraVio.Utils.Certificates;

namespace NorraVio.Tests.Libraries;

public class CertificateGeneratorTests
{
    [Fact]
    public void Writes_a_ca_and_a_server_certificate_signed_by_it_that_load_back_with_their_keys()
    {
        // Each run writes into its own new temporary folder, which the finally block deletes with
        // its contents even when an assertion fails.
        var folder = Directory.CreateTempSubdirectory().FullName;
        try
        {
            var generator = new CertificateGenerator();
            using var ca = generator.GenerateSelfSignedCaCertificate("Test CA");
            // Of the three requested alternative names, one becomes a DNS name and one an IP
            // address; the one with a space and an exclamation mark is expected to be dropped.
            using var server = generator.GenerateServerCertificate(ca, "tester-01", ["tester-01.local", "127.0.0.1", "not a name!"]);
            generator.Save(ca, Path.Combine(folder, "ca.crt"), Path.Combine(folder, "ca.key"));
            generator.Save(server, Path.Combine(folder, "server.crt"), Path.Combine(folder, "server.key"));

            // Loading joins the certificate file to the separate key file, so HasPrivateKey below
            // shows the key was attached.
            using var loaded = generator.LoadCertificateFromFiles(Path.Combine(folder, "server.crt"), Path.Combine(folder, "server.key"), "");

            Assert.NotNull(loaded);
            Assert.True(loaded.HasPrivateKey);
            Assert.Equal(ca.Subject, loaded.Issuer);
            Assert.Contains("CN=tester-01", loaded.Subject);
            var names = loaded.Extensions.OfType<X509SubjectAlternativeNameExtension>().Single();
            Assert.Equal(["tester-01.local"], names.EnumerateDnsNames());
            Assert.Equal("127.0.0.1", Assert.Single(names.EnumerateIPAddresses()).ToString());
            Assert.True(ca.Extensions.OfType<X509BasicConstraintsExtension>().Single().CertificateAuthority);
            // A missing certificate file gives null instead of an exception.
            Assert.Null(generator.LoadCertificateFromFiles(Path.Combine(folder, "missing.crt"), Path.Combine(folder, "server.key"), ""));
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }
}
