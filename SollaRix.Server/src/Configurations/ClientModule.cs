/*
 * Autofac module for client-facing services: client setup settings, the update info service,
 * command and query type lookup, the subscription manager and the generic entity service.
 */
using Autofac;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.ClientUpdate.Queries;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Types;
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Notifications;
using SollaRix.Server.Tools.Configurations;
using SollaRix.Server.ClientUpdate;

namespace SollaRix.Server.Configurations;

public class ClientModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        base.Load(builder);

        builder.RegisterConfiguration<ClientSetupSettings>();

        // No lifetime is given, so a new instance is created per resolve.
        builder.RegisterType<GetClientUpdateInfoService>().AsImplementedInterfaces();

        // Each TypeFinder is built once by a lambda, with no container dependencies, and shared
        // for the container's lifetime.
        builder.Register(_ => new TypeFinder<ICommand>()).AsImplementedInterfaces().SingleInstance();
        builder.Register(_ => new TypeFinder<IQuery>()).AsImplementedInterfaces().SingleInstance();

        builder.RegisterType<SubscriptionManager>().SingleInstance();
        
        builder.RegisterType<GenericEntityService>().AsImplementedInterfaces().SingleInstance();
    }

}
