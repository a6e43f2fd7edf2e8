using Autofac;
using Microsoft.Extensions.Logging.Abstractions;
using SollaRix.Server.Contract.Connections;
using SollaRix.Server.Contract.Connections.Query;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages.Payloads;
using SollaRix.Server.Contract.Connections.State;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Services.Contexts.DeviceContext;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentExecutions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.TestCells;
using SollaRix.Server.Tests.Contexts;
using ChannelType = SollaRix.Server.Contract.Connections.ChannelType;
using RenameDevice = SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands.RenameDevice;

namespace SollaRix.Server.Tests.Experiment.Sagas;

public class ExperimentSagaTests
{
    [Fact]
    public async Task The_test_cell_saga_follows_a_channel_and_the_rename_of_its_device()
    {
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
        channel.ChannelType = SollaRix.Server.Services.Contexts.DeviceContext.ChannelType.ChannelBoard;
        Assert.True((await kit.SendAsync(channel)).IsSuccessful);
        await kit.WaitForAsync<TestCellSagaChannelDeviceName>(item => item.ResponseId == channel.AggregateId && item.DeviceName == "Tester 1");

        var rename = ContextTestKit.Command<RenameDevice>(create.AggregateId);
        rename.DeviceName = "Tester 2";
        rename.IgnoreConcurrency = true;
        Assert.True((await kit.SendAsync(rename)).IsSuccessful);

        var row = await kit.WaitForAsync<TestCellSagaChannelDeviceName>(item => item.DeviceName == "Tester 2");
        Assert.Equal(channel.AggregateId, row.ResponseId);
        Assert.Equal("Channel 1", row.ChannelName);
    }

    [Fact]
    public async Task Device_reports_move_the_cell_through_its_states_and_an_unexpected_reset_aborts_it()
    {
        var cache = new ExperimentExecutionCache();
        var commands = new RecordingHandler<ExecuteCellCommand>();
        var handler = new ExperimentExecutionDeviceHandler(new NoControllers(), cache, commands, new RecordingHandler<AddScriptProgress>(),
            new RecordingHandler<CompleteScriptInit>(), NullLogger<ExperimentExecutionDeviceHandler>.Instance);
        var cell = new Cell { ExperimentCellId = Guid.NewGuid(), DeviceId = Guid.NewGuid(), ChannelId = Guid.NewGuid(), State = CellExecutionStateEnum.StartingWithReset };
        var execution = new ExperimentExecution(Guid.NewGuid(), 0);
        execution.CellGroups.Add(new CellGroup { Cells = { cell } });
        cache.AddExperiment(execution);

        HeaderPayloadMessage<InitCompletePayload> Reset(ChannelType type) => new()
            { DeviceId = cell.DeviceId, ChannelId = cell.ChannelId, ChannelType = type, Payload = new InitCompletePayload() };
        HeaderPayloadMessage<ScriptExecutionStateChangedPayload> Script(string state) => new()
            { DeviceId = cell.DeviceId, ChannelId = cell.ChannelId, Payload = new ScriptExecutionStateChangedPayload { ExecutionState = state } };

        // A main board reset is not a channel's; the cell waiting for its reset moves on.
        await handler.HandleAsync(Reset(ChannelType.MainBoard));
        await handler.HandleAsync(Reset(ChannelType.ChannelBoard));
        cell.State = CellExecutionStateEnum.StartingWithScript;
        await handler.HandleAsync(Script("Init"));
        cell.State = CellExecutionStateEnum.ScriptRunning;
        await handler.HandleAsync(Script("Finished"));
        // A reset while the script runs was not asked for.
        await handler.HandleAsync(Reset(ChannelType.ChannelBoard));

        Assert.Equal(new CellExecutionCommandEnum?[]
        {
            CellExecutionCommandEnum.ResetByChannel, CellExecutionCommandEnum.ScriptStartedByChannel,
            CellExecutionCommandEnum.Finish, CellExecutionCommandEnum.Abort
        }, commands.Commands.Select(item => item.Command));
        Assert.All(commands.Commands, item => Assert.Equal(cell.ExperimentCellId, item.AggregateId));
    }

    private sealed class RecordingHandler<T> : IHandleCommand<T> where T : ICommand
    {
        public List<T> Commands { get; } = new();

        public Task<CommandResult> HandleAsync(T command)
        {
            Commands.Add(command);
            return Task.FromResult(new CommandResult { IsSuccessful = true });
        }
    }

    /// <summary>No controller is connected: pausing a channel is only logged.</summary>
    private sealed class NoControllers : IControllerCollection
    {
        public bool IsStarted => true;
        public SystemDevicesState DevicesState => throw new NotSupportedException();
        public IDeviceConnection GetConnection(Guid deviceId) => null!;
        public bool ConnectionExists(Guid deviceId) => false;
        public bool InstanceIdExists(Guid instanceId) => false;
        public Task StartAsync(CancellationToken token) => Task.CompletedTask;
        public Task StopAsync(CancellationToken token) => Task.CompletedTask;
        public Task<bool> CheckConnectionAsync(Uri connectionUri, CancellationToken token) => Task.FromResult(false);
        public Task<IDeviceConnection> RegisterDeviceAsync(Guid deviceId, Uri connectionUri, string controllerName, ControllerType type, bool resetOnStart, CancellationToken token) =>
            throw new NotSupportedException();
        public Task UnregisterDeviceAsync(Guid deviceId) => Task.CompletedTask;
    }
}
