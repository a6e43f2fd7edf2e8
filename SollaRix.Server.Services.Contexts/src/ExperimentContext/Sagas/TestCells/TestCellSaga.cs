/*
 * Turns events from experiment definitions, experiment executions, execution channels, devices,
 * channels and test cells into commands on test cell aggregates. It keeps four read models of its
 * own so it can find which test cell an event concerns. TestCell events only update those rows:
 * links to experiment, cell group and channel, state, tag and availability. The other events read
 * the rows to pick targets, then send commands with IgnoreConcurrency set and the triggering
 * event's CorrelationId. Every handler except those for DeviceDeleted and ChannelUnavailable
 * returns at once while RestoreRunning is true. Many lookups use Single, so a row must already be
 * written by an earlier event before events that read it arrive; for example,
 * CellsCompositionChanged writes a cell group's materials row.
 */
using Microsoft.Extensions.Logging;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.TestCells;
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsAssignment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsAssembly;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsComposition;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellGroup;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Experiment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.SyncExperimentTestCell;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCell;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCellInExperiment;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Events;
using MediatR;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCellInExperiment.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Commands.TestCellInExperiment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Commands.TestCell;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.SyncExperimentTestCell;
using ChannelCreated = SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Events.ChannelCreated;
using DeviceRenamed = SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events.DeviceRenamed;
using ITestCellMaterial = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCellInExperiment.Components.ITestCellMaterial;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.TestCells;

/// <summary>
/// Each private HandleAsync overload serves one registered event type. All state shared between
/// handlers lives in the injected read models; the class's own fields only hold dependencies set
/// once in the constructor.
/// </summary>
public class TestCellSaga : SagaBase
{
    private readonly ILogger<TestCellSaga> _logger;
    /// <summary>
    /// Handlers for the commands sent below, one field per command type. Most commands are
    /// addressed to a test cell aggregate through a read model row's ResponseId or an id carried by
    /// the event.
    /// </summary>
    private readonly IHandleCommand<ChangeTestCellElectrode1Weight> _changeTestCellElectrode1Weight;
    private readonly IHandleCommand<ChangeTestCellElectrode2Weight> _changeTestCellElectrode2Weight;
    /// <summary>
    /// Shared by all seven single-material composition events. ProcessMaterialAsync fills the
    /// command's Material with whichever part changed, so one handler covers electrodes,
    /// electrolyte, sleeve, sealing ring and both plungers.
    /// </summary>
    private readonly IHandleCommand<ChangeTestCellMaterial> _changeTestCellMaterial;
    private readonly IHandleCommand<ChangeTestCellElectrolyteVolume> _changeTestCellElectrolyteVolume;
    private readonly IHandleCommand<AddTestCellToCellGroup> _addTestCellToCellGroup;
    /// <summary>
    /// Used instead of _addTestCellToCellGroup when the test cell row is flagged reusable; the
    /// command built for it carries no materials, volume or electrode weights.
    /// </summary>
    private readonly IHandleCommand<AddReusableTestCellToCellGroup> _addReusableTestCellToCellGroup;
    private readonly IHandleCommand<RemoveTestCellFromCellGroup> _removeTestCellFromCellGroup;
    private readonly IHandleCommand<TestCellRenameExperiment> _testCellRenameExperiment;
    /// <summary>
    /// The Available variants rename cells in the available set, which are found through the
    /// available-cells read model rather than the test cell rows.
    /// </summary>
    private readonly IHandleCommand<TestCellRenameAvailableExperiment> _renameAvailableExperiment;
    private readonly IHandleCommand<TestCellRenameCellGroup> _testCellRenameCellGroup;
    private readonly IHandleCommand<TestCellRenameAvailableCellGroup> _renameAvailableCellGroup;
    private readonly IHandleCommand<TestCellStartExperiment> _testCellStartExperiment;
    private readonly IHandleCommand<TestCellStopExperiment> _testCellStopExperiment;
    /// <summary>
    /// Sent in two places: from CellAssigned with AutoAssigned false, and after a cell joins a
    /// group while its row already names a channel, with AutoAssigned true.
    /// </summary>
    private readonly IHandleCommand<AssignTestCell> _assignTestCell;
    private readonly IHandleCommand<RemoveTestCellAssignment> _removeTestCellAssignment;
    private readonly IHandleCommand<AddTestCellAsAvailable> _addTestCellAsAvailable;
    private readonly IHandleCommand<RemoveTestCellAsAvailable> _removeTestCellAsAvailable;
    
    /// <summary>
    /// Carries the whole composition in one command and is used only by the CellsCompositionChanged
    /// handler; single-part changes go through _changeTestCellMaterial instead.
    /// </summary>
    private readonly IHandleCommand<ChangeTestCellComposition> _changeTestCellMaterials;

    private readonly IHandleCommand<RenameTestCellChannel> _renameTestCellChannel;
    private readonly IHandleCommand<RenameTestCellDevice> _renameTestCellDevice;
    /// <summary>
    /// Both are used by the CellInfoChanged handler: CreateTestCell runs only when no row has the
    /// reported tag, InsertTestCell runs in either case.
    /// </summary>
    private readonly IHandleCommand<InsertTestCell> _insertTestCell;
    private readonly IHandleCommand<RemoveTestCell> _removeTestCell;
    private readonly IHandleCommand<CreateTestCell> _createTestCell;
    /// <summary>
    /// Finish commands for cell group creation and cell count changes. Which of the two
    /// count-change handlers runs depends on whether the event names a last test cell.
    /// </summary>
    private readonly IHandleCommand<FinishCreateCellGroup> _finishCreateCellGroupHandler;
    private readonly IHandleCommand<FinishChangeNumberOfCells> _finishChangeNumberOfCellsHandler;
    private readonly IHandleCommand<ExperimentFinishChangeNumberOfCells> _experimentFinishChangeNumberOfCells;

    /// <summary>
    /// One row per test cell keyed by ResponseId, the test cell aggregate id. It holds the
    /// experiment, cell group and experiment cell links, the running experiment, channel and
    /// device, state, tag and the reusable and PAT button flags. Only the TestCell event handlers
    /// in this class write it.
    /// </summary>
    private readonly IReadModelReader<TestCellSagaTestCell> _sagaTestCellReader;
    private readonly IReadModelWriter<TestCellSagaTestCell> _sagaTestCellWriter;
    /// <summary>
    /// One row per test cell in the available set, holding the experiment and cell group it is
    /// available in. TestCellAsAvailableAdded creates it; removal, deletion, disassembly and
    /// experiment start delete it.
    /// </summary>
    private readonly IReadModelReader<TestCellSagaAvailableTestCell> _sagaAvailableCellsReader;
    private readonly IReadModelWriter<TestCellSagaAvailableTestCell> _sagaAvailableCellsWriter;
    /// <summary>
    /// Channel and device names keyed by channel id. ChannelAvailable and ChannelCreated write
    /// them, the rename handlers update them, and DeviceDeleted and ChannelUnavailable delete them.
    /// CellAssigned reads them to put names on the assignment command.
    /// </summary>
    private readonly IReadModelReader<TestCellSagaChannelDeviceName> _sagaChannelDeviceNameReader;
    private readonly IReadModelWriter<TestCellSagaChannelDeviceName> _sagaChannelDeviceNameWriter;
    /// <summary>
    /// One row per cell group, keyed by cell group id in ResponseId plus ExperimentId. It holds the
    /// group's seven materials and electrolyte volume, which are copied onto non-reusable cells
    /// added to the group later.
    /// </summary>
    private readonly IReadModelReader<TestCellSagaMaterials> _sagaMaterialsReader;
    private readonly IReadModelWriter<TestCellSagaMaterials> _sagaMaterialsWriter;

