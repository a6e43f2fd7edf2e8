/*
 * Answers whether a recorded series measurement can currently be streamed. It reads the stored
 * series information through a freshly created chunk reader, then sets CanStream from the live
 * processor registry. If no processor is registered, it uses the recorded duration instead.
 * Failures are logged and rethrown.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Scripts;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Stream.Chunk;

using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.SeriesInformations;

public class GetSeriesInformation : IHandleSingleQuery<SeriesInformationQuery, SeriesInformation>
{
    private readonly ILogger<GetSeriesInformation> _logger;
    private readonly ISeriesExecutionRegistry _seriesRegistry;
    /// <summary>
    /// Invoked once per query, so each request works with its own chunk reader instance.
    /// </summary>
    private readonly Func<IStreamChunkReader> _readerFactory;

    public GetSeriesInformation(ILogger<GetSeriesInformation> logger,
                                ISeriesExecutionRegistry seriesRegistry,
                                Func<IStreamChunkReader> readerFactory)
    {
        _logger = logger;
        _seriesRegistry = seriesRegistry;
        _readerFactory = readerFactory;
    }

    public async Task<SeriesInformation> HandleAsync(SeriesInformationQuery query, CancellationToken token)
    {
        try
        {
            var reader = _readerFactory();
            // The processor comes back null when no execution is registered for this series and
            // measurement pair.
            var processor = _seriesRegistry.GetProcessor(query.SeriesId, query.MeasurementId);
            var response = await reader.GetSeriesInformationAsync(query.SeriesId, query.MeasurementId).ConfigureAwait(false);
            if (processor is not null)
            {
                // A registered processor allows streaming only while it is not transferring.
                response.CanStream = !processor.IsTransferring;
            }
            else
            {
                // With no processor, streaming depends on recorded data: a last recorded span of
                // 00:00:05 gives true, and TimeSpan.Zero gives false.
                response.CanStream = response.LastRecordedTimeSpan > TimeSpan.Zero;
            }


            _logger.LogInformation("Getting new Information for Stream. SeriesId: {SeriesId}, MeasurementId: {MeasurementId}, latest recorded time:{LastRec}", query.SeriesId, query.MeasurementId, response.LastRecordedTimeSpan);

            return response;
        }
        catch (Exception exception)
        {
            // The query object is logged as structured data. The bare throw then rethrows with the
            // original stack trace.
            _logger.LogError(exception, "Error getting Series Information. Query: {@Query}", query);
            throw;
        }
    }
}

/// <summary>
/// Identifies the series and measurement to inspect. CorrelationId is init-only, while the two ids
/// can be reassigned.
/// </summary>
public class SeriesInformationQuery : IQuery
{
    public Guid SeriesId { get; set; }
    public Guid MeasurementId { get; set; }
    public Guid CorrelationId { get; init; }
}
