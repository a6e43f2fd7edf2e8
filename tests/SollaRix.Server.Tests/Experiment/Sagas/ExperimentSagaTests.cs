/*
 * Exercises the sagas of experiment execution and the handler for device reports. Most tests build
 * a context kit with SagaSettings, register and start the saga under test as a builder, then send
 * commands and wait for its rows, stored events or controller calls. The device report test
 * instead calls ExperimentExecutionDeviceHandler directly over an in-memory execution cache and
 * advances the cell's state by hand. The nested types at the end record what the code hands on
 * (commands, stream messages, channel resets) or make the controllers or the repository answer in
 * a fixed way.
 */
using System.Reflection;
using Autofac;
using Microsoft.Extensions.Logging.Abstractions;
using SollaRix.Server.Contract.Connections;
using SollaRix.Server.Contract.Connections.Query;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages.Payloads;
using SollaRix.Server.Contract.Connections.State;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Services.Contexts.DeviceContext;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands;
using SollaRix.Server.Contract.Infrastructure.Streams;
using SollaRix.Server.Contract.Infrastructure.Streams.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Streams.Logs;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.CreateComposersSaga;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DuplicateComposers;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentExecutions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.SyncSagas;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.TestCells;
using SollaRix.Server.Tests.Contexts;
using SollaRix.Server.Tests.Store;
using ChannelType = SollaRix.Server.Contract.Connections.ChannelType;
using CreateScript = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Commands.CreateScript;
using RenameDevice = SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands.RenameDevice;

namespace SollaRix.Server.Tests.Experiment.Sagas;

public class ExperimentSagaTests
{
    [Fact]
    public async Task The_test_cell_saga_follows_a_channel_and_the_rename_of_its_device()
    {
        // TestCellSaga is registered by type with SagaSettings and then started, so it reacts to
        // the device and channel events sent next.
        await using var kit = await ContextTestKit.StartAsync(builder =>
        {
            builder.RegisterInstance(new SagaSettings());
            builder.RegisterType<TestCellSaga>();
        });
        await kit.StartBuilderAsync<TestCellSaga>();

        var create = ContextTestKit.Command<CreateDevice>(Guid.NewGuid());
        create.DeviceName = "Tester 1";
        create.Type = TesterType.I16;
        create.ControllerTargetVersion = new Version(2, 1);
        Assert.True((await kit.SendAsync(create)).IsSuccessful);
        var channel = ContextTestKit.Command<CreateChannel>(Guid.NewGuid());
        channel.DeviceId = create.AggregateId;
        channel.DeviceName = "Tester 1";
        channel.ChannelName = "Channel 1";
        // This is fully qualified because the ChannelType alias at the top names the connections
        // enum, while CreateChannel takes the device context's ChannelType.
        channel.ChannelType = SollaRix.Server.Services.Contexts.DeviceContext.ChannelType.ChannelBoard;
        Assert.True((await kit.SendAsync(channel)).IsSuccessful);
        // The saga keeps a row per channel, keyed by the channel id, that carries the name of the
        // channel's device.
        await kit.WaitForAsync<TestCellSagaChannelDeviceName>(item => item.ResponseId == channel.AggregateId && item.DeviceName == "Tester 1");

        var rename = ContextTestKit.Command<RenameDevice>(create.AggregateId);
        rename.DeviceName = "Tester 2";
        rename.IgnoreConcurrency = true;
        Assert.True((await kit.SendAsync(rename)).IsSuccessful);

        // The wait matches only the new name. The row's id and ChannelName then show that the
        // channel's own row was updated.
        var row = await kit.WaitForAsync<TestCellSagaChannelDeviceName>(item => item.DeviceName == "Tester 2");
        Assert.Equal(channel.AggregateId, row.ResponseId);
        Assert.Equal("Channel 1", row.ChannelName);
    }