    /// <summary>
    /// Stores every dependency, registers the saga with its base class for the six aggregate types
    /// listed, then binds each event type to its handler.
    /// </summary>
    public TestCellSaga(
        ICatchupSubscriptionHandler subscription,
        ILogger<TestCellSaga> logger,
        IMediator mediator,
        IAggregatePositionRepository<TestCellSaga> position,
        
        IHandleCommand<ChangeTestCellElectrode1Weight> changeTestCellElectrode1Weight,
        IHandleCommand<ChangeTestCellElectrode2Weight> changeTestCellElectrode2Weight,
        IHandleCommand<ChangeTestCellMaterial> changeTestCellMaterial,
        IHandleCommand<ChangeTestCellElectrolyteVolume> changeTestCellElectrolyteVolume,
        IHandleCommand<AddTestCellToCellGroup> addTestCellToCellGroup,
        IHandleCommand<AddReusableTestCellToCellGroup> addReusableTestCellToCellGroup,
        IHandleCommand<RemoveTestCellFromCellGroup> removeTestCellFromCellGroup,
        IHandleCommand<TestCellRenameExperiment> testCellRenameExperiment,
        IHandleCommand<TestCellRenameAvailableExperiment> renameAvailableExperiment,
        IHandleCommand<TestCellRenameCellGroup> testCellRenameCellGroup,
        IHandleCommand<TestCellRenameAvailableCellGroup> renameAvailableCellGroup,
        IHandleCommand<TestCellStartExperiment> testCellStartExperiment,
        IHandleCommand<TestCellStopExperiment> testCellStopExperiment,
        IHandleCommand<AssignTestCell> assignTestCell,
        IHandleCommand<RemoveTestCellAssignment> removeTestCellAssignment,
        IHandleCommand<AddTestCellAsAvailable> addTestCellAsAvailable,
        IHandleCommand<RemoveTestCellAsAvailable> removeTestCellAsAvailable,
        IHandleCommand<ChangeTestCellComposition> changeTestCellMaterials,
        IHandleCommand<RenameTestCellChannel> renameTestCellChannel,
        IHandleCommand<RenameTestCellDevice> renameTestCellDevice,
        IHandleCommand<InsertTestCell> insertTestCell,
        IHandleCommand<RemoveTestCell> removeTestCell,
        IHandleCommand<CreateTestCell> createTestCell,
        IHandleCommand<FinishCreateCellGroup> finishCreateCellGroupHandler,
        IHandleCommand<FinishChangeNumberOfCells> finishChangeNumberOfCellsHandler,
        IHandleCommand<ExperimentFinishChangeNumberOfCells> experimentFinishChangeNumberOfCells,
        IReadModelReader<TestCellSagaTestCell> sagaTestCellReader,
        IReadModelWriter<TestCellSagaTestCell> sagaTestCellWriter,
        IReadModelReader<TestCellSagaAvailableTestCell> sagaAvailableCellsReader,
        IReadModelWriter<TestCellSagaAvailableTestCell> sagaAvailableCellsWriter,
        IReadModelReader<TestCellSagaChannelDeviceName> sagaChannelDeviceNameReader,
        IReadModelWriter<TestCellSagaChannelDeviceName> sagaChannelDeviceNameWriter,
        IReadModelReader<TestCellSagaMaterials> sagaMaterialsReader,
        IReadModelWriter<TestCellSagaMaterials> sagaMaterialsWriter,
        SagaSettings settings) : base(subscription, logger, mediator, settings)
    {
        // The logger is passed to the base class too, but this field is what
        // StateChangedCellExecution logs through.
        _logger = logger;
        _changeTestCellElectrode1Weight = changeTestCellElectrode1Weight;
        _changeTestCellElectrode2Weight = changeTestCellElectrode2Weight;
        _changeTestCellMaterial = changeTestCellMaterial;
        _changeTestCellElectrolyteVolume = changeTestCellElectrolyteVolume;
        _addTestCellToCellGroup = addTestCellToCellGroup;
        _addReusableTestCellToCellGroup = addReusableTestCellToCellGroup;
        _removeTestCellFromCellGroup = removeTestCellFromCellGroup;
        _testCellRenameExperiment = testCellRenameExperiment;
        _renameAvailableExperiment = renameAvailableExperiment;
        _testCellRenameCellGroup = testCellRenameCellGroup;
        _renameAvailableCellGroup = renameAvailableCellGroup;
        _testCellStartExperiment = testCellStartExperiment;
        _testCellStopExperiment = testCellStopExperiment;
        _assignTestCell = assignTestCell;
        _removeTestCellAssignment = removeTestCellAssignment;
        _addTestCellAsAvailable = addTestCellAsAvailable;
        _removeTestCellAsAvailable = removeTestCellAsAvailable;
        _changeTestCellMaterials = changeTestCellMaterials;
        _renameTestCellChannel = renameTestCellChannel;
        _renameTestCellDevice = renameTestCellDevice;
        _insertTestCell = insertTestCell;
        _removeTestCell = removeTestCell;
        _createTestCell = createTestCell;
        _finishCreateCellGroupHandler = finishCreateCellGroupHandler;
        _finishChangeNumberOfCellsHandler = finishChangeNumberOfCellsHandler;
        _experimentFinishChangeNumberOfCells = experimentFinishChangeNumberOfCells;
        _sagaTestCellReader = sagaTestCellReader;
        _sagaTestCellWriter = sagaTestCellWriter;
        _sagaAvailableCellsReader = sagaAvailableCellsReader;
        _sagaAvailableCellsWriter = sagaAvailableCellsWriter;
        _sagaChannelDeviceNameReader = sagaChannelDeviceNameReader;
        _sagaChannelDeviceNameWriter = sagaChannelDeviceNameWriter;
        _sagaMaterialsReader = sagaMaterialsReader;
        _sagaMaterialsWriter = sagaMaterialsWriter;
        Register<TestCellSaga>(position, new ProjectionSettings(new List<Type>
        {
            typeof(ExperimentDefinitionAggregate),
            typeof(ExperimentExecutionAggregate),
            typeof(ExperimentExecutionChannelAggregate),
            typeof(DeviceAggregate),
            typeof(ChannelAggregate),
            typeof(TestCellAggregate)
        }, typeof(TestCellSaga)));
        //Composition
        subscription.RegisterEventHandler<CellElectrodeWeightChanged>(HandleAsync);
        // Each HandleAsync method group resolves to the private overload whose parameter is the
        // registered event type. Adding an event therefore needs both a registration here and a
        // matching overload.
        subscription.RegisterEventHandler<ExperimentTestCellToCellGroupAdded>(HandleAsync);
        subscription.RegisterEventHandler<ExperimentTestCellFromCellGroupRemoved>(HandleAsync);
        subscription.RegisterEventHandler<ExperimentRenamed>(HandleAsync);
        subscription.RegisterEventHandler<CellGroupRenamed>(HandleAsync);
        subscription.RegisterEventHandler<CellAssigned>(HandleAsync);
        subscription.RegisterEventHandler<CellAssignmentRemoved>(HandleAsync);
        subscription.RegisterEventHandler<ExperimentStarted>(HandleAsync);
        subscription.RegisterEventHandler<CellsCompositionElectrode1Changed>(HandleAsync);
        subscription.RegisterEventHandler<CellsCompositionElectrode2Changed>(HandleAsync);
        subscription.RegisterEventHandler<CellsCompositionElectrolyteVolumeChanged>(HandleAsync);
        subscription.RegisterEventHandler<CellsCompositionElectrolyteChanged>(HandleAsync);
        subscription.RegisterEventHandler<CellsCompositionInsulationSleeveChanged>(HandleAsync);
        subscription.RegisterEventHandler<CellsCompositionLowerPlungerChanged>(HandleAsync);
        subscription.RegisterEventHandler<CellsCompositionSealingRingChanged>(HandleAsync);
        subscription.RegisterEventHandler<CellsCompositionUpperPlungerChanged>(HandleAsync);
        subscription.RegisterEventHandler<CellsCompositionChanged>(HandleAsync);
        //AvailableTestCell
        subscription.RegisterEventHandler<ExperimentAvailableTestCellAdded>(HandleAsync);
        // ExperimentAvailableTestCellRemoved asks the test cell to leave the available set, while
        // CellGroupDeleted registered next to it only drops the group's materials row.
        subscription.RegisterEventHandler<ExperimentAvailableTestCellRemoved>(HandleAsync);
        subscription.RegisterEventHandler<CellGroupDeleted>(HandleAsync);
        //SyncExperimentTestCell
        subscription.RegisterEventHandler<CreateCellGroupCommandFinished>(HandleAsync);
        // Both finish events close multi-step cell group operations by sending a finish command,
        // either to the last test cell or to the experiment.
        subscription.RegisterEventHandler<ChangeNumberOfCellsCommandFinished>(HandleAsync);
        //ExecutionMethod
        subscription.RegisterEventHandler<AllExecutionAborted>(HandleAsync);
        // Execution events that stop test cells; the three differ in how the affected cells are
        // found: by running experiment, by experiment cell id, or by device and channel.
        subscription.RegisterEventHandler<CellExecutionAborted>(HandleAsync);
        subscription.RegisterEventHandler<StateChangedCellExecution>(HandleAsync);
        //Device
        subscription.RegisterEventHandler<DeviceRenamed>(HandleAsync);
        // Device events only touch the channel-device name rows and, for a rename, the device name
        // held by each test cell on that device.
        subscription.RegisterEventHandler<DeviceDeleted>(HandleAsync);
        //Channel
        subscription.RegisterEventHandler<CellInfoChanged>(HandleAsync);
        // Channel events cover cell insertion (CellInfoChanged) and removal, channel renames and
        // the channel-device lookup rows.
        subscription.RegisterEventHandler<CellRemoved>(HandleAsync);
        subscription.RegisterEventHandler<ChannelRenamed>(HandleAsync);
        subscription.RegisterEventHandler<ChannelAvailable>(HandleAsync);
        subscription.RegisterEventHandler<ChannelCreated>(HandleAsync);
        subscription.RegisterEventHandler<ChannelUnavailable>(HandleAsync);
        //TestCell        
        subscription.RegisterEventHandler<TestCellCreated>(HandleAsync);
        // These handlers only update the saga's own read model rows, keeping them in step with
        // what the test cell aggregates have applied.
        subscription.RegisterEventHandler<TestCellDeleted>(HandleAsync);
        subscription.RegisterEventHandler<TestCellToCellGroupAdded>(HandleAsync);
        subscription.RegisterEventHandler<TestCellFromCellGroupRemoved>(HandleAsync);
        subscription.RegisterEventHandler<ReusableTestCellToCellGroupAdded>(HandleAsync);
        subscription.RegisterEventHandler<TestCellDisassembled>(HandleAsync);
        subscription.RegisterEventHandler<TestCellExperimentStopped>(HandleAsync);
        subscription.RegisterEventHandler<TestCellExperimentStarted>(HandleAsync);
        subscription.RegisterEventHandler<TestCellInserted>(HandleAsync);
        subscription.RegisterEventHandler<TestCellRemoved>(HandleAsync);
        subscription.RegisterEventHandler<TestCellAssigned>(HandleAsync);
        subscription.RegisterEventHandler<TestCellAssignmentRemoved>(HandleAsync);
        subscription.RegisterEventHandler<TestCellStateChanged>(HandleAsync);
        subscription.RegisterEventHandler<TestCellTagChanged>(HandleAsync);
        subscription.RegisterEventHandler<TestCellDeviceRenamed>(HandleAsync);
        subscription.RegisterEventHandler<TestCellChannelRenamed>(HandleAsync);
        subscription.RegisterEventHandler<TestCellAsAvailableAdded>(HandleAsync);
        subscription.RegisterEventHandler<TestCellAsAvailableRemoved>(HandleAsync);
    }
    #region -- ExperimentComposition
    
