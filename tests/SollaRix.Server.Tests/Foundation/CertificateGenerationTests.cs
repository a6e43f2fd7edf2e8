/*
 * Generates a self-signed CA and a server certificate signed by it, then checks the server
 * certificate's host names, its basic constraints and its chain to that CA. Then saves the CA to
 * files, reloads it with its private key, and signs a second certificate with the reloaded copy.
 */
using System.Security.Cryptography.X509Certificates;
using SollaRix.Server.Utils.Certificates;

namespace SollaRix.Server.Tests.Foundation;

public class CertificateGenerationTests
{
    [Fact]
    public void A_server_certificate_is_signed_by_the_ca_for_its_names_and_addresses_and_the_ca_survives_a_save()
    {
        var generator = new CertificateGenerator();
        using var ca = generator.GenerateSelfSignedCaCertificate("Test CA");
        using var server = generator.GenerateServerCertificate(ca, "test-server", ["localhost", "127.0.0.1", "::1", ""]);

        Assert.True(server.HasPrivateKey);
        Assert.Equal(ca.Subject, server.Issuer);
        Assert.True(server.MatchesHostname("localhost"));
        Assert.True(server.MatchesHostname("127.0.0.1"));
        Assert.False(server.MatchesHostname("example.org"));
        Assert.False(server.Extensions.OfType<X509BasicConstraintsExtension>().Single().CertificateAuthority);
        Assert.True(ca.Extensions.OfType<X509BasicConstraintsExtension>().Single().CertificateAuthority);

        using var chain = new X509Chain();
        // Custom root trust makes the chain accept the generated CA even though it is not in any
        // system store, and revocation is not checked.
        chain.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
        chain.ChainPolicy.CustomTrustStore.Add(ca);
        chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
        Assert.True(chain.Build(server));

        var folder = Directory.CreateTempSubdirectory();
        try
        {
            // The certificate path is in a subfolder that does not exist yet. The load before
            // saving must return null, and the save has to create that folder.
            var certFile = Path.Combine(folder.FullName, "ca", "ca.crt");
            var keyFile = Path.Combine(folder.FullName, "ca.key");
            Assert.Null(generator.LoadCertificateFromFiles(certFile, keyFile, ""));

            generator.Save(ca, certFile, keyFile);
            using var loaded = generator.LoadCertificateFromFiles(certFile, keyFile, "")!;

            // A matching thumbprint shows the same certificate came back, and HasPrivateKey shows
            // the key file was read as well.
            Assert.Equal(ca.Thumbprint, loaded.Thumbprint);
            Assert.True(loaded.HasPrivateKey);
            // The reloaded CA can still sign.
            using var second = generator.GenerateServerCertificate(loaded, "second", ["localhost"]);
            Assert.Equal(ca.Subject, second.Issuer);
        }
        finally
        {
            folder.Delete(true);
        }
    }
}