    [Fact]
    public async Task Device_reports_move_the_cell_through_its_states_and_an_unexpected_reset_aborts_it()
    {
        // The handler is built by hand: NoControllers answers for the controllers, the cache holds
        // the one execution, and RecordingHandler keeps the cell commands without applying them.
        var cache = new ExperimentExecutionCache();
        var commands = new RecordingHandler<ExecuteCellCommand>();
        var handler = new ExperimentExecutionDeviceHandler(new NoControllers(), cache, commands, new RecordingHandler<AddScriptProgress>(),
            new RecordingHandler<CompleteScriptInit>(), NullLogger<ExperimentExecutionDeviceHandler>.Instance);
        // The handler picks its command from the cell's current state. Because the recorded
        // commands never reach an aggregate, the test changes that state itself between reports.
        var cell = new Cell { ExperimentCellId = Guid.NewGuid(), DeviceId = Guid.NewGuid(), ChannelId = Guid.NewGuid(), State = CellExecutionStateEnum.StartingWithReset };
        var execution = new ExperimentExecution(Guid.NewGuid(), 0);
        execution.CellGroups.Add(new CellGroup { Cells = { cell } });
        cache.AddExperiment(execution);

        // Reset builds an init-complete report for the cell's device and channel with the given
        // board type. Script builds a script state report carrying the given state text.
        HeaderPayloadMessage<InitCompletePayload> Reset(ChannelType type) => new()
            { DeviceId = cell.DeviceId, ChannelId = cell.ChannelId, ChannelType = type, Payload = new InitCompletePayload() };
        HeaderPayloadMessage<ScriptExecutionStateChangedPayload> Script(string state) => new()
            { DeviceId = cell.DeviceId, ChannelId = cell.ChannelId, Payload = new ScriptExecutionStateChangedPayload { ExecutionState = state } };

        // A main board reset is not a channel's; the cell waiting for its reset moves on.
        await handler.HandleAsync(Reset(ChannelType.MainBoard));
        // This channel board reset is the report that yields ResetByChannel, the first command in
        // the expected list.
        await handler.HandleAsync(Reset(ChannelType.ChannelBoard));
        // Each state set here is the one the next report is meant to act on.
        cell.State = CellExecutionStateEnum.StartingWithScript;
        await handler.HandleAsync(Script("Init"));
        cell.State = CellExecutionStateEnum.ScriptRunning;
        await handler.HandleAsync(Script("Finished"));
        // A reset while the script runs was not asked for.
        await handler.HandleAsync(Reset(ChannelType.ChannelBoard));

        // The exact list shows that the main board reset added no command and each of the other
        // four reports added one. The channel reset gave ResetByChannel, Init gave
        // ScriptStartedByChannel, Finished gave Finish, and the reset during ScriptRunning gave
        // Abort.
        Assert.Equal(new CellExecutionCommandEnum?[]
        {
            CellExecutionCommandEnum.ResetByChannel, CellExecutionCommandEnum.ScriptStartedByChannel,
            CellExecutionCommandEnum.Finish, CellExecutionCommandEnum.Abort
        }, commands.Commands.Select(item => item.Command));
        // Every command targets the cell's ExperimentCellId, which the handler finds from the
        // device and channel ids through the cache.
        Assert.All(commands.Commands, item => Assert.Equal(cell.ExperimentCellId, item.AggregateId));
    }