    private Task HandleAsync(CellElectrodeWeightChanged @event)
    {
        if (RestoreRunning)
        {
            return Task.CompletedTask;
        }

        // Reusable cells keep their own electrode weights, so changes to the group's weights are
        // not pushed to them.
        if (@event.IsReusableCell)
        {
            return Task.CompletedTask;
        }
        // The row is matched on experiment (the event's aggregate id), cell group and experiment
        // cell together. Single throws when no row or more than one row matches, so the cell must
        // already have joined the group.
        var cell = _sagaTestCellReader.Get()
            .Single(item => item.ExperimentId == @event.AggregateId && item.CellGroupId == @event.CellGroupId &&
                            item.ExperimentCellId == @event.ExperimentCellId);
        // The electrode decides the command type. For example, Electrode2 with weight 3 sends
        // ChangeTestCellElectrode2Weight with Electrode2Weight 3 to that cell's aggregate. Any
        // other enum value throws before a command is sent.
        return @event.Electrode switch
        {
            ElectrodeTypeEnum.Electrode1 => _changeTestCellElectrode1Weight.HandleAsync(
                new ChangeTestCellElectrode1Weight
                {
                    IgnoreConcurrency = true,
                    CorrelationId = @event.CorrelationId,
                    AggregateId = cell.ResponseId,
                    ExperimentId = @event.AggregateId,
                    CellGroupId = @event.CellGroupId,
                    ExperimentCellId = @event.ExperimentCellId,
                    Electrode1Weight = @event.Weight
                }),
            ElectrodeTypeEnum.Electrode2 => _changeTestCellElectrode2Weight.HandleAsync(
                new ChangeTestCellElectrode2Weight
                {
                    IgnoreConcurrency = true,
                    CorrelationId = @event.CorrelationId,
                    AggregateId = cell.ResponseId,
                    ExperimentId = @event.AggregateId,
                    CellGroupId = @event.CellGroupId,
                    ExperimentCellId = @event.ExperimentCellId,
                    Electrode2Weight = @event.Weight
                }),
            _ => throw new ArgumentOutOfRangeException($"{@event.Electrode}")
        };
    }

    private async Task HandleAsync(ExperimentRenamed @event)
    {
        if (RestoreRunning)
        {
            return;
        }
        // Cells held as available for this experiment are renamed first, then cells placed in it.
        // The commands are awaited one at a time, so a failing command stops the remaining
        // renames.
        var availableCells = _sagaAvailableCellsReader.Get().Where(item => item.AvailableInExperimentId == @event.AggregateId);
        foreach (var availableCell in availableCells)
        {
            await _renameAvailableExperiment.HandleAsync(new TestCellRenameAvailableExperiment
            {
                IgnoreConcurrency = true,
                CorrelationId = @event.CorrelationId,
                AggregateId = availableCell.ResponseId,
                ExperimentName = @event.Name
            }).ConfigureAwait(false);
        }
        // Matches on ExperimentId alone, so every cell in any cell group of the experiment gets
        // the new name.
        var cells = _sagaTestCellReader.Get().Where(item => item.ExperimentId == @event.AggregateId);
        foreach (var cell in cells)
        {
            await _testCellRenameExperiment.HandleAsync(new TestCellRenameExperiment
            {
                IgnoreConcurrency = true,
                CorrelationId = @event.CorrelationId,
                AggregateId = cell.ResponseId,
                ExperimentName = @event.Name
            }).ConfigureAwait(false);
        }
    }
    private async Task HandleAsync(CellGroupRenamed @event)
    {
        if (RestoreRunning)
        {
            return;
        }
        // Available cells must match both the experiment and the cell group, since cell group ids
        // are only looked up together with their experiment here.
        var availableCells = _sagaAvailableCellsReader.Get().Where(item => item.AvailableInExperimentId == @event.AggregateId && item.AvailableInCellGroupId == @event.CellGroupId);
        foreach (var availableCell in availableCells)
        {
            await _renameAvailableCellGroup.HandleAsync(new TestCellRenameAvailableCellGroup
            {
                IgnoreConcurrency = true,
                CorrelationId = @event.CorrelationId,
                AggregateId = availableCell.ResponseId,
                CellGroupName = @event.Name
            }).ConfigureAwait(false);
        }
        // Cells placed in the renamed group, matched on experiment and cell group id; the commands
        // are sent sequentially as in the experiment rename.
        var cells = _sagaTestCellReader.Get().Where(item => item.ExperimentId == @event.AggregateId && item.CellGroupId == @event.CellGroupId);
        foreach (var cell in cells)
        {
            await _testCellRenameCellGroup.HandleAsync(new TestCellRenameCellGroup
            {
                IgnoreConcurrency = true,
                CorrelationId = @event.CorrelationId,
                AggregateId = cell.ResponseId,
                CellGroupName = @event.Name
            }).ConfigureAwait(false);
        }
    }

    private Task HandleAsync(CellAssigned @event)
    {
        if (RestoreRunning)
        {
            return Task.CompletedTask;
        }
        // Single throws if the channel has no name row, for instance after ChannelUnavailable or
        // DeviceDeleted removed it.
        var sagaChannelDevice = _sagaChannelDeviceNameReader.Get().Single(item => item.ResponseId == @event.ChannelId);
        // The cell is found by experiment cell id alone, without the experiment or cell group, and
        // Single requires exactly one match.
        var cell = _sagaTestCellReader.Get().Single(item => item.ExperimentCellId == @event.ExperimentCellId);
        // Channel and device names come from the lookup row, while the ids come from the event.
        // AutoAssigned false marks this as the event-driven assignment, unlike the automatic one
        // after a cell joins a group.
        return _assignTestCell.HandleAsync(new AssignTestCell
        {
            AggregateId = cell.ResponseId,
            CorrelationId = @event.CorrelationId,
            IgnoreConcurrency = true,
            ChannelId = @event.ChannelId,
            DeviceId = @event.DeviceId,
            DeviceName = sagaChannelDevice.DeviceName,
            ChannelName = sagaChannelDevice.ChannelName,
            ExperimentId = @event.AggregateId,
            CellGroupId = @event.CellGroupId,
            ExperimentCellId = @event.ExperimentCellId,
            AutoAssigned = false
        });
    }

