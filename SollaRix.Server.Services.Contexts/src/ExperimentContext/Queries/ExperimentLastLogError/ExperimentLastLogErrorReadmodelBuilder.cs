/*
 * Projects the error-log visibility events of experiment execution channels into a read model that
 * holds the latest visible error for each measurement. The constructor registers the projection
 * for that aggregate with the base builder and subscribes one handler per event. A visible event
 * replaces any stored entry for the measurement with a new one built from the event. A hidden
 * event removes the entry, so a measurement has at most one entry, and none while its error is
 * hidden.
 */
using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentLastLogError;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Events;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.ExperimentLastLogError;

public class ExperimentLastLogErrorReadmodelBuilder
    : CatchupReadModelBuilderBase
{
    private readonly IReadModelReader<LastErrorResponse> _reader;
    private readonly IReadModelWriter<LastErrorResponse> _writer;

    public ExperimentLastLogErrorReadmodelBuilder(ILogger<ExperimentLastLogErrorReadmodelBuilder> logger,
        IReadModelWriter<LastErrorResponse> writer, IReadModelReader<LastErrorResponse> reader,
        ICatchupSubscriptionHandler subscription, IAggregatePositionRepository<ExperimentLastLogErrorReadmodelBuilder> position,
        IMediator mediator)
        : base(subscription, logger, mediator)
    {
        _writer = writer;
        _reader = reader;
        // Register passes the position store and the projection settings naming the source
        // aggregate to the base class.
        Register(position,
            new ProjectionSettings(new[] { typeof(ExperimentExecutionChannelAggregate) },
                typeof(ExperimentLastLogErrorReadmodelBuilder)));
        subscription.RegisterEventHandler<LastErrorLogVisible>(HandleAsync);
        subscription.RegisterEventHandler<LastErrorLogHidden>(HandleAsync);
    }

    private async Task HandleAsync(LastErrorLogHidden @event)
    {
        // When no entry is stored for the measurement, the event is simply ignored.
        var lastLogError = _reader.Get().FirstOrDefault(item => item.ResponseId == @event.MeasurementId);
        if (lastLogError != null)
        {
            await _writer.DeleteAsync(lastLogError).ConfigureAwait(false);
        }
    }

    private async Task HandleAsync(LastErrorLogVisible @event)
    {
        var lastLogError = _reader.Get().FirstOrDefault(item => item.ResponseId == @event.MeasurementId);

        // Deleting first means the upsert writes a new record with version 0 instead of updating
        // the old one.
        if (lastLogError != null)
        {
            await _writer.DeleteAsync(lastLogError).ConfigureAwait(false);
        }

        await _writer.UpsertAsync(new LastErrorResponse(@event.MeasurementId, 0L)
        {
            Created = @event.Created,
            Message = @event.Message,
            Severity = @event.Severity,
            NumberOfErrors = @event.NumberOfErrors,
            TimeFromHardware = @event.TimeFromHardware
        }).ConfigureAwait(false);
    }
}
