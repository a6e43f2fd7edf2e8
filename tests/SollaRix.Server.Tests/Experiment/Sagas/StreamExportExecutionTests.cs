/*
 * Runs the stream export processors for one export execution and checks what reaches the
 * destination. The text log processor gets a file URI template under a fresh temp folder, and the
 * tests read back the files it writes. The HTTP JSON processor posts to an HttpListener on a free
 * loopback port. Each processor gets a factory for OneBatch, which hands every event to the
 * registered handler in one batch when the stream starts, and a report callback whose second
 * argument is the success flag. SavedPositions records each position a processor stores. A closing
 * theory checks the rename validator's length rule.
 */
using System.Net;
using System.Net.Sockets;
using Microsoft.Extensions.Logging.Abstractions;
using Polly;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.StreamExportDefinitions;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExportComposers;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Contract.Infrastructure.Streams;
using SollaRix.Server.Contract.Infrastructure.Streams.Events;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Aggregate.Validators;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.StreamExportExecutions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Streams.Logs;
using SollaRix.Server.Services.Contexts.ExperimentContext.Streams.Measurements.MeasurementHeader;
using SollaRix.Server.Tests.Store;

namespace SollaRix.Server.Tests.Experiment.Sagas;

public class StreamExportExecutionTests
{
    [Fact]
    public async Task A_run_log_export_writes_the_script_and_then_the_log_lines_into_a_new_folder()
    {
        // Each test gets its own folder under the temp directory so runs don't see each other's
        // files; the finally block removes it whether or not the assertions pass.
        var folder = Path.Combine(Path.GetTempPath(), "sollarix-export-" + Guid.NewGuid().ToString("N"));
        // The URI template's [CellTag] and [FileName] placeholders set the layout: with C1 and
        // log.txt the log lands in folder/C1/log.txt, which is where the assertions read it.
        var execution = new ExportExecution(Guid.NewGuid(), 0, Guid.NewGuid(), "Auto", Guid.NewGuid(), "Run", false, Guid.NewGuid(), Guid.NewGuid(), "C1",
            Guid.NewGuid(), "G1", Guid.NewGuid(), "Charge", Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), Guid.Empty, "log.txt",
            new Uri($"file://{folder}/[CellTag]/[FileName]"), null!, ExportSerialisationEnum.Csv, true, -1, true);
        // As the run's log stream holds them: the script sent at the start, then what the channel logged.
        var stream = new OneBatch(new IStreamEvent[]
        {
            new StreamScriptLogEntry { EventId = Guid.NewGuid(), FileName = "Charge.lua", Script = "ec.print(1, 'hi')", ComposerId = execution.ComposerId },
            new StreamLogEntry { EventId = Guid.NewGuid(), Time = "1", Severity = "INFO", Message = "Ignoring script and generating data" }
        });
        // The query factory returns NoElc, so no packaged composer file is found; the test still
        // expects the script text to be written as Charge.lua, named after the entry's FileName,
        // next to the log.
        var processor = new ExportExecutionTextLogProcessor(NullLogger<ExportExecutionTextLogProcessor>.Instance, execution, () => stream,
            () => new NoElc(), (_, _, _) => Task.CompletedTask);
        try
        {
            // Reading the files right after StartAsync relies on OneBatch pushing both events
            // through the handler inside the start call.
            await processor.StartAsync();

            // The script file must hold exactly the Script text, while the log line may carry more
            // than the message, so the log check uses Contains.
            Assert.Equal("ec.print(1, 'hi')", await File.ReadAllTextAsync(Path.Combine(folder, "C1", "Charge.lua")));
            Assert.Contains("Ignoring script and generating data", await File.ReadAllTextAsync(Path.Combine(folder, "C1", "log.txt")));
        }
        finally
        {
            // The folder exists only if the processor created it; the recursive delete also
            // removes the C1 subfolder.
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }
    }

    [Fact]
    public async Task A_log_export_writes_the_last_log_lines_before_the_run_end_stops_and_disposes_it()
    {
        var folder = Path.Combine(Path.GetTempPath(), "sollarix-export-" + Guid.NewGuid().ToString("N"));
        var execution = new ExportExecution(Guid.NewGuid(), 0, Guid.NewGuid(), "Auto", Guid.NewGuid(), "Run", false, Guid.NewGuid(), Guid.NewGuid(), "C1",
            Guid.NewGuid(), "G1", Guid.NewGuid(), "Charge", Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), Guid.Empty, "log.txt",
            new Uri($"file://{folder}/[CellTag]/[FileName]"), null!, ExportSerialisationEnum.Csv, true, -1, true);
        // The channel's last log line and the end of the run arrive in one batch.
        var stream = new OneBatch(new IStreamEvent[]
        {
            new StreamLogEntry { EventId = Guid.NewGuid(), Time = "9", Severity = "INFO", Message = "Last line of the run" },
            new StreamExperimentFinished { EventId = Guid.NewGuid() }
        });
        // Collects the success flag of every report; the assertion expects exactly one true, so
        // the finished event must be reported once and as a success.
        var reports = new List<bool>();
        // Declared before construction so the report callback can refer to its own processor; it
        // is assigned before StartAsync, so the callback never sees the null! value.
        ExportExecutionTextLogProcessor processor = null!;
        // As the export saga does on the reported end: the processor is stopped and disposed.
        processor = new ExportExecutionTextLogProcessor(NullLogger<ExportExecutionTextLogProcessor>.Instance, execution, () => stream,
            () => new NoElc(), async (_, successful, _) =>
            {
                reports.Add(successful);
                // Stopping and disposing from inside the callback, during the processor's own
                // handling of the batch, checks that the log line written just before the finished
                // event is not lost.
                await processor.StopAsync();
                await processor.DisposeAsync();
            });
        try
        {
            await processor.StartAsync();

            // The last line must already be in the file once the processor is disposed, so its
            // write has to finish before teardown.
            Assert.Contains("Last line of the run", await File.ReadAllTextAsync(Path.Combine(folder, "C1", "log.txt")));
            Assert.Equal(new[] { true }, reports);
        }
        finally
        {
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }
    }

    [Fact]
    public async Task A_json_export_whose_header_post_fails_keeps_its_position_and_reports_the_failure()
    {
        // FreePort returns a loopback port that was free a moment ago, and the listener claims it
        // through an http prefix.
        var port = FreePort();
        using var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        var posted = new List<string>();
        // The destination refuses the header and accepts everything else.
        var serving = Task.Run(async () =>
        {
            // Serves requests until the listener is stopped; once Stop is called, GetContextAsync
            // throws and the loop returns.
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                // Locked because the serving task writes this list while the test reads it after
                // the task ends.
                lock (posted) posted.Add(context.Request.Url!.AbsolutePath);
                // Any path ending in /header gets 500 and everything else gets 200.
                context.Response.StatusCode = context.Request.Url!.AbsolutePath.EndsWith("/header") ? 500 : 200;
                context.Response.Close();
            }
        });
        // Json serialisation with both URIs at the listener's /api base; the expected posted list
        // shows the header going to /api/header.
        var execution = new ExportExecution(Guid.NewGuid(), 0, Guid.NewGuid(), "Auto", Guid.NewGuid(), "Run", false, Guid.NewGuid(), Guid.NewGuid(), "C1",
            Guid.NewGuid(), "G1", Guid.NewGuid(), "Charge", Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), Guid.Empty, "",
            new Uri($"http://127.0.0.1:{port}/api"), new Uri($"http://127.0.0.1:{port}/api"), ExportSerialisationEnum.Json, true, -1, false);
        var stream = new OneBatch(new IStreamEvent[]
        {
            new MeasurementHeader { EventId = Guid.NewGuid() },
            new MeasurementValueList { EventId = Guid.NewGuid(), ShouldBeSaved = true }
        });
        var positions = new SavedPositions();
        var reports = new List<bool>();
        var policies = StoreTestKit.Policies();
        // The no-op resiliency policy means the failed header post is not retried, so one 500
        // gives exactly one post and one failure report.
        policies[CommandPolicyEnum.Resiliency] = Policy.NoOpAsync<HttpResponseMessage>();
        var processor = new ExportExecutionHttpJsonProcessor(policies, NullLogger.Instance, execution, () => stream, positions,
            (_, successful, _) =>
            {
                reports.Add(successful);
                return Task.CompletedTask;
            });

        // Stopping the listener ends the serving loop, and awaiting it makes the posted list final
        // before the assertions.
        await processor.StartAsync();
        listener.Stop();
        await serving;

        // The 500 on the header is reported once, as a failure.
        Assert.Equal(new[] { false }, reports);
        // The unsent header is not passed over: the next start reads the stream from the start again.
        Assert.Empty(positions.Saved);
        // Only the header was posted: after it failed, the value list in the same batch was not
        // sent.
        Assert.Equal(new[] { "/api/header" }, posted);
    }

    [Fact]
    public async Task A_json_export_posts_its_header_as_json()
    {
        var port = FreePort();
        using var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        // Takes only the first request, answers it with an empty 200 response and returns its
        // content type for the assertion.
        var serving = Task.Run(async () =>
        {
            var context = await listener.GetContextAsync();
            context.Response.Close();
            return context.Request.ContentType;
        });
        var execution = new ExportExecution(Guid.NewGuid(), 0, Guid.NewGuid(), "Auto", Guid.NewGuid(), "Run", false, Guid.NewGuid(), Guid.NewGuid(), "C1",
            Guid.NewGuid(), "G1", Guid.NewGuid(), "Charge", Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), Guid.Empty, "",
            new Uri($"http://127.0.0.1:{port}/api"), new Uri($"http://127.0.0.1:{port}/api"), ExportSerialisationEnum.Json, true, -1, false);
        var policies = StoreTestKit.Policies();
        policies[CommandPolicyEnum.Resiliency] = Policy.NoOpAsync<HttpResponseMessage>();
        var processor = new ExportExecutionHttpJsonProcessor(policies, NullLogger.Instance, execution,
            () => new OneBatch(new IStreamEvent[] { new MeasurementHeader { EventId = Guid.NewGuid() } }), new SavedPositions(), (_, _, _) => Task.CompletedTask);

        await processor.StartAsync();

        // WaitAsync caps the wait at ten seconds, so the test fails with a timeout instead of
        // hanging if no request arrives.
        Assert.Equal("application/json; charset=utf-8", await serving.WaitAsync(TimeSpan.FromSeconds(10)));
    }

    /// <summary>
    /// Binding to port 0 lets the OS choose a free port; the probe stops at once so the
    /// HttpListener can take the port.
    /// </summary>
    private static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    /// <summary>The export's stored stream positions: none yet.</summary>
    [Theory]
    [InlineData(0)]
    [InlineData(51)]
    public void An_export_definition_is_renamed_only_to_a_name_its_creation_would_take(int length)
    {
        // Names of repeated 'E' vary only in length; the validator must reject both 0 and 51
        // characters, so ValidateCommand returns false for each.
        var rename = new RenameStreamExportDefinition { AggregateId = Guid.NewGuid(), ExportName = new string('E', length) };

        Assert.False(new RenameExportValidator().ValidateCommand(rename));
    }

    /// <summary>
    /// Records, in order, every position the processor stores; GetLastPosition returns the start
    /// measurement version number it is given, -1 by default.
    /// </summary>
    private sealed class SavedPositions : IStreamPositionRepository
    {
        public List<long?> Saved { get; } = new();

        public PositionSavePoint GetLastPosition(StreamPositionPrimaryKey key, long startMeasurementVersionNumber = -1) =>
            new() { Position = startMeasurementVersionNumber };

        public Task SetLastPositionAsync(StreamPositionPrimaryKey key, PositionSavePoint savePoint)
        {
            Saved.Add(savePoint.Position);
            return Task.CompletedTask;
        }

        public Task ResetPositionAsync(StreamPositionPrimaryKey key) => Task.CompletedTask;
    }

    /// <summary>The stored log stream: its events come as one batch when the export starts.</summary>
    private sealed class OneBatch : IStreamCatchupSubscriptionHandler
    {
        private readonly IStreamEvent[] _events;
        /// <summary>
        /// Set by RegisterAsync and called by StartAsync, so registration must come first or the
        /// null! value is invoked.
        /// </summary>
        private Func<IList<PositionWithStreamData>, Task> _processor = null!;

        public OneBatch(IStreamEvent[] events) => _events = events;

        /// <summary>
        /// Both counts report the full length, so the stream appears fully processed to any caller
        /// that reads them.
        /// </summary>
        public long NumberOfEventsAvailable => _events.Length;
        public long NumberOfEventsProcessed => _events.Length;

        /// <summary>
        /// Only the event handler is kept; OneBatch never calls the position updater or the batch,
        /// live and footer callbacks.
        /// </summary>
        public Task RegisterAsync(Func<IList<PositionWithStreamData>, Task> eventProcessor, Func<PositionSavePoint, Task>? positionUpdater = null,
            Func<Task>? startBatchCallback = null, Func<Task>? endBatchCallback = null, Func<Task>? isLiveCallback = null,
            Func<PositionWithStreamData, Task>? hasFooter = null)
        {
            _processor = eventProcessor;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Ignores the save point, stream id and name, and gives each event its index as position:
        /// two events get positions 0 and 1, in one list.
        /// </summary>
        public Task StartAsync(PositionSavePoint savePoint, Guid streamId, string name, TimeSpan timeSpanToBuffer = default) =>
            _processor(_events.Select((item, index) => new PositionWithStreamData(item, new PositionSavePoint { Position = index })).ToList());

        /// <summary>
        /// There is nothing to stop or release, because every event is handed over inside
        /// StartAsync.
        /// </summary>
        public void Stop()
        {
        }

        public void Dispose()
        {
        }
    }

    /// <summary>No packaged composer file can be had for the script.</summary>
    private sealed class NoElc : IHandleSingleQuery<ExportElcQuery, ExportComposerResponse>
    {
        /// <summary>
        /// Answers with an unsuccessful response, not null, on every call.
        /// </summary>
        public Task<ExportComposerResponse?> HandleAsync(ExportElcQuery query, CancellationToken token) =>
            Task.FromResult<ExportComposerResponse?>(new ExportComposerResponse { IsSuccessful = false });
    }
}
