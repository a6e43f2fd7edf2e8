/*
 * Builds a SeriesExecutionProcessor from a config that carries the series-executing message and
 * its callbacks. Each Create call invokes every injected delegate once, so each processor gets its
 * own chunk writer, position repository, subscription handler, stream repository and logger
 * instead of sharing them with other processors. Before construction, the last stored stream
 * position for the series is read and written to the debug log.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Queries.Stream.Chunk;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Contract.Infrastructure.Streams;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.SeriesExecution;

public class SeriesExecutionProcessorConfig
{
    public ProcessSeriesExecuting SeriesExecuting { get; set; }
    /// <summary>
    /// The null! initialisers only suppress nullability warnings, so a config built without setting
    /// a callback still holds null in that property.
    /// </summary>
    public Func<ProcessSeriesExecuting, Task> SeriesReadyForStreamerCallback { get; set; } = null!;
    public Func<ProcessSeriesExecuting, Task> SeriesCreationStartedCallback { get; set; } = null!;
    public Func<ProcessSeriesExecuting, double, Task> SeriesTransferProgressCallback { get; set; } = null!;
    public Func<ProcessSeriesExecuting, bool, Task<bool>> ProcessFinishedCallback { get; set; } = null!;
}

public class SeriesExecutionProcessorFactory : IFactory<SeriesExecutionProcessor, SeriesExecutionProcessorConfig>
{
    private readonly ILogger<SeriesExecutionProcessorFactory> _logger;
    /// <summary>
    /// Dependencies are held as delegates rather than instances so that each Create call can obtain
    /// fresh objects.
    /// </summary>
    private readonly Func<ILogger<SeriesExecutionProcessor>> _loggerFactory;
    private readonly Func<IStreamChunkWriter> _seriesWriterFactory;
    private readonly Func<IStreamPositionRepository> _measurementPositionFactory;
    private readonly Func<IStreamCatchupSubscriptionHandler> _measurementSubscriptionFactory;
    private readonly Func<IStreamRepository> _streamRepositoryFactory;

    public SeriesExecutionProcessorFactory(ILogger<SeriesExecutionProcessorFactory> logger, Func<ILogger<SeriesExecutionProcessor>> loggerFactory, Func<IStreamChunkWriter> seriesWriterFactory, Func<IStreamPositionRepository> measurementPositionFactory, Func<IStreamCatchupSubscriptionHandler> measurementSubscriptionFactory, Func<IStreamRepository> streamRepositoryFactory)
    {
        _logger = logger;
        _loggerFactory = loggerFactory;
        _seriesWriterFactory = seriesWriterFactory;
        _measurementPositionFactory = measurementPositionFactory;
        _measurementSubscriptionFactory = measurementSubscriptionFactory;
        _streamRepositoryFactory = streamRepositoryFactory;
    }

    public SeriesExecutionProcessor Create(SeriesExecutionProcessorConfig config)
    {
        // The one repository instance is used for the log lookup and is also passed to the
        // processor, so both work through the same object.
        IStreamPositionRepository seriesPosition = _measurementPositionFactory();
        // The position key combines the processor type, series id and measurement id, and -1L is
        // supplied as the fallback value to the lookup.
        _logger.LogDebug("Starting Series Processor {SeriesId} for Measurement {MeasurementId} at position {@Position}",
            config.SeriesExecuting.ResponseId, config.SeriesExecuting.MeasurementId, seriesPosition.GetLastPosition(new StreamPositionPrimaryKey(typeof(SeriesExecutionProcessor), config.SeriesExecuting.SeriesId, config.SeriesExecuting.MeasurementId), -1L));

        // Each remaining factory is invoked once here, and the config is passed through unchanged.
        return new SeriesExecutionProcessor(config, _measurementSubscriptionFactory(),
            seriesPosition, _seriesWriterFactory(), _streamRepositoryFactory(), _loggerFactory());
    }
}
