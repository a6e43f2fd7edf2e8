/*
 * Event-sourced aggregate for a named default value. A CreateDefaultValue command is handled
 * either by the creating constructor after command validation or by the registered processor.
 * Either path appends a DefaultValueCreated event holding the command's name and value. Rebuilding
 * from stored events replays them through HydrateWith, and no snapshot is kept.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.DefaultValues.Commands;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.DefaultValues.Events;
using FluentValidation;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.DefaultValues.Aggregate;
public class DefaultValueAggregate : AggregateBase
{
    /// <summary>
    /// Both public constructors chain here, so the processor and hydrator are registered before any
    /// hydration or command handling.
    /// </summary>
    private DefaultValueAggregate(ILogger logger): base(logger)
    {
        RegisterProcessor<CreateDefaultValue>(Process);
        RegisterHydrator<DefaultValueCreated>(Hydrate);
    }

    public DefaultValueAggregate(IEnumerable<IAggregateEvent> events, ILogger logger) : this(logger)
    {
        HydrateWith(events);
    }

    public DefaultValueAggregate(CreateDefaultValue command, ILogger logger) : this(logger)
    {
        AddCommandValidations(command);
        // ReSharper disable once InvertIf
        if (!IsValid)
        {
            // An invalid command yields no event, only the failures recorded by
            // AddCommandValidations.
            return;
        }

        var @event = ToEvent<DefaultValueCreated>(command);
        @event.Name = command.Name;
        @event.Value = command.Value;
        AddEvent(@event);
    }

    public override ISnapshot Snapshot
    {
        get => new NoSnaphot();
        // Assigning a snapshot is unsupported, and the getter builds a new NoSnaphot on each read.
        protected set => throw new NotSupportedException();
    }

    /// <summary>
    /// Maps the command to an event the same way as the creating constructor, but makes no
    /// validation call itself.
    /// </summary>
    private void Process(CreateDefaultValue command)
    {
        var @event = ToEvent<DefaultValueCreated>(command);
        @event.Name = command.Name;
        @event.Value = command.Value;
        AddEvent(@event);
    }
    /// <summary>
    /// Empty, so replaying DefaultValueCreated restores no name or value on the rebuilt instance.
    /// </summary>
    private void Hydrate(DefaultValueCreated @event)
    {
    }
}
