using FluentValidation;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Eventstore.Persistance.Commands;
using SollaRix.Server.Handlers;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using SollaRix.Server.Tests.Store;

namespace SollaRix.Server.Tests.Experiment;

/// <summary>
/// The event-sourced command pipeline as the server joins it (validation decorator around
/// CommandHandler&lt;T&gt;), writing through the aggregate repository to the test's own event store.
/// </summary>
public sealed class ExperimentTestKit : IAsyncDisposable
{
    private readonly StoreTestKit _store = new();

    public IAggregateRepository Repository { get; private set; } = null!;

    public static async Task<ExperimentTestKit> StartAsync()
    {
        var kit = new ExperimentTestKit();
        // The same event type map as EventstoreModule builds, over the assembly of the contexts.
        var types = typeof(ComposerAggregate).Assembly.GetTypes()
            .Where(type => type.GetInterfaces().Contains(typeof(IEvent)))
            .ToDictionary(type => type.FullName!, type => type);
        kit.Repository = new AggregateRepository(NullLogger<AggregateRepository>.Instance, await kit._store.ConnectAsync(), types);
        return kit;
    }

    public Task<CommandResult> SendAsync<T>(T command, params IValidator<T>[] validators) where T : ICommand
    {
        var handler = new CommandHandlerValidationDecorator<T>(
            new CommandHandler<T>(Repository, NullLoggerFactory.Instance), validators,
            NullLogger<CommandHandlerValidationDecorator<T>>.Instance);
        return handler.HandleAsync(command);
    }

    public async Task<TAggregate> LoadAsync<TAggregate>(Guid id) where TAggregate : AggregateBase =>
        (TAggregate)Activator.CreateInstance(typeof(TAggregate), await Repository.GetEventsAsync<TAggregate>(id), (ILogger)NullLogger.Instance)!;

    public ValueTask DisposeAsync()
    {
        _store.Dispose();
        return ValueTask.CompletedTask;
    }
}
