/*
 * Keeps the Import read model in step with ImportAggregate events through a catch-up subscription.
 * ImportCreated inserts a fresh entry. Every later handler loads that entry by aggregate id with
 * Single, changes it, upserts it and copies the event's VersionNumber. The entry must therefore
 * exist before any other event for the same import arrives.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.Imports.Aggregate;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.Imports.Events;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.SystemContext.Queries.Imports;

public class ImportReadModelBuilder : CatchupReadModelBuilderBase
{
    private readonly IReadModelReader<Import> _reader;
    private readonly IReadModelWriter<Import> _writer;

    public ImportReadModelBuilder(
        ILogger<ImportReadModelBuilder> logger,
        IReadModelReader<Import> reader,
        IReadModelWriter<Import> writer,
        ICatchupSubscriptionHandler subscription,
        IAggregatePositionRepository<ImportReadModelBuilder> importAggregatePosition, IMediator mediator) : base(
        subscription, logger, mediator)
    {
        _reader = reader;
        _writer = writer;

        Register(importAggregatePosition,
            new ProjectionSettings(typeof(ImportAggregate),
                typeof(ImportReadModelBuilder)));
        
        // Events not handled by a typed handler go to the IAggregateEvent overload, which only
        // advances VersionNumber.
        subscription.NotProcessedCallback = HandleAsync;
        subscription.RegisterEventHandler<ImportCreated>(HandleAsync);
        subscription.RegisterEventHandler<ImportStarted>(HandleAsync);
        subscription.RegisterEventHandler<ImportFinished>(HandleAsync);
        subscription.RegisterEventHandler<ObjectImported>(HandleAsync);
    }

    private Task HandleAsync(IAggregateEvent @event)
    {
        // Single throws if no entry, or more than one, has the aggregate id.
        var import = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        import.VersionNumber = @event.VersionNumber;
        return _writer.UpsertAsync(import);
    }

    private Task HandleAsync(ObjectImported @event)
    {
        // Each event adds one, so three ObjectImported events raise ObjectsImported by 3.
        var import = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        import.ObjectsImported += 1;
        import.VersionNumber = @event.VersionNumber;
        return _writer.UpsertAsync(import);
    }

    private Task HandleAsync(ImportFinished @event)
    {
        // Marks the import done; the count of imported objects is left as is.
        var import = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        import.IsImported = true;
        import.VersionNumber = @event.VersionNumber;
        return _writer.UpsertAsync(import);
    }

    private Task HandleAsync(ImportStarted @event)
    {
        // Copies the event's Version onto the entry; this is a separate field from VersionNumber.
        var import = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        import.Version = @event.Version;
        import.VersionNumber = @event.VersionNumber;
        return _writer.UpsertAsync(import);
    }

    private Task HandleAsync(ImportCreated @event)
    {
        // Creates the entry that the other handlers later look up; the null, false and 0 arguments
        // form its initial state.
        return _writer.UpsertAsync(new Import(@event.AggregateId, @event.VersionNumber, null, false, 0));
    }
}
