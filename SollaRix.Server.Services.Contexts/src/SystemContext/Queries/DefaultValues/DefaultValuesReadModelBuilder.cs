/*
 * Projects DefaultValueAggregate events into DefaultValue read-model entries through a catch-up
 * subscription. Only DefaultValueCreated is handled; each one writes a whole entry from the
 * event's id, version, name and value.
 */
using System.Threading.Tasks;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.DefaultValues.Aggregate;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.DefaultValues.Events;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.SystemContext.Queries.DefaultValues;

public class DefaultValuesReadModelBuilder : CatchupReadModelBuilderBase
{
    private readonly IReadModelWriter<DefaultValue> _writer;

    public DefaultValuesReadModelBuilder(
        ILogger<DefaultValuesReadModelBuilder> logger,
        IReadModelWriter<DefaultValue> writer,
        ICatchupSubscriptionHandler subscription, IAggregatePositionRepository<DefaultValuesReadModelBuilder> position,
        IMediator mediator) : base(
        subscription, logger, mediator)
    {
        RestorePriority = 100;
        _writer = writer;

        // Register receives the position repository together with the aggregate and builder types
        // this projection follows.
        Register(position, new ProjectionSettings(
            typeof(DefaultValueAggregate),
            typeof(DefaultValuesReadModelBuilder)));

        subscription.RegisterEventHandler<DefaultValueCreated>(HandleAsync);
    }

    private Task HandleAsync(DefaultValueCreated @event)
    {
        // Upsert writes or overwrites the entry, so the handler needs no prior lookup.
        return _writer.UpsertAsync(new DefaultValue(@event.AggregateId, @event.VersionNumber, @event.Name, @event.Value));
    }
}
