/*
 * Registers the migration executor and repository by their own types with Autofac's default
 * lifetime, which gives a new instance on each resolve.
 */
using Autofac;
using SollaRix.Server.Infrastructure.Postgresql;
using SollaRix.Server.Infrastructure.Postgresql.Migrations;

namespace SollaRix.Server.Configurations;

public class MigrationModule : Autofac.Module
{
    protected override void Load(ContainerBuilder builder)
    {
        base.Load(builder);
        builder.RegisterType<MigrationExecutor>();
        builder.RegisterType<MigrationRepository>();
    }
}
