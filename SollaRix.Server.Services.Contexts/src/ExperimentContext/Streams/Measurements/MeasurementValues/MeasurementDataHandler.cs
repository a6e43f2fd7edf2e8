/*
 * Persists each incoming measurement value list through the injected stream repository and reports
 * only whether that persistence succeeded.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Streams;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Streams.Measurements.MeasurementValues;

public class MeasurementDataHandler : IHandleStream<MeasurementValueList>
{
    private readonly IStreamRepository _repository;
        
    public MeasurementDataHandler(IStreamRepository repository)
    {
        _repository = repository;
    }

    public async Task<StreamResult> HandleAsync(MeasurementValueList measurementValueList)
    {
        var result = await _repository.PersistAsync(measurementValueList).ConfigureAwait(false);
        // Only the success flag is carried over; anything else on the repository result is
        // dropped.
        return new StreamResult { IsSuccessful = result.IsSuccessful };
    }

}