    private Task HandleAsync(CellAssignmentRemoved @event)
    {
        if (RestoreRunning)
        {
            return Task.CompletedTask;
        }
        // The two flags cover cases where the test cell no longer holds the assignment to remove,
        // so no command is sent for them.
        if (@event.IsTestCellAlreadyDeleted)
        {
            return Task.CompletedTask;
        }
        if (@event.IsAlreadyDisassembled)
        {
            return Task.CompletedTask;
        }
        // Only reached when neither flag is set; Single throws if no row carries this experiment
        // cell id.
        var cell = _sagaTestCellReader.Get().Single(item => item.ExperimentCellId == @event.ExperimentCellId);
        return _removeTestCellAssignment.HandleAsync(new RemoveTestCellAssignment
        {
            IgnoreConcurrency = true,
            CorrelationId = @event.CorrelationId,
            AggregateId = cell.ResponseId
        });
    }

    #region -- Composition

    private Task HandleAsync(CellsCompositionElectrode1Changed @event)
    {
        if (RestoreRunning)
        {
            return Task.CompletedTask;
        }

        // Wraps the event's material id and name in the Electrode1 type. ProcessMaterialAsync
        // switches on that runtime type to pick which slot of the group's materials row to update.
        return ProcessMaterialAsync(@event, _changeTestCellMaterial,
            new Electrode1Material { MaterialId = @event.MaterialId, Name = @event.Name });
    }

    private Task HandleAsync(CellsCompositionElectrode2Changed @event)
    {
        if (RestoreRunning)
        {
            return Task.CompletedTask;
        }

        // Same path as the Electrode1 handler; only the wrapper type differs, and that type
        // selects the Electrode2 slot.
        return ProcessMaterialAsync(@event, _changeTestCellMaterial,
            new Electrode2Material { MaterialId = @event.MaterialId, Name = @event.Name });
    }

    private Task HandleAsync(CellsCompositionElectrolyteChanged @event)
    {
        if (RestoreRunning)
        {
            return Task.CompletedTask;
        }

        // The electrolyte material, as distinct from the electrolyte volume, which has its own
        // handler because it is a number rather than a material.
        return ProcessMaterialAsync(@event, _changeTestCellMaterial,
            new ElectrolyteMaterial { MaterialId = @event.MaterialId, Name = @event.Name });
    }

    private async Task HandleAsync(CellsCompositionElectrolyteVolumeChanged @event)
    {
        if (RestoreRunning)
        {
            return;
        }
        // The materials row is updated first, so cells added to the group afterwards receive the
        // new volume. Single throws if CellsCompositionChanged never created the row for this
        // experiment and group.
        var sagaMaterial = _sagaMaterialsReader.Get().Single(item => item.ResponseId == @event.CellGroupId && item.ExperimentId == @event.AggregateId);
        sagaMaterial.ElectrolyteVolume = @event.ElectrolyteVolume;
        await _sagaMaterialsWriter.UpsertAsync(sagaMaterial).ConfigureAwait(false);
        // Reusable cells are excluded, so they keep the volume they already have.
        var cells = _sagaTestCellReader.Get().Where(sagaTestCell => sagaTestCell.ExperimentId == @event.AggregateId && sagaTestCell.CellGroupId == @event.CellGroupId && !sagaTestCell.IsReusableCell);
        foreach (var cell in cells)
        {
            await _changeTestCellElectrolyteVolume.HandleAsync(new ChangeTestCellElectrolyteVolume
            {
                IgnoreConcurrency = true,
                CorrelationId = @event.CorrelationId,
                AggregateId = cell.ResponseId,
                ElectrolyteVolume = @event.ElectrolyteVolume
            }).ConfigureAwait(false);
        }
    }

    private Task HandleAsync(CellsCompositionInsulationSleeveChanged @event)
    {
        if (RestoreRunning)
        {
            return Task.CompletedTask;
        }

        // Same path as the other single-material handlers, selecting the insulation sleeve slot.
        return ProcessMaterialAsync(@event, _changeTestCellMaterial,
            new InsulationSleeveMaterial { MaterialId = @event.MaterialId, Name = @event.Name });
    }

    private Task HandleAsync(CellsCompositionSealingRingChanged @event)
    {
        if (RestoreRunning)
        {
            return Task.CompletedTask;
        }

        // Selects the sealing ring slot in ProcessMaterialAsync.
        return ProcessMaterialAsync(@event, _changeTestCellMaterial,
            new SealingRingMaterial { MaterialId = @event.MaterialId, Name = @event.Name });
    }

    private Task HandleAsync(CellsCompositionLowerPlungerChanged @event)
    {
        if (RestoreRunning)
        {
            return Task.CompletedTask;
        }

        // Selects the lower plunger slot in ProcessMaterialAsync.
        return ProcessMaterialAsync(@event, _changeTestCellMaterial,
            new LowerPlungerMaterial { MaterialId = @event.MaterialId, Name = @event.Name });
    }

    private Task HandleAsync(CellsCompositionUpperPlungerChanged @event)
    {
        if (RestoreRunning)
        {
            return Task.CompletedTask;
        }

        // Selects the upper plunger slot in ProcessMaterialAsync.
        return ProcessMaterialAsync(@event, _changeTestCellMaterial,
            new UpperPlungerMaterial { MaterialId = @event.MaterialId, Name = @event.Name });
    }

    /// <summary>
    /// While a restore is running, no commands are sent and the materials row is not written.
    /// </summary>
    private async Task HandleAsync(CellsCompositionChanged @event)
    {
        if (RestoreRunning)
        {
            return;
        }
        // Only non-reusable cells of this group receive the new composition; electrode weights are
        // not part of it.
        var cells = _sagaTestCellReader.Get().Where(testCell => testCell.ExperimentId == @event.AggregateId && testCell.CellGroupId == @event.CellGroupId && !testCell.IsReusableCell);
        foreach (var cell in cells)
        {
            // A new typed material instance is built for each part of each command from the
            // event's id and name.
            await _changeTestCellMaterials.HandleAsync(new ChangeTestCellComposition
            {
                IgnoreConcurrency = true,
                CorrelationId = @event.CorrelationId,
                AggregateId = cell.ResponseId,
                ElectrolyteVolume = @event.ElectrolyteVolume,
                Electrode1Material = new Electrode1Material
                {
                    MaterialId = @event.Electrode1Material.MaterialId, Name = @event.Electrode1Material.Name
                },
                Electrode2Material = new Electrode2Material
                {
                    MaterialId = @event.Electrode2Material.MaterialId, Name = @event.Electrode2Material.Name
                },
                InsulationSleeveMaterial = new InsulationSleeveMaterial
                {
                    MaterialId = @event.InsulationSleeveMaterial.MaterialId, Name = @event.InsulationSleeveMaterial.Name
                },
                SealingRingMaterial = new SealingRingMaterial
                {
                    MaterialId = @event.SealingRingMaterial.MaterialId, Name = @event.SealingRingMaterial.Name
                },
                UpperPlungerMaterial = new UpperPlungerMaterial
                {
                    MaterialId = @event.UpperPlungerMaterial.MaterialId, Name = @event.UpperPlungerMaterial.Name
                },
                LowerPlungerMaterial = new LowerPlungerMaterial
                {
                    MaterialId = @event.LowerPlungerMaterial.MaterialId, Name = @event.LowerPlungerMaterial.Name
                },
                ElectrolyteMaterial = new ElectrolyteMaterial
                {
                    MaterialId = @event.ElectrolyteMaterial.MaterialId, Name = @event.ElectrolyteMaterial.Name
                }
            }).ConfigureAwait(false);
        }
        // The group's materials row is written only after all commands succeed, so a throwing
        // command leaves the previous row in place. The row is keyed by cell group id and
        // experiment id with version 0. Upsert replaces the whole row, including the electrolyte
        // volume.
        await _sagaMaterialsWriter.UpsertAsync(new TestCellSagaMaterials(
                @event.CellGroupId,
                @event.AggregateId,
                0,
                GetTestCellSagaCellsMaterial(@event.Electrode1Material),
                GetTestCellSagaCellsMaterial(@event.Electrode2Material),
                GetTestCellSagaCellsMaterial(@event.ElectrolyteMaterial),
                GetTestCellSagaCellsMaterial(@event.InsulationSleeveMaterial),
                GetTestCellSagaCellsMaterial(@event.LowerPlungerMaterial),
                GetTestCellSagaCellsMaterial(@event.SealingRingMaterial),
                GetTestCellSagaCellsMaterial(@event.UpperPlungerMaterial),
                @event.ElectrolyteVolume))
            .ConfigureAwait(false);
    }

