/*
 * Stores a measurement footer and then announces it. HandleAsync writes the footer through the
 * stream repository, publishes a MeasurementClosed notification carrying that footer through
 * MediatR, and returns the repository's success flag.
 */
using SollaRix.Server.Contract.Infrastructure.Streams;
using SollaRix.Server.Contract.Notification.Internal.Stream;
using MediatR;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Streams.Measurements.MeasurementFooter;

public class MeasurementCloseHandler : IHandleStream<Contract.Infrastructure.Streams.MeasurementFooter>
{
    private readonly IStreamRepository _repository;
    private readonly IMediator _mediator;

    public MeasurementCloseHandler(IStreamRepository repository, IMediator mediator)
    {
        _repository = repository;
        _mediator = mediator;
    }

    public async Task<StreamResult> HandleAsync(Contract.Infrastructure.Streams.MeasurementFooter data)
    {
        var result = await _repository.PersistAsync(data).ConfigureAwait(false);

        // The notification is published even when the write failed, so notification handlers run
        // whatever the stored result was.
        await _mediator.Publish(new MeasurementClosed {Footer = data}).ConfigureAwait(false);
        return new StreamResult { IsSuccessful = result.IsSuccessful };
    }
}
