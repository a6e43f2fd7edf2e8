/*
 * Registers the certificate service and store as shared single instances, and binds the
 * "Certificate" configuration section into options registered as a fixed instance.
 */
namespace NorraVio.ContainerModules;

using Autofac;

using NorraVio.Maintenance.Certificates;
using NorraVio.Maintenance.Certificates.Settings.Certificates;
using NorraVio.Utils.Certificates;

using Microsoft.Extensions.Configuration;

using Serilog;

using Module = Autofac.Module;

public class MaintenanceModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        base.Load(builder);

        builder.RegisterType<CertificatesService>().SingleInstance();
        builder.RegisterType<CertificateStore>().SingleInstance();

        // Reads the static Program.Configuration while the container is built, so it must be
        // loaded before this Load runs.
        CertificateOptions certificateOptions =
            Program.Configuration.GetSection("Certificate")
                .Get<CertificateOptions>();
        builder.RegisterInstance(certificateOptions).SingleInstance();
    }
}