    [Fact]
    public async Task A_started_cell_whose_channel_cannot_be_reset_is_aborted_and_its_channel_log_closed()
    {
        var logs = new RecordingStream();
        await using var kit = await ContextTestKit.StartAsync(builder =>
        {
            builder.RegisterInstance(new SagaSettings());
            // The execution cache is registered as a single instance, so the saga and
            // SyncExperimentExecutionToChannels share the same executions.
            builder.RegisterType<ExperimentExecutionCache>().As<IExperimentExecutionCache>().SingleInstance();
            builder.RegisterType<NoControllers>().As<IControllerCollection>();
            // RecordingStream is registered under each stream interface it implements, so it
            // receives the channel log messages of all five types it handles.
            builder.RegisterInstance(logs).AsImplementedInterfaces();
            builder.RegisterType<ExperimentExecutionSaga>();
            builder.RegisterType<SyncExperimentExecutionToChannels>();
        });
        await kit.StartBuilderAsync<ExperimentExecutionSaga>();
        await kit.StartBuilderAsync<SyncExperimentExecutionToChannels>();
        Guid executionId = Guid.NewGuid(), groupId = Guid.NewGuid(), cellId = Guid.NewGuid(), deviceId = Guid.NewGuid(), channelId = Guid.NewGuid();
        var script = new CreateScript { ScriptId = Guid.NewGuid(), ComposerId = Guid.NewGuid(), ComposerName = "Charge" };

        // One execution with one group and one cell on one device and channel, carrying one
        // script.
        var create = ContextTestKit.Command<CreateExperimentExecution>(executionId);
        create.ExperimentName = "E1";
        create.CellGroups = new List<CreateCellGroup>
        {
            new()
            {
                CellGroupId = groupId, CellGroupName = "G1",
                Cells = new List<CreateCell> { new() { ExperimentCellId = cellId, DeviceId = deviceId, ChannelId = channelId, CellTag = "C1", Scripts = new List<CreateScript> { script } } }
            }
        };
        Assert.True((await kit.SendAsync(create)).IsSuccessful);
        // The run starts its channel; no controller answers the reset, so the saga reports an error and the cell aborts.
        var repository = kit.Container.Resolve<IAggregateRepository>();
        // Polls the stored events of the execution channel aggregate, whose id is the experiment
        // cell id, every 20 ms for at most 15 seconds. The deadline is asserted inside the loop,
        // so the test fails instead of waiting forever.
        var until = DateTime.UtcNow.AddSeconds(15);
        List<CellExecutionStateEnum> states;
        do
        {
            Assert.True(DateTime.UtcNow < until, "The cell did not abort in time.");
            await Task.Delay(20);
            states = (await repository.GetAllEventsAsync<ExperimentExecutionChannelAggregate>(cellId)).OfType<StateChangedCellExecution>().Select(item => item.State).ToList();
        } while (states.Count < 3);

        // The cell went from StartingWithReset to Aborting and then to Idle, in that order.
        Assert.Equal(new[] { CellExecutionStateEnum.StartingWithReset, CellExecutionStateEnum.Aborting, CellExecutionStateEnum.Idle }, states);
        // Exactly two messages had arrived when the wait ended: the log is opened by
        // StreamExperimentStarted and closed by StreamExperimentFinished.
        await StoreTestKit.WaitUntilAsync(() => logs.Received.Count == 2);
        Assert.IsType<StreamExperimentStarted>(logs.Received[0]);
        Assert.IsType<StreamExperimentFinished>(logs.Received[1]);
    }

    [Fact]
    public async Task A_stopped_run_resets_its_channel_so_the_tester_ends_the_script()
    {
        // ResettableTester is both the controller collection and every device connection, so each
        // reset the saga asks for lands in its Resets list.
        var tester = new ResettableTester();
        await using var kit = await ContextTestKit.StartAsync(builder =>
        {
            builder.RegisterInstance(new SagaSettings());
            builder.RegisterType<ExperimentExecutionCache>().As<IExperimentExecutionCache>().SingleInstance();
            builder.RegisterInstance(tester).As<IControllerCollection>();
            // A fresh RecordingStream takes the log streams, and this test never reads it.
            builder.RegisterInstance(new RecordingStream()).AsImplementedInterfaces();
            builder.RegisterType<ExperimentExecutionSaga>();
            builder.RegisterType<SyncExperimentExecutionToChannels>();
        });
        await kit.StartBuilderAsync<ExperimentExecutionSaga>();
        await kit.StartBuilderAsync<SyncExperimentExecutionToChannels>();
        Guid executionId = Guid.NewGuid(), channelId = Guid.NewGuid();
        var create = ContextTestKit.Command<CreateExperimentExecution>(executionId);
        create.ExperimentName = "E1";
        create.CellGroups = new List<CreateCellGroup>
        {
            new()
            {
                CellGroupId = Guid.NewGuid(), CellGroupName = "G1",
                Cells = new List<CreateCell>
                {
                    new()
                    {
                        ExperimentCellId = Guid.NewGuid(), DeviceId = Guid.NewGuid(), ChannelId = channelId, CellTag = "C1",
                        Scripts = new List<CreateScript> { new() { ScriptId = Guid.NewGuid(), ComposerId = Guid.NewGuid(), ComposerName = "Charge" } }
                    }
                }
            }
        };
        Assert.True((await kit.SendAsync(create)).IsSuccessful);
        // The start resets the channel before its script is sent.
        await StoreTestKit.WaitUntilAsync(() => tester.Resets.Count == 1);

        // AbortAllExecution targets the whole execution by its id, and IgnoreConcurrency means no
        // version has to be passed after the run has moved on.
        var stop = ContextTestKit.Command<AbortAllExecution>(executionId);
        stop.IgnoreConcurrency = true;
        Assert.True((await kit.SendAsync(stop)).IsSuccessful);

        // A second reset on the same channel is how the stop reaches the tester, and both recorded
        // resets carry channelId.
        await StoreTestKit.WaitUntilAsync(() => tester.Resets.Count == 2);
        Assert.All(tester.Resets, item => Assert.Equal(channelId, item));
    }

