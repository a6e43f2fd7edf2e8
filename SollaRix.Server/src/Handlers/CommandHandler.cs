using System.Reflection;
using System.Runtime.ExceptionServices;
using SollaRix.Server.Contract.Infrastructure.Commands;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Handlers;

/// <summary>
/// The event-sourced command handler behind every IHandleCommand&lt;T&gt; that has no handler of its
/// own: it finds the aggregate the command belongs to (BelongsToAggregate), creates it from a
/// creating command or rebuilds it from its stored events, lets it process the command and saves
/// the events it raised. CommonModule wraps it in the validation, time span, cache and log
/// decorators.
/// </summary>
public class CommandHandler<T> : IHandleCommand<T> where T : ICommand
{
    private readonly IAggregateRepository _repository;
    private readonly ILoggerFactory _loggerFactory;

    public CommandHandler(IAggregateRepository repository, ILoggerFactory loggerFactory)
    {
        _repository = repository;
        _loggerFactory = loggerFactory;
    }

    public async Task<CommandResult> HandleAsync(T command)
    {
        var commandType = command.GetType();
        var attribute = commandType.GetCustomAttribute<BelongsToAggregateAttribute>(false)
                        ?? throw new InvalidOperationException($"{commandType.Name} names no aggregate (BelongsToAggregate).");
        var aggregateType = attribute.AggregateType;
        var logger = _loggerFactory.CreateLogger(aggregateType);
        var creating = aggregateType.GetConstructor(new[] { commandType, typeof(ILogger) });

        IList<IAggregateEvent>? events = null;
        if (creating == null || !attribute.CreateNewInstanceOfAggregate)
            events = await _repository.GetEventsAsync(aggregateType, command.AggregateId).ConfigureAwait(false);

        AggregateBase aggregate;
        if (creating != null && (attribute.CreateNewInstanceOfAggregate || attribute.CreateIfNotFound && events!.Count == 0))
        {
            aggregate = (AggregateBase)Construct(() => creating.Invoke(new object[] { command, logger }));
        }
        else
        {
            aggregate = (AggregateBase)Construct(() => Activator.CreateInstance(aggregateType, events, logger)!);
            aggregate.Process(command);
        }

        await aggregate.SaveAsync(_repository).ConfigureAwait(false);

        return new CommandResult
        {
            AggregateId = aggregate.Id == Guid.Empty ? command.AggregateId : aggregate.Id,
            VersionNumber = aggregate.VersionNumber,
            // A command that changed nothing (ForceSuccessful) succeeds without events.
            IsSuccessful = aggregate.ForceSuccessful ? aggregate.IsValid : aggregate.IsPersisted,
            ValidationResults = aggregate.ValidationResult
                .Concat(aggregate.Exceptions.Select(exception => exception.ToValidationFailure().ToValidationResult()))
                .ToList()
        };
    }

    private static object Construct(Func<object> construct)
    {
        try
        {
            return construct();
        }
        catch (TargetInvocationException exception) when (exception.InnerException != null)
        {
            ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
            throw;
        }
    }
}
