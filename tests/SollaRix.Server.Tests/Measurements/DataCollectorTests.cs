/*
 * Tests ScriptDataCollectorForScriptExecution, the collector for one run, against a migrated
 * PostgreSQL database. The helpers are called in this order: MigratedAsync prepares the schema,
 * StoreRunAsync writes a run with its test cell and outputs, and RestoredCollectorAsync builds the
 * collector with fakes and restores it from those rows. Stream items are then passed to
 * OnStreamDataMessageAsync, and an AskAsync message queued after them serves as a barrier before
 * the database is checked. Parent records the public states the collector reports. OtherDomains
 * stands in for the experiment, controller, statistics and notification services and records what
 * was sent and which deletes were requested.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using NorraVio.Device.Messages.Other;
using NorraVio.Device.Messages.Scripts;
using NorraVio.Device.Messages.Scripts.Commands;
using SollaRix.Server.Configurations.Settings;
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Domain.Common.Contract.Controllers;
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Domain.Common.Contract.TestCells;
using SollaRix.Server.Domain.Measurements.Contract.DataCollectors;
using SollaRix.Server.Domain.Measurements.Cross;
using SollaRix.Server.Domain.Measurements.DataCollectors;
using SollaRix.Server.Domain.Measurements.DataCollectors.Messages;
using SollaRix.Server.Domain.Measurements.DataCollectors.Scheduler;
using SollaRix.Server.Domain.Measurements.Executables;
using SollaRix.Server.Domain.Measurements.Exports;
using SollaRix.Server.Domain.Measurements.Models;
using SollaRix.Server.Domain.Measurements.Streams;
using SollaRix.Server.Infrastructure.Postgresql;
using SollaRix.Server.Infrastructure.Postgresql.Migrations;
using SollaRix.Server.Infrastructure.Postgresql.ScriptExecutions;
using SollaRix.Server.Tests.Postgres;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Metrics;
using SollaRix.Server.Utils.Common.Results;
using SollaRix.Server.Utils.Server.Database;
using SollaRix.Server.Utils.Server.StreamControl;

namespace SollaRix.Server.Tests.Measurements;

/// <summary>
/// Shares the PostgresFixture of the postgres collection; each test still creates its own database.
/// </summary>
[Collection("postgres")]
public class DataCollectorTests(PostgresFixture postgres)
{
    /// <summary>The parent collector: keeps the states its children report.</summary>
    internal sealed class Parent : IScriptDataCollector
    {
        /// <summary>
        /// Kept in arrival order; tests search the list with Contains rather than by position.
        /// </summary>
        public List<DataCollectorPublicState> States { get; } = new();
        public Task TellAsync(IScriptExecutionDataCollectorMessage message)
        {
            // Only TakeMyDataColletorState messages are kept, and the lock serialises the adds.
            if (message is TakeMyDataColletorState state) lock (States) States.Add(state.PublicState);
            return Task.CompletedTask;
        }
        /// <summary>
        /// The collector is not expected to ask its parent here; a call throws and fails the test.
        /// </summary>
        public Task<T> AskAsync<T>(IScriptExecutionDataCollectorMessage<T> message) => throw new NotSupportedException();
        public DataCollectorPublicState[] GetLastProgressPatches() => [];
        public bool IsAnyInitializing() => false;
        public MetricsCollector DataMetrics { get; } = new();
    }

    /// <summary>The experiment, controller and statistics sides of the collector, which other parts own.</summary>
    internal sealed class OtherDomains : IScriptExecutionExperimentCrossDomainService, IScriptExecutionControllerCrossDomainService,
        IMeasurementsStatisticsCrossDomainService, INotificationService
    {
        /// <summary>
        /// File names of delete requests in request order; the end-of-file test sorts them before
        /// comparing.
        /// </summary>
        public List<string> DeleteRequests { get; } = new();
        /// <summary>What was sent to the controller: queued executions and script actions.</summary>
        public List<object> Sent { get; } = new();
        /// <summary>Thrown by the next queuing on the controller, once.</summary>
        public Exception? QueueFailure { get; set; }
        public string ExperimentEntityName => "Experiment";
        /// <summary>
        /// Notification preparation returns empty lists, so there is nothing to notify.
        /// </summary>
        public ValueTask<IList<NotificationObject?>> PrepareNotifyExperimentAndTestCellsAsync(Guid experimentId, SharedTransaction transaction) => new([]);
        public ValueTask<IList<NotificationObject?>> PrepareNotifyExperimentAndTestCellAsync(Guid experimentId, Guid scriptExecutionId, Guid testCellId) => new([]);
        public Task<ExecutableScript[]> GetExecutableAsync(Guid experimentId, SharedTransaction transaction) => Task.FromResult<ExecutableScript[]>([]);
        public Task<Guid[]> GetExperimentIdsMarkedForDeletionAsync(SharedTransaction transaction) => Task.FromResult<Guid[]>([]);
        public Task DeleteExperimentIfAlreadyRequestedAsync(Guid experimentId) => Task.CompletedTask;
        public Task<ExecutableScript?> GetSpecificExecutableAsync(Guid experimentId, Guid cellGroupId, Guid scriptId, Guid testCellId, bool includeNotStartable, SharedTransaction transaction) => Task.FromResult<ExecutableScript?>(null);
        /// <summary>
        /// When QueueFailure is set, throws it once, clearing it first so the next call succeeds;
        /// otherwise records the execution in Sent.
        /// </summary>
        public Task QueueOnControllerAsync(ScriptExecution scriptExecution, ScriptExecutionScript script, ScriptExecutionTestCell testCell, Dictionary<string, string> vars)
        {
            if (QueueFailure is { } failure)
            {
                QueueFailure = null;
                throw failure;
            }
            lock (Sent) Sent.Add(scriptExecution);
            return Task.CompletedTask;
        }
        public Task ExecuteScriptActionOnControllerAsync(BaseScriptExecutionAction action)
        {
            lock (Sent) Sent.Add(action);
            return Task.CompletedTask;
        }
        public Task LiveUpdateOnControllerAsync(ScriptExecution scriptExecution, ScriptExecutionScript script, ScriptExecutionTestCell testCell) => Task.CompletedTask;
        /// <summary>
        /// Keeps only the file name, since the controller and run ids are the same for every
        /// request in one test.
        /// </summary>
        public Task RequestDeleteDataAsync(Guid controllerId, Guid scriptExecutionId, int scriptExecutionAttempt, string fileName)
        {
            lock (DeleteRequests) DeleteRequests.Add(fileName);
            return Task.CompletedTask;
        }
        /// <summary>
        /// Partial deletes up to a line are accepted and not recorded.
        /// </summary>
        public Task RequestDeleteDataUntilAsync(Guid controllerId, Guid scriptExecutionId, int scriptExecutionAttempt, string fileName, long untilLineNumber) => Task.CompletedTask;
        public Task ConfirmErrorOnChannelAsync(Guid controllerId, Guid channelId) => Task.CompletedTask;
        public Task<IScriptExecutionControllerCrossDomainService.ControllerConnectionInfo[]> GetConnectionOverviewAsync() => Task.FromResult<IScriptExecutionControllerCrossDomainService.ControllerConnectionInfo[]>([]);
        public Task<Guid[]> GetAllControllerIdsFromDatabaseAsync() => Task.FromResult<Guid[]>([]);
        /// <summary>
        /// Every stream request succeeds with a Stream whose state stays Initiated.
        /// </summary>
        public Task<IControlledStream> StartDataStreamAsync(StartStreamData request, IStreamDataResultItemSubscriptionTarget target) => Task.FromResult<IControlledStream>(new Stream());
        public double? GetStorageUtilization() => 0;
        public ValueTask NotifyOnPatchUpdateAsync(string entityType, Guid entityId, IPatch patch, string reason) => ValueTask.CompletedTask;
        public ValueTask NotifyOnUpdateAsync(string entityType, Guid entityId, string reason) => ValueTask.CompletedTask;
        public ValueTask NotifyOnListChangeAsync(string entityType, string reason, IQueryContext context = null!) => ValueTask.CompletedTask;
        public void RegisterSubscription(NotificationSubscription subscription) { }
        public void RemoveSubscription(NotificationSubscription subscription) { }
        public ValueTask NotifyAsync(IList<NotificationObject?> notifications) => ValueTask.CompletedTask;
        public ValueTask NotifyNotNullableAsync(IList<NotificationObject> contextNotifications) => ValueTask.CompletedTask;
    }

    /// <summary>
    /// A stream stub whose state never changes and whose disposal does nothing.
    /// </summary>
    private sealed class Stream : IControlledStream
    {
        public ControlledStreamState State => ControlledStreamState.Initiated;
        public Task DisposeAsync() => Task.CompletedTask;
    }

    /// <summary>
    /// Wraps one data line as a streamed item of file under the run's id; values map field names to
    /// text.
    /// </summary>
    private static StreamDataResultItem Line(ScriptExecutionId id, string file, long number, Dictionary<string, string> values) => new()
    {
        ScriptExecutionId = id, FileName = file, Data = new NewExportDataDto(id, file, number, values, true)
    };

    /// <summary>A fresh database with every migration of the PostgreSQL part run, and its repositories.</summary>
    internal static async Task<ServiceProvider> MigratedAsync(TestDatabase database)
    {
        // The repositories are migration providers found by reflection, each registered as one
        // instance under both its own type and IMigrationProvider.
        var services = new ServiceCollection().AddLogging()
            .AddSingleton<ITransactionFactory>(database).AddSingleton<IImportService>(new ImportService()).AddSingleton<MigrationRepository>();
        foreach (var type in typeof(MigrationExecutor).Assembly.GetTypes().Where(t => !t.IsAbstract && typeof(IMigrationProvider).IsAssignableFrom(t)))
        {
            services.AddSingleton(type).AddSingleton(typeof(IMigrationProvider), p => p.GetRequiredService(type));
        }
        var provider = services.AddSingleton<MigrationExecutor>().BuildServiceProvider();
        // Migrations run before the provider is handed out, so callers can resolve the
        // repositories and use their tables at once.
        await provider.GetRequiredService<MigrationExecutor>().MigrateAsync();
        return provider;
    }

    /// <summary>A running script execution on a simulated channel, its test cell and its outputs.</summary>
    internal static async Task<ScriptExecution> StoreRunAsync(TestDatabase database, IServiceProvider provider, string[] outputFiles)
    {
        // A TestOpen run on a simulation channel with a Lua script. Its id is set here so the test
        // cell and outputs below can refer to it.
        var execution = new ScriptExecution(ScriptExecutionState.TestOpen,
            new ScriptExecutionExperimentReference(Guid.NewGuid(), "Experiment", Guid.NewGuid(), "Group"),
            new ScriptExecutionChannelReference(TesterType.Simulation, Guid.NewGuid(), "SIM-7", Guid.NewGuid(), "Channel 1", "B1", "S1"),
            new ScriptExecutionTestCellReference(Guid.NewGuid(), "Cell 1", TestCellPatCellType.Standard),
            new ScriptExecutionScriptReference(ScriptType.Lua, Guid.NewGuid(), "Cycling"),
            new ScriptExecutionTemperatureControllerReference(Guid.Empty, ""), 0) { Id = Guid.NewGuid() };
        // The run, its test cell and its outputs are created in one transaction.
        await database.InTransactionAsync(async t =>
        {
            await provider.GetRequiredService<ScriptExecutionRepository>().CreateAsync(execution, t);
            // The test cell record is stored under the run's id, not under the test cell's own id.
            await provider.GetRequiredService<ScriptExecutionTestCellRepository>().CreateOrUpdateAsync(
                new ScriptExecutionTestCell(execution.TestCell.TestCellId, 1, "Cell 1", TestCellPatCellType.Standard, new([])) { Id = execution.Id }, t);
            foreach (var file in outputFiles)
            {
                // Progress.txt gets the four progress fields that feed the statistics; any other
                // file gets t in s and V12 in V.
                OutputField[] fields = file == "Progress.txt"
                    ? [new("time", "", "double"), new("percent", "", "double"), new("step", "", "integer"), new("cycle", "", "integer")]
                    : [new("t", "s", "double"), new("V12", "V", "double")];
                await provider.GetRequiredService<ScriptExecutionOutputRepository>().CreateOrUpdateAsync(new ScriptExecutionOutput(execution.Id, file, fields) { Id = Guid.NewGuid() }, t);
            }
            // The transaction helper needs a result; this 0 is not used.
            return 0;
        });
        return execution;
    }

    /// <summary>The collector of one run as its parent makes it, restored from the database.</summary>
    internal static async Task<(ScriptDataCollectorForScriptExecution, Parent, OtherDomains)> RestoredCollectorAsync(
        TestDatabase database, IServiceProvider provider, ScriptExecution execution)
    {
        // Each collector gets fresh fakes, returned so tests can inspect what it reported and
        // requested.
        var parent = new Parent();
        var others = new OtherDomains();
        var outputs = provider.GetRequiredService<ScriptExecutionOutputRepository>();
        // One OtherDomains instance is passed for the experiment, controller, statistics and
        // notification parameters. The factory delegate throws if it is ever called.
        var collector = new ScriptDataCollectorForScriptExecution(database, provider.GetRequiredService<ScriptExecutionRepository>(),
            new OutputManager(new ExportSettings { Path = Directory.CreateTempSubdirectory().FullName }, NullLogger<OutputManager>.Instance), outputs,
            NullLogger<ScriptDataCollectorForScriptExecution>.Instance, parent,
            new ScriptDataCollectorScheduler(NullLogger<ScriptDataCollectorScheduler>.Instance), others, others,
            provider.GetRequiredService<ScriptExecutionScriptRepository>(), others,
            new ScriptExecutionStreamActor(NullLogger<ScriptExecutionStreamActor>.Instance, outputs, database), others,
            () => throw new NotSupportedException(), execution.Id, provider.GetRequiredService<ScriptExecutionTestCellRepository>());
        // Restores the collector from the stored run; stream data is sent only after this.
        await collector.TellAsync(new ScriptDataCollectorForScriptExecution.RestoreState(execution.Id));
        return (collector, parent, others);
    }

    [Fact]
    public async Task A_gap_in_the_line_numbers_breaks_the_import_of_that_file_and_keeps_the_later_lines_out()
    {
        var database = postgres.CreateDatabase();
        var provider = await MigratedAsync(database);
        var execution = await StoreRunAsync(database, provider, ["Output.txt"]);
        var (collector, parent, _) = await RestoredCollectorAsync(database, provider, execution);

        // The stream id carries the run's stored attempt, so the collector matches it to this run.
        var id = new ScriptExecutionId(execution.Id, execution.Attempt);
        var request = new StartStreamData(execution.Channel.ControllerId, id, "Output.txt", 0);
        foreach (var line in new[] { 0, 1, 3, 4 })
        {
            await collector.OnStreamDataMessageAsync(request, Line(id, "Output.txt", line, new() { ["t"] = $"{line}" }));
        }
        // The query is answered after every message queued before it.
        await collector.AskAsync<RetryPatTesterDataImportDataCollectorMessage, Result<bool>>(new());

        var latest = await database.InTransactionAsync(t =>
            provider.GetRequiredService<ScriptExecutionOutputRepository>().GetLatestLinesAsync(execution.Id, "Output.txt", [], t));
        Assert.Equal(1, latest!.LineNumber);
        // The broken import reaches the parent as a runtime state in a reported patch.
        Assert.Contains(parent.States, s => s.Patch.RuntimeState.Contains(ScriptExecutionRuntimeStateDto.BrokenImport));
    }

    [Fact]
    public async Task Collector_stores_the_streamed_lines_aggregates_progress_and_time_and_ends_the_import_at_end_of_file()
    {
        var database = postgres.CreateDatabase();
        var provider = await MigratedAsync(database);
        var executions = provider.GetRequiredService<ScriptExecutionRepository>();
        var outputs = provider.GetRequiredService<ScriptExecutionOutputRepository>();
        var execution = await StoreRunAsync(database, provider, ["Output.txt", "Progress.txt"]);

        var (collector, parent, others) = await RestoredCollectorAsync(database, provider, execution);

        var id = new ScriptExecutionId(execution.Id, execution.Attempt);
        var request = new StartStreamData(execution.Channel.ControllerId, id, "Output.txt", 0);
        // Three data lines, numbered 0 to 2, with t = 1, 2 and 3 and a constant 3.7 V.
        for (var line = 0; line < 3; line++)
        {
            await collector.OnStreamDataMessageAsync(request, Line(id, "Output.txt", line, new() { ["t"] = $"{line + 1}", ["V12"] = "3.7" }));
        }
        // One progress line: time 2.5, 40 percent, step 2, cycle 1.
        await collector.OnStreamDataMessageAsync(request with { FileName = "Progress.txt" },
            Line(id, "Progress.txt", 0, new() { ["time"] = "2.5", ["percent"] = "40", ["step"] = "2", ["cycle"] = "1" }));
        // Each file is closed by an EndOfFile item, which ends its import.
        foreach (var file in new[] { "Output.txt", "Progress.txt" })
        {
            await collector.OnStreamDataMessageAsync(request with { FileName = file },
                new StreamDataResultItem { ScriptExecutionId = id, FileName = file, Event = StreamDataResultEvent.EndOfFile });
        }
        // The query is answered after every message queued before it.
        Assert.True((await collector.AskAsync<RetryPatTesterDataImportDataCollectorMessage, Result<bool>>(new())).Value);

        var (stored, imports, latest) = await database.InTransactionAsync(async t => (
            await executions.LoadAsync(execution.Id, t),
            await outputs.LoadAllByScriptExecutionAsync(execution.Id, t),
            await outputs.GetLatestLinesAsync(execution.Id, "Output.txt", [], t)));
        // The last Output.txt line, number 2, is the latest one stored.
        Assert.Equal(2, latest!.LineNumber);
        // Progress, step and cycle come from the progress line. Time is 3, the t of the last
        // Output.txt line, not the progress line's 2.5.
        Assert.Equal((40d, 2, 1, 3d), (stored.StatisticsCache!.Progress, stored.StatisticsCache.Step, stored.StatisticsCache.Cycle, stored.StatisticsCache.Time));
        // DataCollectedOn is set once streamed data has been stored.
        Assert.NotNull(stored.DataCollectedOn);
        // End of file leaves both outputs Done and ExportComplete.
        Assert.All(imports, o => Assert.Equal((ScriptExecutionOutputImportState.Done, true), (o.ImportState, o.ExportComplete)));
        // After both files end, the controller is asked to delete each one; the names are sorted
        // because the two requests may come in either order.
        Assert.Equal(["Output.txt", "Progress.txt"], others.DeleteRequests.Order());
        // The patch sent on the progress line counts the three recorded data lines before it.
        Assert.Contains(parent.States, s => s.Patch is { Progress: 40, Step: 2, LineCount: 3 });
    }

    [Fact]
    public async Task A_lost_controller_leaves_a_run_that_finished_and_is_still_importing_finished()
    {
        var database = postgres.CreateDatabase();
        var provider = await MigratedAsync(database);
        var executions = provider.GetRequiredService<ScriptExecutionRepository>();
        var execution = await StoreRunAsync(database, provider, ["Output.txt"]);
        // The run is saved as Finished before the collector restores it, while its output import
        // is not yet done.
        execution.State = ScriptExecutionState.Finished;
        await database.InTransactionAsync(async t =>
        {
            await executions.CreateOrUpdateAsync(execution, t);
            return 0;
        });
        var (collector, _, _) = await RestoredCollectorAsync(database, provider, execution);

        // An empty list: no controller is reported, so the run's controller counts as lost.
        await collector.TellAsync(new ScriptDataCollectorForScriptExecution.CheckLostController([]));
        // The query is answered after every message queued before it.
        await collector.AskAsync<RetryPatTesterDataImportDataCollectorMessage, Result<bool>>(new());

        // A lost controller leaves a Finished run's state unchanged.
        Assert.Equal(ScriptExecutionState.Finished, (await database.InTransactionAsync(t => executions.LoadAsync(execution.Id, t)))!.State);
    }
}
