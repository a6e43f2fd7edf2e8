/*
 * Builds the server's command and read model pipeline for one test, on a StoreTestKit event store
 * and a fresh read model database. StartAsync connects to the store, indexes every event type by
 * full name and registers the stores, repositories, subscriptions and the decorated command
 * handler in an Autofac container; the caller's registrations come last. Tests then send commands
 * with SendAsync, start builders and sagas with StartBuilderAsync, and poll read models with
 * WaitForAsync. Disposal stops the started builders before it disposes the container and the
 * store.
 */
using System.Reflection;
using Autofac;
using Autofac.Extensions.DependencyInjection;
using EventStore.ClientAPI;
using FluentValidation;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using MongoDB.Driver;
using Polly.Registry;
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Contract.Notification.Internal.Readmodel;
using SollaRix.Server.Handlers;
using SollaRix.Server.Readmodel.Queries.MongoDb;
using SollaRix.Server.Readmodel.Subscriptions.AggregateSubscriptions;
using SollaRix.Server.Readmodel.Subscriptions.Position;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate;
using SollaRix.Server.Tests.Store;

namespace SollaRix.Server.Tests.Contexts;

/// <summary>
/// The server's event-sourced pipeline for one test: an event store and a read model database of
/// its own, and a container with the command registrations of SollaRix.Server ContainerModules/CommonModule
/// (open generic CommandHandler, validators, the log/cache/time span/validation decorators,
/// DynamicHandler) and the store registrations of EventstoreModule and MongoDbModule.
/// </summary>
public sealed class ContextTestKit : IAsyncDisposable
{
    /// <summary>
    /// The assembly that holds the server's contexts, found through DeviceAggregate; its validators
    /// and event types are registered from it.
    /// </summary>
    private static readonly Assembly Contexts = typeof(DeviceAggregate).Assembly;
    /// <summary>
    /// Owns this test's event store connection and credentials; it is disposed last.
    /// </summary>
    private readonly StoreTestKit _store = new();
    /// <summary>
    /// Builders started through StartBuilderAsync, kept so DisposeAsync can stop them.
    /// </summary>
    private readonly List<ReadModelBuilderBase> _builders = new();

    /// <summary>
    /// Private, so a kit can only be made through StartAsync, which also sets Container.
    /// </summary>
    private ContextTestKit()
    {
    }

    public IContainer Container { get; private set; } = default!;
    /// <summary>
    /// Each kit gets its own new read model database, so tests never see each other's read models.
    /// </summary>
    public IMongoDatabase Database { get; } = StoreTestKit.NewReadModelDatabase();

