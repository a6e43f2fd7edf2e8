using Autofac;
using SollaRix.Server.SignalR;

namespace SollaRix.Server.ContainerModules;

/// <summary>
/// The notifier the read models and sagas of the event-sourced side send their SignalR
/// notifications through (NotificationClient, without the queue decorator: nothing starts its loop).
/// </summary>
public class SignalRModule : Autofac.Module
{
    protected override void Load(ContainerBuilder builder)
    {
        builder.RegisterType<SignalRSerializationService>().As<ISignalRSerializationService>().SingleInstance();
        builder.RegisterType<NotificationClient>().AsImplementedInterfaces().SingleInstance();
    }
}
