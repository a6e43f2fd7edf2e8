/*
 * Registers SSHRunner under its interfaces without SingleInstance, so each resolve or factory call
 * creates a new runner.
 */
using Autofac;
using SollaRix.Server.Utils.Server.SSHScriptRunner;

namespace SollaRix.Server.Configurations;

public class UtilsModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        base.Load(builder);
        builder
            .RegisterType<SSHRunner>()
            .AsImplementedInterfaces()
            ;
    }
}
