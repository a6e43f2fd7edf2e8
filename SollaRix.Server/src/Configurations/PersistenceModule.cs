/*
 * Wires persistence into the container: the import service by its interfaces, SharedTransaction by
 * its own type, the Postgres settings and the Postgres components.
 */
using Autofac;
using SollaRix.Server.Configurations.Postgres;
using SollaRix.Server.Infrastructure.Postgresql;
using SollaRix.Server.Tools.Configurations;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Configurations;

public class PersistenceModule : Autofac.Module
{
    protected override void Load(ContainerBuilder builder)
    {
        base.Load(builder);
        builder.RegisterType<ImportService>().AsImplementedInterfaces();
        // No lifetime is given, so every resolve yields a new SharedTransaction rather than one
        // instance shared across consumers.
        builder.RegisterType<SharedTransaction>();
        // The database is created, when missing, before its settings are first handed out.
        builder.RegisterConfiguration<SollaRix.Server.Settings.PostgresSettings>((context, settings) =>
            PostgresRegistrations.CreateDbIfNotExists(settings, context.Resolve<ILogger<PersistenceModule>>()));
        builder.RegisterPostgresComponents();
    }
}