    [Fact]
    public async Task A_composer_is_refused_while_no_default_script_exists_to_copy()
    {
        await using var kit = await ContextTestKit.StartAsync(builder =>
        {
            builder.RegisterInstance(new SagaSettings());
            builder.RegisterType<CreateComposerSaga>();
        });
        // StartBuilderAsync returns the started saga, which this test calls directly rather than
        // through the pipeline.
        var saga = await kit.StartBuilderAsync<CreateComposerSaga>();

        // No standard composer with a default script was stored in this kit, so the saga has
        // nothing to copy.
        var result = await saga.HandleAsync(new CreateComposer { AggregateId = Guid.NewGuid(), CorrelationId = Guid.NewGuid(), Name = "Charge", DelayCount = 1 });

        Assert.False(result.IsSuccessful);
        // Checking the error code ties the refusal to this case, not just to any failure.
        Assert.Contains(result.ValidationResults, item => item.ErrorCode == "CreateComposerSaga_2");
    }

    [Fact]
    public async Task A_composer_copy_that_fails_once_is_made_when_the_finished_script_duplication_is_handled_again()
    {
        await using var kit = await ContextTestKit.StartAsync(builder =>
        {
            builder.RegisterInstance(new SagaSettings());
            builder.RegisterType<DuplicateComposerSaga>();
            // The container's IAggregateRepository, including the one the saga gets, is wrapped in
            // FirstComposerCopyFails. DispatchProxy.Create builds the proxy, and Inner is set
            // right after so calls can be forwarded.
            builder.RegisterDecorator<IAggregateRepository>((_, _, inner) =>
            {
                var repository = DispatchProxy.Create<IAggregateRepository, FirstComposerCopyFails>();
                ((FirstComposerCopyFails)(object)repository).Inner = inner;
                return repository;
            });
        });
        await kit.StartBuilderAsync<DuplicateComposerSaga>();
        // The test's own writes also go through the wrapped repository, which changes only a
        // CopyAsync of a ComposerAggregate.
        var repository = kit.Container.Resolve<IAggregateRepository>();
        Guid correlationId = Guid.NewGuid(), duplicateComposerId = Guid.NewGuid(), scriptId = Guid.NewGuid();
        var create = new CreateStandardComposer
        {
            AggregateId = Guid.NewGuid(), CorrelationId = Guid.NewGuid(), Name = "Cycling",
            Script = new AttachDefaultComposerScript { ScriptId = scriptId, Name = "Default", Body = new ushort[] { 1 }, FieldLists = new List<AttachDefaultComposerFieldList>() }
        };
        // The original composer, named Cycling, is built from the command and saved directly,
        // together with the default script whose id the finished event will carry.
        await new ComposerAggregate(create, NullLogger.Instance).SaveAsync(repository);
        // The pending duplication as the command stores it before the script is duplicated.
        await kit.Container.Resolve<IReadModelWriter<DuplicateComposerEntity>>().UpsertAsync(
            new DuplicateComposerEntity(correlationId, 0, create.AggregateId, duplicateComposerId, Guid.NewGuid(), Guid.NewGuid()));

        // DuplicateScriptFinished is imported under the script's id, and its correlationId links
        // it to the pending duplication written above.
        await repository.ImportEventsAsync(scriptId, new List<IAggregateEvent>
        {
            new DuplicateScriptFinished { Identification = new AggregateIdentification(scriptId, nameof(ScriptAggregate)), CorrelationId = correlationId }
        }, typeof(ScriptAggregate));

        // The first copy fails; the event's retry finds the pending duplication and copies the composer.
        var copy = await kit.WaitForAsync<DuplicateComposerSagaScriptComposer>(item => item.ResponseId == duplicateComposerId);
        // The copy is named after the original with a suffix, so Cycling becomes Cycling - Copy.
        Assert.Equal("Cycling - Copy", copy.Name);
    }

