/*
 * Event-sourced aggregate that turns a CreateDefaultMapping command into a DefaultMappingCreated
 * event carrying the field name, string value and integer value. The private constructor registers
 * the command processor and the event hydrator with AggregateBase. One public constructor replays
 * stored events; the other validates a new command and raises the event only if validation passes.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StringIntegerMappings.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StringIntegerMappings.Events;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StringIntegerMappings.Aggregate;

public class StringIntegerMappingAggregate : AggregateBase
{
    private StringIntegerMappingAggregate(ILogger logger) : base(logger)
    {
        RegisterProcessor<CreateDefaultMapping>(Process);
        RegisterHydrator<DefaultMappingCreated>(Hydrate);
    }

    public StringIntegerMappingAggregate(IEnumerable<IAggregateEvent> events, ILogger logger) : this(logger)
    {
        HydrateWith(events);
    }

    public StringIntegerMappingAggregate(CreateDefaultMapping command, ILogger logger) : this(logger)
    {
        // If validation fails, the constructor returns before any event is added, so an invalid
        // command produces no DefaultMappingCreated.
        AddCommandValidations(command);
        if (!IsValid)
            return;

        var evt = ToEvent<DefaultMappingCreated>(command);
        evt.FieldName = command.FieldName;
        evt.StringValue = command.StringValue;
        evt.IntegerValue = command.IntegerValue;
        AddEvent(evt);
    }

    public override ISnapshot Snapshot
    {
        // No snapshot state is kept: every read builds a new NoSnaphot, and assigning one throws
        // NotSupportedException.
        get => new NoSnaphot();
        protected set => throw new NotSupportedException();
    }

    private void Process(CreateDefaultMapping command)
    {
        var evt = ToEvent<DefaultMappingCreated>(command);
        evt.FieldName = command.FieldName;
        evt.StringValue = command.StringValue;
        evt.IntegerValue = command.IntegerValue;
        AddEvent(evt);
    }

    private void Hydrate(DefaultMappingCreated @event)
    {
    }
}
