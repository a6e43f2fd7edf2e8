/*
 * Base class for event-sourced aggregates: subclasses register hydrators that apply events to
 * their state and processors that turn commands into events. Process checks a command against the
 * accumulated validation results and, if it is valid and has a processor, opens a fresh command
 * context and runs the processor. The processor calls AddEvent, which stamps the event through the
 * context, updates snapshot metadata, applies it via HydrateWith and recomputes success.
 * HydrateWith also replays stored history. SaveAsync and DeleteAsync hand a successful aggregate
 * to a repository and adopt the version number it returns.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Logging.Diagram;
using FluentValidation.Results;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Contract.Infrastructure.Commands;

public abstract class AggregateBase
{
    /// <summary>
    /// May be null; FillSnapshot skips snapshot updates in that case, but ResetSnapshot
    /// dereferences it.
    /// </summary>
    public abstract ISnapshot Snapshot { get; protected set; }

    /// <summary>
    /// Keyed by the exact runtime command type; Dictionary.Add throws if the same type is
    /// registered twice.
    /// </summary>
    private readonly Dictionary<Type, Action<ICommand>> _commandRegistry = new();

    /// <summary>
    /// Looked up by exact runtime event type, so an event whose type derives from a registered one
    /// is not applied.
    /// </summary>
    private readonly Dictionary<Type, Action<IAggregateEvent>> _eventRegistry = new();
    /// <summary>
    /// Exceptions and validation failures accumulate over the instance's lifetime and are never
    /// cleared here, so one Error-severity failure blocks every later command.
    /// </summary>
    private readonly List<Exception> _exceptions = new();
    private readonly List<ValidationResult> _validationFailures = new();

    /// <summary>
    /// The initial context has no CurrentCommand, so events added before any command are stored
    /// without being stamped.
    /// </summary>
    protected AggregateCommandContext CommandContext { get; set; } = new();

    protected AggregateBase(ILogger logger)
    {
        Logger = logger;
        // Stays -1 until HydrateWith or a successful save assigns a version.
        VersionNumber = -1;
    }

    protected ILogger Logger { get; }

    public Guid Id { get; private set; }
    public long VersionNumber { get; private set; }

    /// <summary>
    /// Wraps the live dictionary, so later registrations show through the returned view.
    /// </summary>
    public ReadOnlyDictionary<Type, Action<IAggregateEvent>> Registry =>
        new(_eventRegistry);

    /// <summary>
    /// Holds only the events of the current command context, which SetNewCommandContext replaces.
    /// </summary>
    public IReadOnlyList<IAggregateEvent> Events => CommandContext.Events.AsReadOnly();

    public bool IsSuccessful { get; private set; }
    public bool IsPersisted { get; private set; }
    public bool IsValid { get; private set; }
    public bool IsDeleted { get; protected set; }
    public int NumberOfEventsProcessed { get; set; }
    public bool ForceSuccessful { get; set; }

    /// <summary>
    /// Warnings and other non-Error severities do not make the aggregate invalid.
    /// </summary>
    private bool NoValidationsWithErrorSeverity =>
        _validationFailures.All(item => item.Severity != ValidationErrorEnumeration.Error);

    private bool NoExceptions => !Exceptions.Any();

    public IReadOnlyList<ValidationResult> ValidationResult => _validationFailures.AsReadOnly();

    public IReadOnlyList<Exception> Exceptions => _exceptions.AsReadOnly();

    /// <summary>
    /// The identification uses the current Id, so Id must already be set.
    /// </summary>
    protected TSnapshot CreateSnapshot<TSnapshot>()
        where TSnapshot : ISnapshot, new()
    {
        var snapshot = new TSnapshot
        {
            VersionNumber = 0,
            CorrelationId = Guid.Empty,
            Identification = new AggregateIdentification(Id, typeof(TSnapshot).Name),
            Created = DateTimeOffset.Now,
            EventId = Guid.NewGuid()
        };
        return snapshot;
    }

    /// <summary>
    /// Starts an empty snapshot that keeps the current snapshot's version, correlation,
    /// identification and event id but gets a new Created time.
    /// </summary>
    protected TSnapshot ResetSnapshot<TSnapshot>()
        where TSnapshot : ISnapshot, new()
    {
        var snapshot = new TSnapshot
        {
            VersionNumber = Snapshot.VersionNumber,
            CorrelationId = Snapshot.CorrelationId,
            Identification = Snapshot.Identification,
            Created = DateTimeOffset.Now,
            EventId = Snapshot.EventId
        };
        return snapshot;
    }


    /// <summary>
    /// A command marked with CreateNewInstanceOfAggregate yields version -1 instead of its own
    /// version. GetIdentification also overwrites Id with the command's aggregate id.
    /// </summary>
    protected TEvent ToEvent<TEvent>(ICommand command)
        where TEvent : EventBase, new()
    {
        var version = command.VersionNumber;
        var aggregateAttribute = command.GetType().GetCustomAttribute<BelongsToAggregateAttribute>(false);
        if (aggregateAttribute != null && aggregateAttribute.CreateNewInstanceOfAggregate)
            version = -1;

        var aggregateEvent = new TEvent
        {
            Identification = GetIdentification(command.AggregateId),
            CorrelationId = command.CorrelationId,
            Created = DateTimeOffset.Now,
            EventId = Guid.NewGuid(),
            VersionNumber = version,
            IgnoreConcurrency = command.IgnoreConcurrency
        };
        return aggregateEvent;
    }

    [Obsolete("Please use CommandContext and just use AddEvent!")]
    protected TEvent ToEvent<TEvent>(ICommunicationObject communicationObject)
        where TEvent : EventBase, new()
    {
        if (communicationObject is ICommand command) return ToEvent<TEvent>(command);

        
        // Non-command objects advance the version by one, e.g. version 4 gives an event at version
        // 5.
        var version = communicationObject.VersionNumber +1;


        var aggregateEvent = new TEvent
        {
            Identification = GetIdentification(communicationObject.AggregateId),
            CorrelationId = communicationObject.CorrelationId,
            Created = DateTimeOffset.Now,
            EventId = Guid.NewGuid(),
            VersionNumber = version,
            IgnoreConcurrency = communicationObject.IgnoreConcurrency
        };
        return aggregateEvent;
    }

    protected TCommand ToCommand<TCommand>(ICommunicationObject @event)
        where TCommand : CommandBase, new()
    {
        // The command is pre-marked as validated with no results, so AddCommandValidations adds no
        // failures for it.
        var version = @event.VersionNumber + 1;
        var command = new TCommand
        {
            AggregateId = @event.AggregateId,
            CorrelationId = @event.CorrelationId,
            IsValidated = true,
            ValidationResult = new List<ValidationResult>(),
            VersionNumber = version,
            IgnoreConcurrency = @event.IgnoreConcurrency
        };
        return command;
    }

    protected AggregateIdentification GetIdentification(Guid id)
    {
        // Side effect: every identification request also moves the aggregate's Id.
        Id = id;
        return new AggregateIdentification(Id, GetType().Name);
    }

    /// <summary>
    /// Success needs at least one event in the current context, no Error-severity validation and no
    /// exception; an event plus a warning-only failure still succeeds.
    /// </summary>
    private void CheckSuccess()
    {
        var hasEvents = Events.Any();
        IsValid = NoValidationsWithErrorSeverity;
        IsSuccessful = hasEvents && IsValid && NoExceptions;
    }

    public IAggregateEvent AddEvent(IAggregateEvent @event)
    {
        // The context must stamp the version first, because FillSnapshot reads it and HydrateWith
        // copies it into VersionNumber.
        CommandContext.AddEvent(@event, GetIdentification(Id));
        FillSnapshot(@event);
        HydrateWith(@event);
        Logger.LogDiagramArrow(@event.CorrelationId,@event.GetType().Name, "Event",
            GetType().Name,
            Id.ToString(),
            GetType().Name,
            Id.ToString(),
            @event);
        CheckSuccess();
        return @event;
    }


    private void FillSnapshot(IAggregateEvent @event)
    {
        if (Snapshot == null) return;

        // Hydrating this snapshot later restores VersionNumber to one past its last event, e.g. an
        // event at 3 gives a snapshot restarting at 4.
        Snapshot.RestartWithVersionNumber = @event.VersionNumber + 1;
        Snapshot.CorrelationId = @event.CorrelationId;
        Snapshot.Identification = new AggregateIdentification(@event.AggregateId, Snapshot.GetType().Name);
    }

    public void AddException<T>(T exception)
        where T : Exception
    {
        _exceptions.Add(exception);
        CheckSuccess();
    }

    public void AddValidationFailure(ValidationFailure failure)
    {
        _validationFailures.Add(failure.ToValidationResult());
        CheckSuccess();
    }

    protected void RegisterHydrator<T>(Action<T> action)
        where T : IAggregateEvent
    {
        // Wraps the typed action so the registry can call it with the base interface; the cast
        // assumes the key matches the runtime type.
        _eventRegistry.Add(typeof(T), x => { action((T)x); });
    }

    protected void RegisterProcessor<T>(Action<T> action)
        where T : ICommand
    {
        _commandRegistry.Add(typeof(T), x => { action((T)x); });
    }

    public void HydrateWith(IEnumerable<IAggregateEvent> events)
    {
        foreach (var hydrateEvent in events) HydrateWith(hydrateEvent);
    }

    public void HydrateWith(IAggregateEvent @event)
    {
        // Counts every event, snapshots included, even when no hydrator is registered.
        NumberOfEventsProcessed++;
        Id = @event.AggregateId;
        if (@event is ISnapshot snapshot)
        {
            VersionNumber = snapshot.RestartWithVersionNumber;
            // A snapshot replaces the stored snapshot wholesale and bypasses the hydrator
            // registry.
            Snapshot = snapshot;
            return;
        }

        VersionNumber = @event.VersionNumber;
        var type = @event.GetType();
        if (_eventRegistry.ContainsKey(type)) _eventRegistry[type](@event);
    }

    public AggregateBase Process(ICommand command)
    {
        var type = command.GetType();
        // Only recorded here; IsValid is recomputed by AddCommandValidations on the next step.
        if (IsDeleted)
            _validationFailures.Add(new ValidationResult
            {
                ErrorCode = type.Name + "-base-7",
                ErrorMessage = "Already deleted.",
                Severity = ValidationErrorEnumeration.Error
            });

        AddCommandValidations(command);

        // IsValid reflects all failures gathered so far, not just this command's.
        if (!IsValid) return this;

        // An unregistered command leaves the previous context and its events in place.
        if (!_commandRegistry.ContainsKey(type)) return this;
        try
        {
            // The context is replaced before the processor runs, so events from an earlier command
            // are discarded even if this one throws.
            SetNewCommandContext(command);
            _commandRegistry[type](command);
        }
        catch (Exception e)
        {
            Logger.LogError(e, "Handling command {@Command} failed", command);
            throw;
        }

        return this;
    }

    protected void AddCommandValidations<T>(T command)
        where T : ICommand
    {
        // Commands that never passed validation are rejected with an Error-severity result.
        if (!command.IsValidated)
            _validationFailures.Add(new ValidationResult
            {
                ErrorCode = "App_1",
                ErrorMessage = "No Validation applied to Command",
                Severity = ValidationErrorEnumeration.Error
            });

        foreach (var commandValidation in command.ValidationResult) _validationFailures.Add(commandValidation);

        CheckSuccess();
    }

    public async Task<AggregateBase> SaveAsync(IAggregateRepository storeRepository)
    {
        // Returns without persisting and without changing IsPersisted or VersionNumber.
        if (ForceSuccessful) return this;
        if (!IsSuccessful) return this;

        var persistAsync = await storeRepository.PersistAsync(this).ConfigureAwait(false);

        // Any exception from the repository makes IsSuccessful false, leaving IsPersisted false
        // and VersionNumber unchanged.
        foreach (var exception in persistAsync.Exceptions) AddException(exception);

        CheckSuccess();

        IsPersisted = IsSuccessful;
        if (IsPersisted)
            VersionNumber = persistAsync.NextVersionNumber;

        return this;
    }

    public async Task<AggregateBase> DeleteAsync(IAggregateRepository storeRepository)
    {
        // A deleted aggregate is persisted even without new events.
        if (!IsSuccessful && !IsDeleted) return this;

        var persistAsync = await storeRepository.PersistAsync(this).ConfigureAwait(false);

        foreach (var exception in persistAsync.Exceptions) AddException(exception);

        CheckSuccess();

        // A deleted aggregate counts as persisted when the repository reported no exceptions, even
        // though IsSuccessful is false without events.
        IsPersisted = IsSuccessful || (IsDeleted && NoExceptions);
        if (IsPersisted)
            VersionNumber = persistAsync.NextVersionNumber;

        return this;
    }



    protected void SetNewCommandContext(ICommand command)
    {
        CommandContext = new AggregateCommandContext { CurrentCommand = command };
        // Sets Id from the command so that AddEvent does not see an empty aggregate id.
        Id = command.AggregateId;
    }

}
