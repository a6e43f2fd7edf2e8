/*
 * Writes controller log entries through the log execution writer into a read-model database, then
 * reads them back through the filtered stream log query. Checks how each entry's time and severity
 * are turned into stored values, and that the query filters by severity or by text and returns the
 * newest entries first.
 */
using Microsoft.Extensions.Logging.Abstractions;
using MongoDB.Bson.Serialization;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Saga.StreamLogExecutions;
using SollaRix.Server.Readmodel.Queries.MongoDb;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.StreamLogExecutions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Streams.Logs;
using SollaRix.Server.Tests.Store;

namespace SollaRix.Server.Tests.Experiment.Sagas;

public class StreamLogExecutionTests
{
    [Fact]
    public async Task Controller_log_entries_are_kept_by_severity_and_time_and_served_filtered_newest_first()
    {
        // BSON class maps are process-wide and registering one twice throws, so the check runs
        // under a lock in case another test registers the same map at the same time.
        var database = StoreTestKit.NewReadModelDatabase();
        // As MongoDbModule maps the log entries: the response id is the document id.
        lock (typeof(BsonClassMap))
            if (!BsonClassMap.IsClassMapRegistered(typeof(MeasurementLogDataEntry)))
                BsonClassMap.RegisterClassMap<MeasurementLogDataEntry>(map =>
                {
                    map.AutoMap();
                    map.MapIdProperty(item => item.ResponseId);
                });
        var repository = new MongoReadModelRepository<MeasurementLogDataEntry>(NullLogger<MongoReadModelRepository<MeasurementLogDataEntry>>.Instance, database);
        var execution = new StreamLogExecution(Guid.NewGuid(), 0) { MeasurementId = Guid.NewGuid() };
        var writer = new StreamLogExecutionWriter(NullLogger<StreamLogExecutionProcessor>.Instance, repository, execution);

        StreamLogEntry Entry(string severity, string time, string message) =>
            new() { EventId = Guid.NewGuid(), Created = DateTimeOffset.Now, Severity = severity, Time = time, Message = message };
        await writer.WriteAsync(Entry("INFO", "1.5", "started"));
        await writer.WriteAsync(Entry("WARNING", "2.5", "hot"));
        // The lowercase severity and the time "n/a" are the unreadable inputs. The entry that the
        // writer returns is what the asserts below check.
        var unreadable = await writer.WriteAsync(Entry("info", "n/a", "late"));
        await writer.WriteAsync(Entry("ERROR", "4", "stopped"));

        // An unreadable time keeps the last good one; an unknown severity counts as an error.
        Assert.Equal(TimeSpan.FromSeconds(2.5), unreadable!.TimeFromHardware);
        Assert.Equal("INVALID TIME | late", unreadable.Message);
        Assert.Equal(ControllerLogDataSeverity.Error, unreadable.Severity);

        // Uses a separate repository on the same database, so the query reads exactly what the
        // writer stored.
        var query = new GetFilteredStreamLog(new MongoReadModelRepository<MeasurementLogDataEntry>(NullLogger<MongoReadModelRepository<MeasurementLogDataEntry>>.Instance, database));
        var page = await query.HandleAsync(new GetFilteredStreamLogQuery
        {
            MeasurementId = execution.MeasurementId, Severity = new[] { ControllerLogDataSeverity.Information, ControllerLogDataSeverity.Error }
        }, CancellationToken.None);

        // The warning "hot" is left out by the severity filter. The rest are ordered by time,
        // latest first: 4, then 2.5 (carried over from the entry before it), then 1.5.
        Assert.Equal(new[] { "stopped", "INVALID TIME | late", "started" }, page.Responses.Select(item => item.Message));
        Assert.Equal(3, page.TotalResults);
        // With no severity given, the text filter alone picks the single entry matching "hot".
        var filtered = await query.HandleAsync(new GetFilteredStreamLogQuery { MeasurementId = execution.MeasurementId, Filter = "hot" }, CancellationToken.None);
        Assert.Equal("hot", Assert.Single(filtered.Responses).Message);
    }
}