    #endregion

    #endregion

    #region -- AvailableTestCell

    private Task HandleAsync(ExperimentAvailableTestCellAdded @event)
    {
        if (RestoreRunning)
        {
            return Task.CompletedTask;
        }
        // The test cell is addressed directly by the event's TestCellId, with no read model
        // lookup. The available-cell row itself is written later, when the test cell raises
        // TestCellAsAvailableAdded.
        return _addTestCellAsAvailable.HandleAsync(new AddTestCellAsAvailable
        {
            IgnoreConcurrency = true,
            CorrelationId = @event.CorrelationId,
            CellTag = @event.CellTag,
            AggregateId = @event.TestCellId,
            CellGroupId = @event.CellGroupId,
            ExperimentId = @event.AggregateId,
            ExperimentName = @event.ExperimentName,
            CellGroupName = @event.CellGroupName,
            Hash = @event.Hash
        });
    }

    private Task HandleAsync(ExperimentAvailableTestCellRemoved @event)
    {
        if (RestoreRunning)
        {
            return Task.CompletedTask;
        }

        // When the flag is set, no RemoveTestCellAsAvailable command is sent.
        if (@event.IsTestCellAlreadyAsAvailableRemoved)
        {
            return Task.CompletedTask;
        }

        return _removeTestCellAsAvailable.HandleAsync(new RemoveTestCellAsAvailable
        {
            IgnoreConcurrency = true,
            CorrelationId = @event.CorrelationId,
            AggregateId = @event.TestCellId,
            ExperimentId = @event.AggregateId,
            CellGroupId = @event.CellGroupId
        });
    }
    private async Task HandleAsync(ExperimentTestCellToCellGroupAdded @event)
    {
        if (RestoreRunning)
        {
            return;
        }
        // Add Test Cell To CellGroup
        var sagaTestCell = _sagaTestCellReader.Get().Single(item => item.ResponseId == @event.TestCellId);
        if (sagaTestCell.IsReusableCell)
        {
            // A reusable cell joins the group with only its identity, experiment, group and names;
            // its own materials and weights are left as they are.
            var command = new AddReusableTestCellToCellGroup
                {
                    IgnoreConcurrency = true,
                    CorrelationId = @event.CorrelationId,
                    AggregateId = @event.TestCellId,
                    CellTag = @event.CellTag,
                    ExperimentId = @event.AggregateId,
                    CellGroupId = @event.CellGroupId,
                    ExperimentCellId = @event.ExperimentCellId,
                    ExperimentName = @event.ExperimentName,
                    CellGroupName = @event.CellGroupName
                };

            await _addReusableTestCellToCellGroup.HandleAsync(command).ConfigureAwait(false);
        }
        else
        {
            var command = new AddTestCellToCellGroup
            {
                IgnoreConcurrency = true,
                CorrelationId = @event.CorrelationId,
                AggregateId = @event.TestCellId,
                CellTag = @event.CellTag,
                ExperimentId = @event.AggregateId,
                CellGroupId = @event.CellGroupId,
                ExperimentCellId = @event.ExperimentCellId,
                ExperimentName = @event.ExperimentName,
                CellGroupName = @event.CellGroupName
            };
            // A non-reusable cell takes the group's materials. This Single throws if the group has
            // no materials row yet, so CellsCompositionChanged must come first.
            var materials = _sagaMaterialsReader.Get().Single(item => item.ResponseId == @event.CellGroupId && item.ExperimentId == @event.AggregateId);
            command.Electrode1Material = new Electrode1Material
            { MaterialId = materials.Electrode1Material.MaterialId, Name = materials.Electrode1Material.Name };
            command.Electrode2Material = new Electrode2Material
            { MaterialId = materials.Electrode2Material.MaterialId, Name = materials.Electrode2Material.Name };
            command.ElectrolyteMaterial = new ElectrolyteMaterial
            { MaterialId = materials.ElectrolyteMaterial.MaterialId, Name = materials.ElectrolyteMaterial.Name };
            command.ElectrolyteVolume = materials.ElectrolyteVolume;
            command.InsulationSleeveMaterial = new InsulationSleeveMaterial
            { MaterialId = materials.InsulationSleeveMaterial.MaterialId, Name = materials.InsulationSleeveMaterial.Name };
            command.LowerPlungerMaterial = new LowerPlungerMaterial
            { MaterialId = materials.LowerPlungerMaterial.MaterialId, Name = materials.LowerPlungerMaterial.Name };
            command.UpperPlungerMaterial = new UpperPlungerMaterial
            { MaterialId = materials.UpperPlungerMaterial.MaterialId, Name = materials.UpperPlungerMaterial.Name };
            command.SealingRingMaterial = new SealingRingMaterial
            { MaterialId = materials.SealingRingMaterial.MaterialId, Name = materials.SealingRingMaterial.Name };
            // New non-reusable cells start with both electrode weights at 1; later
            // CellElectrodeWeightChanged events overwrite them.
            command.Electrode1Weight = 1;
            command.Electrode2Weight = 1;

            await _addTestCellToCellGroup.HandleAsync(command).ConfigureAwait(false);
        }
        // A cell not sitting on a channel stays unassigned. Guid.Empty is what TestCellCreated and
        // TestCellRemoved leave in ChannelId.
        if (sagaTestCell.ChannelId == Guid.Empty)
        {
            return;
        }
        //Assign
        await _assignTestCell.HandleAsync(new AssignTestCell
        {
            AggregateId = sagaTestCell.ResponseId,
            CorrelationId = @event.CorrelationId,
            IgnoreConcurrency = true,
            ChannelId = sagaTestCell.ChannelId,
            DeviceId = sagaTestCell.DeviceId,
            DeviceName = sagaTestCell.DeviceName,
            ChannelName = sagaTestCell.ChannelName,
            CellGroupId = @event.CellGroupId,
            ExperimentId = @event.AggregateId,
            ExperimentCellId = @event.ExperimentCellId,
            AutoAssigned = true
        }).ConfigureAwait(false);
    }

    private Task HandleAsync(ExperimentTestCellFromCellGroupRemoved @event)
    {
        if (RestoreRunning)
        {
            return Task.CompletedTask;
        }

        // Each of these four flags makes the handler return without sending
        // RemoveTestCellFromCellGroup.
        if (@event.IsTestCellAlreadyDeleted)
        {
            return Task.CompletedTask;
        }

        if (@event.IsTestCellAlreadyDisassembled)
        {
            return Task.CompletedTask;
        }

        if (@event.IsExperimentExecutionStarted)
        {
            return Task.CompletedTask;
        }

        // The row is found by its own id, so cell.ResponseId equals the event's TestCellId. The
        // lookup still makes Single throw when the saga has no row for that cell.
        var cell = _sagaTestCellReader.Get().Single(item => item.ResponseId == @event.TestCellId);
        return _removeTestCellFromCellGroup.HandleAsync(new RemoveTestCellFromCellGroup
        {
            IgnoreConcurrency = true,
            CorrelationId = @event.CorrelationId,
            AggregateId = cell.ResponseId,
            ExperimentId = @event.AggregateId,
            CellGroupId = @event.CellGroupId,
            ExperimentCellId = @event.ExperimentCellId
        });
    }

    private Task HandleAsync(CellGroupDeleted @event)
    {
        if (RestoreRunning)
        {
            return Task.CompletedTask;
        }
        // Single throws if the group never received a materials row.
        var sagaMaterial = _sagaMaterialsReader.Get().Single(item => item.ResponseId == @event.CellGroupId && item.ExperimentId == @event.AggregateId);
        return _sagaMaterialsWriter.DeleteAsync(sagaMaterial);
    }
    #endregion
    #region -- ExperimentExecution