    /// <summary>The store refuses the first copy of a composer, as a failed write does.</summary>
    public class FirstComposerCopyFails : DispatchProxy
    {
        /// <summary>
        /// Counts composer copies only, so the first copy is refused while later copies and all
        /// other calls pass through.
        /// </summary>
        private int _composerCopies;

        /// <summary>
        /// This is set after DispatchProxy.Create, because the proxy is built through a
        /// parameterless constructor and cannot take the inner repository as an argument.
        /// </summary>
        public IAggregateRepository Inner { get; set; } = null!;

        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args)
        {
            // Interlocked.Increment runs only once the name and ComposerAggregate checks pass, so
            // other calls do not use up the count. A count of 1 marks the first copy, and 2 or
            // more is forwarded.
            if (targetMethod!.Name == nameof(IAggregateRepository.CopyAsync) && targetMethod.GetGenericArguments()[0] == typeof(ComposerAggregate)
                && Interlocked.Increment(ref _composerCopies) == 1)
            {
                // The refusal comes back as a completed task holding a PersistanceResult with an
                // exception added, not as a thrown exception.
                var failed = new PersistanceResult();
                failed.AddException(new InvalidOperationException("The store refused the write."));
                return Task.FromResult(failed);
            }

            // Every other call is forwarded by reflection to the wrapped repository with the same
            // arguments.
            return targetMethod.Invoke(Inner, args);
        }
    }

    /// <summary>The channel log streams, as the saga hands them on.</summary>
    private sealed class RecordingStream : IHandleStream<StreamExperimentStarted>, IHandleStream<StreamExperimentFinished>,
        IHandleStream<StreamScriptLogEntry>, IHandleStream<SollaRix.Server.Services.Contexts.ExperimentContext.Streams.Measurements.MeasurementHeader.MeasurementHeader>,
        IHandleStream<MeasurementFooter>
    {
        /// <summary>
        /// Messages are kept in arrival order, and the abort test reads them by index.
        /// </summary>
        public List<StreamBase> Received { get; } = new();

        private Task<StreamResult> Record(StreamBase data)
        {
            // The lock keeps concurrent handler calls from corrupting the list, and each message
            // is answered with a default StreamResult.
            lock (Received) Received.Add(data);
            return Task.FromResult(new StreamResult());
        }

        public Task<StreamResult> HandleAsync(StreamExperimentStarted data) => Record(data);
        public Task<StreamResult> HandleAsync(StreamExperimentFinished data) => Record(data);
        public Task<StreamResult> HandleAsync(StreamScriptLogEntry data) => Record(data);
        public Task<StreamResult> HandleAsync(SollaRix.Server.Services.Contexts.ExperimentContext.Streams.Measurements.MeasurementHeader.MeasurementHeader data) => Record(data);
        public Task<StreamResult> HandleAsync(MeasurementFooter data) => Record(data);
    }

    private sealed class RecordingHandler<T> : IHandleCommand<T> where T : ICommand
    {
        /// <summary>
        /// Commands are kept in the order they arrive and each is reported as successful. There is
        /// no lock, because the device report test awaits each report before sending the next.
        /// </summary>
        public List<T> Commands { get; } = new();

        public Task<CommandResult> HandleAsync(T command)
        {
            Commands.Add(command);
            return Task.FromResult(new CommandResult { IsSuccessful = true });
        }
    }

    /// <summary>One connected tester whose channels take every reset (the only way to end a script there).</summary>
    internal sealed class ResettableTester : IControllerCollection, IDeviceConnection
    {
        public List<Guid> Resets { get; } = new();
        public bool IsStarted => true;
        /// <summary>
        /// DevicesState and State throw, so the stop test passes only while the saga path never
        /// reads them.
        /// </summary>
        public SystemDevicesState DevicesState => throw new NotSupportedException();
        public IDeviceState State => throw new NotSupportedException();
        /// <summary>
        /// Every device id gets this same object as its connection, and every connection is
        /// reported to exist, so each channel call reaches it.
        /// </summary>
        public IDeviceConnection GetConnection(Guid deviceId) => this;
        public bool ConnectionExists(Guid deviceId) => true;
        public bool InstanceIdExists(Guid instanceId) => false;
        public Task StartAsync(CancellationToken token) => Task.CompletedTask;
        public Task StopAsync(CancellationToken token) => Task.CompletedTask;
        public Task<bool> CheckConnectionAsync(Uri connectionUri, CancellationToken token) => Task.FromResult(true);
        public Task<IDeviceConnection> RegisterDeviceAsync(Guid deviceId, Uri connectionUri, string controllerName, ControllerType type, bool resetOnStart, CancellationToken token) =>
            Task.FromResult<IDeviceConnection>(this);
        public Task UnregisterDeviceAsync(Guid deviceId) => Task.CompletedTask;
        public Task PauseChannelAsync(Guid channelId) => Task.CompletedTask;
        public Task ResumeChannelAsync(Guid channelId) => Task.CompletedTask;

        /// <summary>
        /// Records the channel of each reset under a lock and reports the reset as taken.
        /// </summary>
        public Task<bool> ResetChannelAsync(Guid channelId, CancellationToken token)
        {
            lock (Resets) Resets.Add(channelId);
            return Task.FromResult(true);
        }

        public Task<bool> StartScriptOnChannelAsync(Guid channelId, string script, CancellationToken token) => Task.FromResult(true);
        public Task<bool> UpdateCustomScriptOnChannelAsync(Guid channelId, string customScript, CancellationToken token) => Task.FromResult(true);
        public Task<bool> ChangeNominalTemperatureAsync(decimal temperature) => Task.FromResult(true);
        public Task<bool> ChangeControllerNameAsync(string deviceAlias) => Task.FromResult(true);
        public Task<bool> ShutdownAsync(CancellationToken token) => Task.FromResult(true);
        public Task<bool> RestartAsync(CancellationToken token) => Task.FromResult(true);
        public Task<bool> ChannelSyncedAsync(Guid channelId) => Task.FromResult(true);
        public Task<bool> InsertCellAsync(Guid channelId) => Task.FromResult(true);
        public Task<bool> ChangeCellTagAsync(Guid channelId, string cellTag) => Task.FromResult(true);
        public Task<bool> RemoveCellAsync(Guid channelId) => Task.FromResult(true);
        public Task<bool> DisconnectDeviceFromServerAsync() => Task.FromResult(true);
        public Task UpdateControllerAsync(Version targetVersion, string rootPassword, CancellationToken token) => Task.CompletedTask;
        public Task<bool> PerformUpdateControllerPasswordValidAsync(string rootPassword) => Task.FromResult(true);
    }

    /// <summary>No controller is connected: pausing a channel is only logged.</summary>
    private sealed class NoControllers : IControllerCollection
    {
        public bool IsStarted => true;
        public SystemDevicesState DevicesState => throw new NotSupportedException();
        /// <summary>
        /// No device has a connection and GetConnection returns null, which is how the channel
        /// reset at the start goes unanswered in the abort test.
        /// </summary>
        public IDeviceConnection GetConnection(Guid deviceId) => null!;
        public bool ConnectionExists(Guid deviceId) => false;
        public bool InstanceIdExists(Guid instanceId) => false;
        public Task StartAsync(CancellationToken token) => Task.CompletedTask;
        public Task StopAsync(CancellationToken token) => Task.CompletedTask;
        /// <summary>
        /// Connection checks report failure, and registering a device throws.
        /// </summary>
        public Task<bool> CheckConnectionAsync(Uri connectionUri, CancellationToken token) => Task.FromResult(false);
        public Task<IDeviceConnection> RegisterDeviceAsync(Guid deviceId, Uri connectionUri, string controllerName, ControllerType type, bool resetOnStart, CancellationToken token) =>
            throw new NotSupportedException();
        public Task UnregisterDeviceAsync(Guid deviceId) => Task.CompletedTask;
    }
}
