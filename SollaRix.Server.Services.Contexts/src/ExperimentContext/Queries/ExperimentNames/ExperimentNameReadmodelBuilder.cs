/*
 * Keeps a single counter record that tracks how many experiments have been created, which is used
 * to generate the next experiment name. The constructor registers the projection on experiment
 * definition events, subscribes to ExperimentCreated and seeds the record if the store is empty.
 * Each creation event raises the counter by one; for example, starting from the seed of 1, two
 * creations leave 3, so the next name ends in E3.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentNames;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Experiment;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.ExperimentNames;

public class ExperimentNameReadmodelBuilder
    : CatchupReadModelBuilderBase
{
    private readonly IReadModelWriter<ExperimentCounter> _writer;
    private readonly IReadModelReader<ExperimentCounter> _reader;

    public ExperimentNameReadmodelBuilder(IReadModelWriter<ExperimentCounter> writer,
        IReadModelReader<ExperimentCounter> reader, IAggregatePositionRepository<ExperimentNameReadmodelBuilder> position,
        ICatchupSubscriptionHandler subscription, ILogger<ExperimentNameReadmodelBuilder> logger,
        IMediator mediator)
        : base(subscription, logger, mediator)
    {
        _writer = writer;
        _reader = reader;
        Register(position, new ProjectionSettings(typeof(ExperimentDefinitionAggregate), typeof(ExperimentNameReadmodelBuilder)));
        subscription.RegisterEventHandler<ExperimentCreated>(HandleAsync);
        // Seeds the counter at 1 on the first start so the first generated name ends in E1. The
        // upsert is waited on, so the counter exists before events are handled.
        if (!_reader.Get().Any())
        {
            _writer.UpsertAsync(new ExperimentCounter(Guid.NewGuid(), 0) { NameCounter = 1 }).GetAwaiter().GetResult();
        }
    }

    private Task HandleAsync(ExperimentCreated @event)
    {
        // Only the first record is read, and the seeding in the constructor makes sure one exists.
        var counter = _reader.Get().First();
        counter.NameCounter++;
        return _writer.UpsertAsync(counter);
    }
}
