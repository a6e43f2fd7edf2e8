/*
 * Writes a measurement header through the stream repository and reports only whether that write
 * succeeded. Unlike the footer handler it publishes nothing, and unlike StreamLogHandler it does
 * no stream id check.
 */
using SollaRix.Server.Contract.Infrastructure.Streams;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Streams.Measurements.MeasurementHeader;

public class MeasurementHeaderHandler : IHandleStream<MeasurementHeader>
{
    private readonly IStreamRepository _repository;

    public MeasurementHeaderHandler(IStreamRepository repository)
    {
        _repository = repository;
    }

    public async Task<StreamResult> HandleAsync(MeasurementHeader data)
    {
        var result = await _repository.PersistAsync(data).ConfigureAwait(false);
        return new StreamResult { IsSuccessful = result.IsSuccessful };
    }
}