    /// <summary>
    /// The finish command is sent to the aggregate named by LastTestCellId.
    /// </summary>
    private Task HandleAsync(CreateCellGroupCommandFinished @event)
    {
        if (RestoreRunning)
        {
            return Task.CompletedTask;
        }

        return _finishCreateCellGroupHandler.HandleAsync(new FinishCreateCellGroup
        {
            IgnoreConcurrency = true,
            CorrelationId = @event.CorrelationId,
            AggregateId = @event.LastTestCellId,
            ExperimentId = @event.AggregateId,
            CellGroupId = @event.CellGroupId
        });
    }
    private Task HandleAsync(ChangeNumberOfCellsCommandFinished @event)
    {
        if (RestoreRunning)
        {
            return Task.CompletedTask;
        }

        // Guid.Empty in LastTestCellId selects the experiment-level finish command, sent to the
        // event's own aggregate. Any other value sends the finish to that test cell, along with
        // the CopyExperimentFinish flag.
        if (@event.LastTestCellId == Guid.Empty)
        {
            return _experimentFinishChangeNumberOfCells.HandleAsync(new ExperimentFinishChangeNumberOfCells
            {
                IgnoreConcurrency = true,
                CorrelationId = @event.CorrelationId,
                AggregateId = @event.AggregateId,
                CellGroupId = @event.CellGroupId
            });
        }
        return _finishChangeNumberOfCellsHandler.HandleAsync(new FinishChangeNumberOfCells
        {
            IgnoreConcurrency = true,
            CorrelationId = @event.CorrelationId,
            AggregateId = @event.LastTestCellId,
            ExperimentId = @event.AggregateId,
            CellGroupId = @event.CellGroupId,
            CopyExperimentFinish = @event.CopyExperimentFinish
        });
    }
    private async Task HandleAsync(ExperimentStarted @event)
    {
        if (RestoreRunning)
        {
            return;
        }
        // Every cell whose row links it to this experiment gets a start command, whatever its cell
        // group.
        var cells = _sagaTestCellReader.Get().Where(item => item.ExperimentId == @event.AggregateId);
        foreach (var cell in cells)
        {
            // A new command is built from the event on each pass. The assignments after it set
            // concurrency, correlation and the target cell, so each cell gets its own command
            // object.
            var command = @event.ToCommand<TestCellStartExperiment>(this);
            command.IgnoreConcurrency = true;
            command.CorrelationId = @event.CorrelationId;
            command.AggregateId = cell.ResponseId;
            await _testCellStartExperiment.HandleAsync(command).ConfigureAwait(false);
        }
    }

    private async Task HandleAsync(AllExecutionAborted @event)
    {
        if (RestoreRunning)
        {
            return;
        }
        // RunningExperimentId is set by TestCellExperimentStarted and cleared by
        // TestCellExperimentStopped, so this reaches only cells currently marked as running this
        // aggregate.
        var cells = _sagaTestCellReader.Get().Where(tc => tc.RunningExperimentId == @event.AggregateId);
        foreach (var cell in cells)
        {
            var command = @event.ToCommand<TestCellStopExperiment>(this);
            command.AggregateId = cell.ResponseId;
            command.CorrelationId = @event.CorrelationId;
            command.IgnoreConcurrency = true;
            await _testCellStopExperiment.HandleAsync(command).ConfigureAwait(false);
        }
    }

    private Task HandleAsync(CellExecutionAborted @event)
    {
        if (RestoreRunning)
        {
            return Task.CompletedTask;
        }
        // Single on experiment cell id throws when no row or several rows carry it.
        var cell = _sagaTestCellReader.Get().Single(item => item.ExperimentCellId == @event.ExperimentCellId);
        var command = @event.ToCommand<TestCellStopExperiment>(this);
        command.IgnoreConcurrency = true;
        command.CorrelationId = @event.CorrelationId;
        command.AggregateId = cell.ResponseId;
        return _testCellStopExperiment.HandleAsync(command);
    }

    /// <summary>
    /// Only a stop for a cell execution ends in a stop command, and only when the simple state is
    /// Stopped and the detailed state is Idle (the channel is released) or UnrecoverableError. Any other state change returns
    /// without doing anything.
    /// </summary>
    private Task HandleAsync(StateChangedCellExecution @event)
    {
        if (RestoreRunning)
        {
            return Task.CompletedTask;
        }

        if (@event is not null)
        {
            if (@event.SimpleState != ExperimentExecutionSimpleState.Stopped)
            {
                return Task.CompletedTask;
            }

            if (@event.State != CellExecutionStateEnum.Idle && @event.State != CellExecutionStateEnum.UnrecoverableError)
            {
                return Task.CompletedTask;
            }
        }

        _logger.LogInformation("Handle State Changed Cell Execution. Event: {@Event} ", @event);
        // First attempt: the cell on the event's device and channel. SingleOrDefault returns null
        // when none matches and throws when more than one row matches.
        var cell = _sagaTestCellReader.Get().SingleOrDefault(item =>
            item.DeviceId == @event.DeviceId && item.ChannelId == @event.ChannelId);
        // A stop is sent here only when that cell's state is Running; otherwise the code falls
        // through to the experiment cell lookup.
        if (cell != null && cell.TestCellStateEnum == TestCellStateEnum.Running)
        {
            var commandExp = @event.ToCommand<TestCellStopExperiment>(this);
            commandExp.IgnoreConcurrency = true;
            commandExp.CorrelationId = @event.CorrelationId;
            commandExp.AggregateId = cell.ResponseId;
            return _testCellStopExperiment.HandleAsync(commandExp);
        }

        // Fallback: the event's aggregate id is compared with experiment cell ids. A matching cell
        // receives the stop command whatever its state.
        cell = _sagaTestCellReader.Get().SingleOrDefault(item => item.ExperimentCellId == @event.AggregateId);
        if (cell == null)
        {
            return Task.CompletedTask;
        }

        var command = @event.ToCommand<TestCellStopExperiment>(this);
        command.IgnoreConcurrency = true;
        command.CorrelationId = @event.CorrelationId;
        command.AggregateId = cell.ResponseId;
        return _testCellStopExperiment.HandleAsync(command);
    }

    #endregion

    #region -- Device

    private async Task HandleAsync(DeviceRenamed @event)
    {
        if (RestoreRunning)
        {
            return;
        }
        // Name rows are updated before the cells are renamed, so later CellAssigned events already
        // read the new device name.
        var sagaChannelDevices = _sagaChannelDeviceNameReader.Get().Where(item => item.DeviceId == @event.AggregateId);
        foreach (var sagaChannelDevice in sagaChannelDevices)
        {
            sagaChannelDevice.DeviceName = @event.DeviceName;
            await _sagaChannelDeviceNameWriter.UpsertAsync(sagaChannelDevice).ConfigureAwait(false);
        }
        // Every cell whose row names this device is renamed, one awaited command at a time.
        var cells = _sagaTestCellReader.Get().Where(item => item.DeviceId == @event.AggregateId);
        foreach (var cell in cells)
        {
            await _renameTestCellDevice.HandleAsync(new RenameTestCellDevice
            {
                IgnoreConcurrency = true,
                CorrelationId = @event.CorrelationId,
                AggregateId = cell.ResponseId,
                DeviceName = @event.DeviceName
            }).ConfigureAwait(false);
        }
    }

    #endregion

    #region -- Channel

    private async Task HandleAsync(CellInfoChanged @event)
    {
        if (RestoreRunning)
        {
            return;
        }
        // Events with a null or empty tag are ignored, because the tag is the only key used to
        // find an existing test cell.
        if (string.IsNullOrEmpty(@event.CellTag))
        {
            return;
        }
        
        // SingleOrDefault throws if two rows share this tag.
        var sagaTestCell = _sagaTestCellReader.Get().SingleOrDefault(item => item.CellTag == @event.CellTag);
        // A fresh id is drawn on every call but only used when no row has the tag. In that case
        // the row itself appears later, when TestCellCreated is handled.
        var newTestCellId = Guid.NewGuid();

        if (sagaTestCell is null)
        {
            await _createTestCell.HandleAsync(new CreateTestCell
            {
                AggregateId = newTestCellId,
                CorrelationId = @event.CorrelationId,
                CellTag = @event.CellTag,
                EepromContent = @event.EepromContent,
                HasPatButton = true
            }).ConfigureAwait(false);
        }

        var command = @event.ToCommand<InsertTestCell>(this);
        // With an existing cell its ResponseId is used; otherwise it is the id just given to
        // CreateTestCell, so creation precedes insertion on the same aggregate.
        command.AggregateId = sagaTestCell?.ResponseId ?? newTestCellId;
        command.IgnoreConcurrency = true;
        command.CorrelationId = @event.CorrelationId;
        command.HasPatButton = true;
        // The channel is this event's own aggregate, while device id and names come from the
        // event's payload.
        command.ChannelId = @event.AggregateId;
        command.DeviceId = @event.DeviceId;
        command.DeviceName = @event.DeviceName;
        command.ChannelName = @event.ChannelName;
        await _insertTestCell.HandleAsync(command).ConfigureAwait(false);       
    }