    public static async Task<ContextTestKit> StartAsync(Action<ContainerBuilder>? register = null,
        bool persistSuccessfulCommands = false)
    {
        var kit = new ContextTestKit();
        var connection = await kit._store.ConnectAsync();
        // Maps the full name of every IEvent type in the contexts assembly and the test assembly
        // to its type; this map is registered below as the event type lookup. ToDictionary throws
        // if two such types share a full name.
        var typeResolver = Contexts.GetTypes().Concat(typeof(ContextTestKit).Assembly.GetTypes())
            .Where(type => type.GetInterfaces().Contains(typeof(IEvent)))
            .ToDictionary(type => type.FullName!, type => type);

        var services = new ServiceCollection().AddLogging().AddMemoryCache();
        var builder = new ContainerBuilder();
        // Populate brings the logging and memory cache registrations into the Autofac container.
        builder.Populate(services);
        builder.RegisterInstance(StoreTestKit.Mediator()).As<IMediator>();
        builder.RegisterInstance(connection).As<IEventStoreConnection>();
        builder.RegisterInstance(typeResolver).As<IDictionary<string, Type>>();
        // EventstoreModule's repository; looked up by name while SollaRix.Server.Eventstore still lists it as left out.
        var repository = Type.GetType("SollaRix.Server.Eventstore.Persistance.Commands.AggregateRepository, SollaRix.Server.Eventstore")
                         ?? throw new InvalidOperationException("SollaRix.Server.Eventstore AggregateRepository is not in the build.");
        builder.RegisterType(repository).As<IAggregateRepository>();
        builder.RegisterInstance(kit.Database).As<IMongoDatabase>();
        // One Mongo repository type serves as both reader and writer of read models.
        builder.RegisterGeneric(typeof(MongoReadModelRepository<>)).As(typeof(IReadModelReader<>));
        builder.RegisterGeneric(typeof(MongoReadModelRepository<>)).As(typeof(IReadModelWriter<>));
        builder.RegisterGeneric(typeof(MongoAggregatePositionRepository<>)).As(typeof(IAggregatePositionRepository<>));
        builder.RegisterInstance(StoreTestKit.Policies()).As<IPolicyRegistry<CommandPolicyEnum>>();
        builder.RegisterInstance(kit._store.Credentials);
        builder.RegisterInstance(kit._store.Projections());
        builder.RegisterType<EventstoreProjectionSynchronizer>().As<IEventstoreProjectionSynchronizer>();
        builder.RegisterType<CatchupSubscriptionHandler>().As<ICatchupSubscriptionHandler>();
        builder.RegisterType<VolatileSubscriptionHandler>().As<IVolatileSubscriptionHandler>();

        // As CommonModule registers the event-sourced command pipeline.
        builder.RegisterAssemblyTypes(Contexts).AsClosedTypesOf(typeof(IValidator<>));
        // One DynamicHandler is shared by the whole container.
        builder.RegisterType<DynamicHandler>().AsImplementedInterfaces().SingleInstance();
        builder.RegisterGeneric(typeof(CommandHandler<>)).AsImplementedInterfaces();
        // Autofac applies decorators in registration order, each wrapping the ones before it. A
        // command therefore meets validation first, then the time span, cache and log decorators,
        // and reaches CommandHandler last.
        builder.RegisterGenericDecorator(typeof(CommandHandlerLogDecorator<>), typeof(IHandleCommand<>));
        builder.RegisterGenericDecorator(typeof(CommandHandlerCacheDecorator<>), typeof(IHandleCommand<>));
        builder.RegisterGenericDecorator(typeof(CommandHandlerTimeSpanDecorator<>), typeof(IHandleCommand<>));
        builder.RegisterGenericDecorator(typeof(CommandHandlerValidationDecorator<>), typeof(IHandleCommand<>));
        // Registered last, the persister wraps all the other decorators and sees each command's
        // final result.
        if (persistSuccessfulCommands)
            builder.RegisterGenericDecorator(typeof(CommandHandlerSuccessfulCommandPersister<>), typeof(IHandleCommand<>));

        // Runs after the standard registrations, so a test's own registration of a service
        // replaces the default one.
        register?.Invoke(builder);
        kit.Container = builder.Build();
        return kit;
    }

    /// <summary>
    /// A handler chain is resolved for each call.
    /// </summary>
    public Task<CommandResult> SendAsync<T>(T command) where T : ICommand =>
        Container.Resolve<IHandleCommand<T>>().HandleAsync(command);

    /// <summary>Starts a read model builder or saga as the server does in its restore round.</summary>
    public async Task<T> StartBuilderAsync<T>() where T : ReadModelBuilderBase
    {
        // The test must have registered the builder type, because Resolve fails for types that are
        // not registered.
        var builder = Container.Resolve<T>();
        _builders.Add(builder);
        // RestorePriority is read by reflection because it is not public. If the property is
        // missing, the null-forgiving operators let this fail with a NullReferenceException.
        var priority = (int)typeof(ReadModelBuilderBase)
            .GetProperty("RestorePriority", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(builder)!;
        // Sending StartReadmodels with the builder's own priority starts it as the server's
        // restore round would.
        await builder.Handle(new StartReadmodels(priority), CancellationToken.None);
        return builder;
    }

    public IQueryable<T> ReadModels<T>() where T : ResponseBase => Container.Resolve<IReadModelReader<T>>().Get();

    public async Task<T> WaitForAsync<T>(Func<T, bool> condition) where T : ResponseBase
    {
        // Polls until some read model meets the condition, then queries again to return the first
        // match.
        await StoreTestKit.WaitUntilAsync(() => ReadModels<T>().AsEnumerable().Any(condition));
        return ReadModels<T>().AsEnumerable().First(condition);
    }

    /// <summary>
    /// Builds a command for the given aggregate with a fresh correlation id; the version is 0
    /// unless one is given.
    /// </summary>
    public static T Command<T>(Guid aggregateId, long versionNumber = 0) where T : CommandBase, new() =>
        new() { AggregateId = aggregateId, VersionNumber = versionNumber, CorrelationId = Guid.NewGuid() };

    public async ValueTask DisposeAsync()
    {
        // Builders stop first, so no subscription is still using the container or the store when
        // those are disposed.
        foreach (var builder in _builders) await builder.StopAsync(CancellationToken.None);
        await Container.DisposeAsync();
        _store.Dispose();
    }
}
