/*
 * Converts the raw stream log entries of one measurement into MeasurementLogDataEntry read models
 * and upserts them into that measurement's own collection. The constructor binds the writer to the
 * collection and creates an index on severity and hardware time. WriteAsync then converts each
 * entry, carrying forward the last valid hardware time whenever an entry's time text cannot be
 * parsed.
 */
using System.Collections.Concurrent;
using System.Globalization;

using Microsoft.Extensions.Logging;

using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Saga.StreamLogExecutions;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.ExperimentContext.Streams.Logs;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.StreamLogExecutions;

public class StreamLogExecutionWriter
{
    private readonly ILogger<StreamLogExecutionProcessor> _logger;
    private readonly IReadModelWriter<Contract.Contexts.ExperimentContext.Saga.StreamLogExecutions.MeasurementLogDataEntry> _writer;
    private readonly StreamLogExecution _execution;
    /// <summary>
    /// Last successfully parsed time in seconds, held per writer instance; it starts at 0, so an
    /// unparseable time before any valid one maps to zero.
    /// </summary>
    private double _lastTimeFromHardware;

    public StreamLogExecutionWriter(ILogger<StreamLogExecutionProcessor> logger,
                                    IReadModelWriter<Contract.Contexts.ExperimentContext.Saga.StreamLogExecutions.MeasurementLogDataEntry> writer,
                                    StreamLogExecution execution)
    {
        _logger = logger;
        _writer = writer;
        _execution = execution;
        // Set before CreateIndex, in that order, so the index call runs against this measurement's
        // collection name.
        _writer.CollectionName = StreamLogName.GetCollectionName(execution.MeasurementId);

        // Index named 1: severity ascending, then hardware time descending.
        _writer.CreateIndex(new IndexOptions<Contract.Contexts.ExperimentContext.Saga.StreamLogExecutions.MeasurementLogDataEntry>("1", new List<IndexField<Contract.Contexts.ExperimentContext.Saga.StreamLogExecutions.MeasurementLogDataEntry>>
                                                                                                                                  {
                                                                                                                                      new() { Direction = IndexDirection.Ascending, Expression = item => item.Severity },
                                                                                                                                      new() { Direction = IndexDirection.Descending, Expression = item => item.TimeFromHardware }
                                                                                                                                  }));
    }

    /// <summary>
    /// Returns the entry it stored, for use by the caller.
    /// </summary>
    public async Task<Contract.Contexts.ExperimentContext.Saga.StreamLogExecutions.MeasurementLogDataEntry?> WriteAsync(StreamLogEntry streamLogEntry)
    {
        Contract.Contexts.ExperimentContext.Saga.StreamLogExecutions.MeasurementLogDataEntry? measurementLog = ToLogDataEntry(streamLogEntry);
        await _writer.UpsertAsync(measurementLog).ConfigureAwait(false);
        return measurementLog;
    }

    private Contract.Contexts.ExperimentContext.Saga.StreamLogExecutions.MeasurementLogDataEntry? ToLogDataEntry(StreamLogEntry streamLogEntry)
    {
        // Invariant culture with any number style, so 12.5 reads as 12.5 seconds whatever the
        // server locale. If text such as abc follows a valid 12.5, the entry gets 12.5 seconds and
        // its message gains the INVALID TIME prefix, which also changes the passed StreamLogEntry.
        if (!double.TryParse(streamLogEntry.Time, NumberStyles.Any, CultureInfo.InvariantCulture, out double timeFromHardware))
        {
            timeFromHardware = _lastTimeFromHardware;
            streamLogEntry.Message = "INVALID TIME | " + streamLogEntry.Message;
            _logger.LogError("Invalid Time detected. Setting time to last valid Time. LogEntry:{@LogEntry}", streamLogEntry);
        }
        else
        {
            _lastTimeFromHardware = timeFromHardware;
        }

        return new Contract.Contexts.ExperimentContext.Saga.StreamLogExecutions.MeasurementLogDataEntry
               {
                   ResponseId = streamLogEntry.EventId,
                   MeasurementId = _execution.MeasurementId,
                   Message = streamLogEntry.Message,
                   Created = streamLogEntry.Created,
                   TimeFromHardware = TimeSpan.FromSeconds(timeFromHardware),
                   Severity = ToSeverity(streamLogEntry.Severity)
               };
    }

    /// <summary>
    /// Exact, case-sensitive match: only INFO and WARNING map to lower levels; anything else,
    /// including lower-case info or null, becomes Error.
    /// </summary>
    private static ControllerLogDataSeverity ToSeverity(string severity)
    {
        return severity switch
               {
                   "INFO" => ControllerLogDataSeverity.Information,
                   "WARNING" => ControllerLogDataSeverity.Warning,
                   _ => ControllerLogDataSeverity.Error
               };
    }
}