    private Task HandleAsync(CellRemoved @event)
    {
        if (RestoreRunning)
        {
            return Task.CompletedTask;
        }

        // A cell is found through the channel id stored by TestCellInserted or TestCellAssigned;
        // when no cell is on the channel nothing is sent.
        var cell = _sagaTestCellReader.Get().SingleOrDefault(item => item.ChannelId == @event.AggregateId);
        if (cell is null)
        {
            return Task.CompletedTask;
        }
        // AutoRemove true marks removals triggered by the channel, as opposed to other senders of
        // RemoveTestCell.
        return _removeTestCell.HandleAsync(new RemoveTestCell
        {
            IgnoreConcurrency = true,
            AggregateId = cell.ResponseId,
            CorrelationId = @event.CorrelationId,
            ChannelId = @event.AggregateId,
            AutoRemove = true
        });
    }

    private async Task HandleAsync(ChannelRenamed @event)
    {
        if (RestoreRunning)
        {
            return;
        }

        // The lookup row is optional here, unlike in CellAssigned, so a rename for an unknown
        // channel still reaches the cell.
        var sagaChannelDevice = _sagaChannelDeviceNameReader.Get().SingleOrDefault(item => item.ResponseId == @event.AggregateId);
        if (sagaChannelDevice is not null)
        {
            sagaChannelDevice.ChannelName = @event.ChannelName;
            await _sagaChannelDeviceNameWriter.UpsertAsync(sagaChannelDevice).ConfigureAwait(false);
        }
        // Returns when no cell's row names this channel.
        var cell = _sagaTestCellReader.Get().SingleOrDefault(item => item.ChannelId == @event.AggregateId);
        if (cell is null)
        {
            return;
        }
        await _renameTestCellChannel.HandleAsync(new RenameTestCellChannel
        {
            IgnoreConcurrency = true,
            CorrelationId = @event.CorrelationId,
            AggregateId = cell.ResponseId,
            ChannelName = @event.ChannelName
        }).ConfigureAwait(false);
    }

    #endregion

    #region -- TestCell

    private Task HandleAsync(TestCellCreated @event)
    {
        if (RestoreRunning)
        {
            return Task.CompletedTask;
        }

        // A new row: apart from the cell's own id, every Guid argument is Guid.Empty, the one
        // boolean argument is false and both name strings are empty. State, tag and PAT button
        // flag come from the event.
        return _sagaTestCellWriter.UpsertAsync(new TestCellSagaTestCell(@event.AggregateId, @event.VersionNumber,
            Guid.Empty, Guid.Empty, Guid.Empty, false, Guid.Empty,
            Guid.Empty, Guid.Empty, @event.TestCellStateEnum, @event.CellTag,
            string.Empty, string.Empty, @event.HasPatButton));
    }

    private async Task HandleAsync(TestCellDeleted @event)
    {
        if (RestoreRunning)
        {
            return;
        }

        // The cell may or may not be in the available set, so this lookup tolerates absence,
        // unlike the main row lookup below, which uses Single.
        var cellAvailable =
            _sagaAvailableCellsReader.Get().SingleOrDefault(item => item.ResponseId == @event.AggregateId);
        if (cellAvailable is not null)
        {
            await _sagaAvailableCellsWriter.DeleteAsync(cellAvailable).ConfigureAwait(false);
        }

        var cell = _sagaTestCellReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        await _sagaTestCellWriter.DeleteAsync(cell).ConfigureAwait(false);
    }

    private Task HandleAsync(TestCellToCellGroupAdded @event)
    {
        if (RestoreRunning)
        {
            return Task.CompletedTask;
        }
        // The row must exist; Single throws otherwise. The channel fields and RunningExperimentId
        // are left untouched.
        var cell = _sagaTestCellReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        cell.ExperimentId = @event.ExperimentId;
        cell.CellGroupId = @event.CellGroupId;
        cell.ExperimentCellId = @event.ExperimentCellId;
        
        return _sagaTestCellWriter.UpsertAsync(cell);
    }
    private Task HandleAsync(TestCellFromCellGroupRemoved @event)
    {
        if (RestoreRunning)
        {
            return Task.CompletedTask;
        }
        var cell = _sagaTestCellReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        // Clears only the group links; the reusable flag, running experiment and channel data stay
        // as they were.
        cell.ExperimentId = Guid.Empty;
        cell.CellGroupId = Guid.Empty;
        cell.ExperimentCellId = Guid.Empty;
        return _sagaTestCellWriter.UpsertAsync(cell);
    }
    
    private async Task HandleAsync(TestCellDisassembled @event)
    {
        if (RestoreRunning)
        {
            return;
        }
        // Absence from the available set is tolerated, as in deletion.
        var cellAvailable =
            _sagaAvailableCellsReader.Get().SingleOrDefault(item => item.ResponseId == @event.AggregateId);
        if (cellAvailable is not null)
        {
            await _sagaAvailableCellsWriter.DeleteAsync(cellAvailable).ConfigureAwait(false);
        }

        var cell = _sagaTestCellReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        // The cell stops being reusable and loses its group links, so later composition events
        // reach it again once it joins a group.
        cell.IsReusableCell = false;
        cell.ExperimentId = Guid.Empty;
        cell.CellGroupId = Guid.Empty;
        cell.ExperimentCellId = Guid.Empty;
        await _sagaTestCellWriter.UpsertAsync(cell).ConfigureAwait(false);
    }

    private Task HandleAsync(ReusableTestCellToCellGroupAdded @event)
    {
        if (RestoreRunning)
        {
            return Task.CompletedTask;
        }
        var cell = _sagaTestCellReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        // Same three link fields as for a regular add; the reusable flag itself is only set by
        // TestCellExperimentStarted.
        cell.ExperimentId = @event.ExperimentId;
        cell.CellGroupId = @event.CellGroupId;
        cell.ExperimentCellId = @event.ExperimentCellId;
        return _sagaTestCellWriter.UpsertAsync(cell);
    }

    private Task HandleAsync(TestCellExperimentStopped @event)
    {
        if (RestoreRunning)
        {
            return Task.CompletedTask;
        }

        var cell = _sagaTestCellReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        // ExperimentCellId is kept, and so is IsReusableCell, which stays true after a run.
        cell.ExperimentId = Guid.Empty;
        cell.CellGroupId = Guid.Empty;
        cell.RunningExperimentId = Guid.Empty;
        return _sagaTestCellWriter.UpsertAsync(cell);
    }

    private async Task HandleAsync(TestCellExperimentStarted @event)
    {
        if (RestoreRunning)
        {
            return;
        }

        var cellAvailable =
            _sagaAvailableCellsReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        await _sagaAvailableCellsWriter.DeleteAsync(cellAvailable).ConfigureAwait(false);

        var cell = _sagaTestCellReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        // From now on the cell counts as reusable: composition and weight changes skip it, and
        // joining a group uses the reusable command.
        cell.IsReusableCell = true;
        cell.RunningExperimentId = @event.ExperimentId;
        await _sagaTestCellWriter.UpsertAsync(cell).ConfigureAwait(false);
    }

    private Task HandleAsync(TestCellInserted @event)
    {
        if (RestoreRunning)
        {
            return Task.CompletedTask;
        }

        // Insertion stores the channel and device data and the PAT button flag reported with it.
        var cell = _sagaTestCellReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        cell.HasPatButton = @event.HasPatButton;
        cell.ChannelName = @event.ChannelName;
        cell.DeviceName = @event.DeviceName;
        cell.ChannelId = @event.ChannelId;
        cell.DeviceId = @event.DeviceId;
        return _sagaTestCellWriter.UpsertAsync(cell);
    }


    private Task HandleAsync(TestCellRemoved @event)
    {
        if (RestoreRunning)
        {
            return Task.CompletedTask;
        }

        var cell = _sagaTestCellReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        // Channel and device ids return to Guid.Empty, which ExperimentTestCellToCellGroupAdded
        // reads as "no channel".
        cell.ChannelId = Guid.Empty;
        cell.DeviceId = Guid.Empty;
        cell.ChannelName = string.Empty;
        cell.DeviceName = string.Empty;
        return _sagaTestCellWriter.UpsertAsync(cell);
    }

    private Task HandleAsync(TestCellAssigned @event)
    {
        if (RestoreRunning)
        {
            return Task.CompletedTask;
        }
        var cell = _sagaTestCellReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        // For cells with a PAT button, channel data only changes through TestCellInserted and
        // TestCellRemoved, so assignments leave the row alone.
        if (cell.HasPatButton)
        {
            return Task.CompletedTask;
        }
        cell.ChannelId = @event.ChannelId;
        cell.DeviceId = @event.DeviceId;
        cell.DeviceName = @event.DeviceName;
        cell.ChannelName = @event.ChannelName;
        return _sagaTestCellWriter.UpsertAsync(cell);
    }

    private Task HandleAsync(TestCellAssignmentRemoved @event)
    {
        if (RestoreRunning)
        {
            return Task.CompletedTask;
        }
        var cell = _sagaTestCellReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        // As in TestCellAssigned, cells with a PAT button keep their channel data when an
        // assignment is removed.
        if (cell.HasPatButton)
        {
            return Task.CompletedTask;
        }
        cell.ChannelId = Guid.Empty;
        cell.DeviceId = Guid.Empty;
        cell.DeviceName = string.Empty;
        cell.ChannelName = string.Empty;
        return _sagaTestCellWriter.UpsertAsync(cell);
    }

    private Task HandleAsync(TestCellStateChanged @event)
    {
        if (RestoreRunning)
        {
            return Task.CompletedTask;
        }

        var cell = _sagaTestCellReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        // StateChangedCellExecution reads this state to decide whether the cell on a channel is
        // Running.
        cell.TestCellStateEnum = @event.TestCellStateEnum;
        return _sagaTestCellWriter.UpsertAsync(cell);
    }

    private Task HandleAsync(TestCellTagChanged @event)
    {
        if (RestoreRunning)
        {
            return Task.CompletedTask;
        }

        var cell = _sagaTestCellReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        // The tag is the key CellInfoChanged uses to find an existing cell, so it must follow tag
        // changes.
        cell.CellTag = @event.CellTag;
        return _sagaTestCellWriter.UpsertAsync(cell);
    }

    private Task HandleAsync(TestCellDeviceRenamed @event)
    {
        if (RestoreRunning)
        {
            return Task.CompletedTask;
        }

        var cell = _sagaTestCellReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        cell.DeviceName = @event.DeviceName;
        return _sagaTestCellWriter.UpsertAsync(cell);
    }

    private Task HandleAsync(TestCellChannelRenamed @event)
    {
        if (RestoreRunning)
        {
            return Task.CompletedTask;
        }

        var cell = _sagaTestCellReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        cell.ChannelName = @event.ChannelName;
        return _sagaTestCellWriter.UpsertAsync(cell);
    }
    
    private Task HandleAsync(TestCellAsAvailableAdded @event)
    {
        if (RestoreRunning)
        {
            return Task.CompletedTask;
        }

        // The available-cell row stores experiment and cell group ids with version 0. Upsert
        // replaces an earlier row for the same cell.
        return _sagaAvailableCellsWriter.UpsertAsync(new TestCellSagaAvailableTestCell(@event.AggregateId, 0, @event.ExperimentId, @event.CellGroupId));
    }

    private Task HandleAsync(TestCellAsAvailableRemoved @event)
    {
        if (RestoreRunning)
        {
            return Task.CompletedTask;
        }
        // Single throws if the cell has no available-cell row.
        var availableCell = _sagaAvailableCellsReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        return _sagaAvailableCellsWriter.DeleteAsync(availableCell);
    }
    
    #endregion

    private Task HandleAsync(ChannelAvailable @event)
    {
        if (RestoreRunning)
        {
            return Task.CompletedTask;
        }
        // Writes the full lookup row for the channel, overwriting names that DeviceRenamed or
        // ChannelRenamed may have set earlier.
        return _sagaChannelDeviceNameWriter.UpsertAsync(
            new TestCellSagaChannelDeviceName(@event.AggregateId, 0, @event.ChannelName, @event.DeviceName,
                @event.DeviceId));
    }

    private Task HandleAsync(ChannelCreated @event)
    {
        if (RestoreRunning)
        {
            return Task.CompletedTask;
        }

        // Same row shape as ChannelAvailable; whichever of the two events comes later decides the
        // stored names.
        return _sagaChannelDeviceNameWriter.UpsertAsync(
            new TestCellSagaChannelDeviceName(@event.AggregateId, 0, @event.ChannelName, @event.DeviceName,
                @event.DeviceId));
    }

    /// <summary>
    /// This handler has no RestoreRunning check, so the device's name rows are removed during a
    /// restore as well.
    /// </summary>
    private async Task HandleAsync(DeviceDeleted @event)
    {
        var sagaChannelDevices =
            _sagaChannelDeviceNameReader.Get()
                .Where(item => item.DeviceId == @event.AggregateId);
        foreach (var sagaChannelDevice in sagaChannelDevices)
        {
            await _sagaChannelDeviceNameWriter.DeleteAsync(sagaChannelDevice).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Also runs during a restore, and a channel without a row is ignored.
    /// </summary>
    private async Task HandleAsync(ChannelUnavailable @event)
    {
        var channelDevice =
            _sagaChannelDeviceNameReader.Get()
                .SingleOrDefault(item => item.ResponseId == @event.AggregateId);
        if (channelDevice != null)
        {
            await _sagaChannelDeviceNameWriter.DeleteAsync(channelDevice).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Shared by the seven single-material handlers. It updates the group's materials row, then
    /// sends one command per non-reusable cell of the group. The new() constraint lets it create
    /// TCommand, and ITestCellMaterial supplies the Material property it fills.
    /// </summary>
    private async Task ProcessMaterialAsync<TEvent, TCommand>(TEvent @event,
        IHandleCommand<TCommand> commandHandler, ICellsMaterial material)
        where TCommand : CommandBase, ITestCellMaterial, new() where TEvent : EventBase, ICellsComposition
    {
        // Single throws when the group has no materials row, so nothing is written or sent in that
        // case.
        var sagaMaterial = _sagaMaterialsReader.Get().Single(item => item.ResponseId == @event.CellGroupId && item.ExperimentId == @event.AggregateId);
        // The material's runtime type picks the slot. For example, a LowerPlungerMaterial replaces
        // only LowerPlungerMaterial and leaves the other six slots as they were.
        switch (material)
        {
            case Electrode1Material electrode1Material:
                sagaMaterial.Electrode1Material = electrode1Material;
                break;
            case Electrode2Material electrode2Material:
                sagaMaterial.Electrode2Material = electrode2Material;
                break;
            case ElectrolyteMaterial electrolyteMaterial:
                sagaMaterial.ElectrolyteMaterial = electrolyteMaterial;
                break;
            case InsulationSleeveMaterial insulationSleeveMaterial:
                sagaMaterial.InsulationSleeveMaterial = insulationSleeveMaterial;
                break;
            case LowerPlungerMaterial lowerPlungerMaterial:
                sagaMaterial.LowerPlungerMaterial = lowerPlungerMaterial;
                break;
            case SealingRingMaterial sealingRingMaterial:
                sagaMaterial.SealingRingMaterial = sealingRingMaterial;
                break;
            case UpperPlungerMaterial upperPlungerMaterial:
                sagaMaterial.UpperPlungerMaterial = upperPlungerMaterial;
                break;
            default:
                // An unknown material type throws before the row is written.
                throw new ArgumentOutOfRangeException(material.GetType().FullName);
        }

        // The row is saved before the cell commands, so cells added to the group later see the new
        // material even if a command below fails.
        await _sagaMaterialsWriter.UpsertAsync(sagaMaterial).ConfigureAwait(false);
        var cells = _sagaTestCellReader.Get().Where(item =>
            item.ExperimentId == @event.AggregateId && item.CellGroupId == @event.CellGroupId && !item.IsReusableCell);
        foreach (var cell in cells)
        {
            // Every command carries the same material object that was stored in the row.
            await commandHandler.HandleAsync(new TCommand
            {
                IgnoreConcurrency = true,
                CorrelationId = @event.CorrelationId,
                AggregateId = cell.ResponseId,
                Material = material
            }).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Converts a composition item from the event into the saga's own material type by copying its
    /// id and name.
    /// </summary>
    private ICellsMaterial GetTestCellSagaCellsMaterial(CellsCompositionItem item)
    {
        return new TestCellSagaCellsMaterial { MaterialId = item.MaterialId, Name = item.Name };
    }
}
