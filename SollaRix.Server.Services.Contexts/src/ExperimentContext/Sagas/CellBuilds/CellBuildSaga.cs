/*
 * Mirrors test cell events onto cell build aggregates, sending one matching cell-build command per
 * event. When a test cell starts an experiment and is not reusable, it records a
 * CellBuildSagaCellBuild linking the new build id to the test cell and creates the build. In both
 * cases it then starts the experiment on the build. State, tag and disassembly events go to the
 * build named by the event's CellBuildId. TestCellDeleted uses the stored links to delete each
 * build made for that cell. Every handler does nothing while a restore is running, so replays
 * resend no commands.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Commands.CellBuild;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Capabilities;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCell;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCellInExperiment;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using MediatR;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.CellBuilds;

public class CellBuildSaga : SagaBase
{
    /// <summary>
    /// Links from a cell build id (ResponseId) to its test cell. They are written only when a
    /// non-reusable cell starts an experiment, and read and removed when that cell is deleted.
    /// </summary>
    readonly IReadModelReader<CellBuildSagaCellBuild> _sagaCellBuildsReader;
    readonly IReadModelWriter<CellBuildSagaCellBuild> _sagaCellBuildsWriter;
    readonly IHandleCommand<DeleteCellBuild> _deleteCellBuildHandler;
    readonly IHandleCommand<DisassembleCellBuild> _disassembleCellBuildHandler;
    readonly IHandleCommand<ChangeCellBuildState> _changeCellBuildStateHandler;
    readonly IHandleCommand<ChangeCellBuildTag> _changeCellBuildTagHandler;
    readonly IHandleCommand<CreateCellBuild> _createCellBuildHandler;
    readonly IHandleCommand<CellBuildStartExperiment> _cellBuildStartExperimentHandler;

    public CellBuildSaga([InstantHandle] ICatchupSubscriptionHandler subscription, [InstantHandle] ILogger<CellBuildSaga> logger, [InstantHandle] IMediator mediator, [InstantHandle] IReadModelReader<CellBuildSagaCellBuild> sagaCellBuildsReader, [InstantHandle] IReadModelWriter<CellBuildSagaCellBuild> sagaCellBuildsWriter, [InstantHandle] IHandleCommand<DeleteCellBuild> deleteCellBuildHandler, [InstantHandle] IHandleCommand<DisassembleCellBuild> disassembleCellBuildHandler, [InstantHandle] IHandleCommand<ChangeCellBuildState> changeCellBuildStateHandler, [InstantHandle] IHandleCommand<ChangeCellBuildTag> changeCellBuildTagHandler, [InstantHandle] IHandleCommand<CreateCellBuild> createCellBuildHandler, [InstantHandle] IHandleCommand<CellBuildStartExperiment> cellBuildStartExperimentHandler, [InstantHandle] IAggregatePositionRepository<CellBuildSaga> position, SagaSettings settings) : base(subscription, logger, mediator, settings)
    {
        _sagaCellBuildsReader = sagaCellBuildsReader;
        _sagaCellBuildsWriter = sagaCellBuildsWriter;
        _deleteCellBuildHandler = deleteCellBuildHandler;
        _disassembleCellBuildHandler = disassembleCellBuildHandler;
        _changeCellBuildStateHandler = changeCellBuildStateHandler;
        _changeCellBuildTagHandler = changeCellBuildTagHandler;
        _createCellBuildHandler = createCellBuildHandler;
        _cellBuildStartExperimentHandler = cellBuildStartExperimentHandler;

        // Sets up position tracking with projection settings naming TestCellAggregate and this
        // saga.
        Register<CellBuildSaga>(position, new ProjectionSettings(typeof(TestCellAggregate), typeof(CellBuildSaga)));

        // Each of the five event types maps to the private HandleAsync overload with the matching
        // parameter type.
        subscription.RegisterEventHandler<TestCellDeleted>(HandleAsync);
        subscription.RegisterEventHandler<TestCellDisassembled>(HandleAsync);
        subscription.RegisterEventHandler<TestCellStateChanged>(HandleAsync);
        subscription.RegisterEventHandler<TestCellTagChanged>(HandleAsync);
        subscription.RegisterEventHandler<TestCellExperimentStarted>(HandleAsync);
    }

    Task HandleAsync(TestCellStateChanged @event)
    {
        // Guid.Empty means the test cell has no build to update, so the event is ignored.
        if (RestoreRunning || @event.CellBuildId == Guid.Empty)
        {
            return Task.CompletedTask;
        }

        // Returns the handler's task directly. IgnoreConcurrency and the event's correlation id
        // are set the same way in every command this saga sends.
        return _changeCellBuildStateHandler.HandleAsync(new ChangeCellBuildState
        {
            IgnoreConcurrency = true,
            CorrelationId = @event.CorrelationId,
            AggregateId = @event.CellBuildId,
            TestCellStateEnum = @event.TestCellStateEnum
        });
    }

    Task HandleAsync(TestCellTagChanged @event)
    {
        // Same rule as for state changes: no build id, nothing to forward.
        if (RestoreRunning || @event.CellBuildId == Guid.Empty)
        {
            return Task.CompletedTask;
        }

        return _changeCellBuildTagHandler.HandleAsync(new ChangeCellBuildTag
        {
            IgnoreConcurrency = true,
            CorrelationId = @event.CorrelationId,
            AggregateId = @event.CellBuildId,
            CellTag = @event.CellTag
        });
    }

    async Task HandleAsync(TestCellDeleted @event)
    {
        if (RestoreRunning)
        {
            return;
        }

        // One test cell can have several links, one per non-reusable experiment start. The query
        // is evaluated by the loop below.
        var sagaCellBuilds = _sagaCellBuildsReader.Get().Where(item => item.TestCellId == @event.AggregateId);

        foreach (var sagaCellBuild in sagaCellBuilds)
        {
            // The command result is not inspected, so the link is removed below whatever the
            // delete returned.
            await _deleteCellBuildHandler.HandleAsync(new DeleteCellBuild
            {
                IgnoreConcurrency = true,
                CorrelationId = @event.CorrelationId,
                AggregateId = sagaCellBuild.ResponseId
            }).ConfigureAwait(false);

            // With the link gone, a later deletion event for the same cell finds nothing to
            // delete.
            await _sagaCellBuildsWriter.DeleteAsync(sagaCellBuild).ConfigureAwait(false);
        }
    }

    Task HandleAsync(TestCellDisassembled @event)
    {
        if (RestoreRunning)
        {
            return Task.CompletedTask;
        }

        // Forwards to the build named in the event; unlike the state and tag handlers, there is no
        // Guid.Empty check here.
        return _disassembleCellBuildHandler.HandleAsync(new DisassembleCellBuild
        {
            IgnoreConcurrency = true,
            CorrelationId = @event.CorrelationId,
            AggregateId = @event.CellBuildId
        });
    }

    async Task HandleAsync(TestCellExperimentStarted @event)
    {
        if (RestoreRunning)
        {
            return;
        }

        // A reusable cell skips creation and linking; only the experiment start below is sent, to
        // the CellBuildId in the event.
        if (!@event.IsReusableCell)
        {
            // The link is stored before the build is created, with version 0, keyed by the new
            // build id.
            await _sagaCellBuildsWriter.UpsertAsync(new CellBuildSagaCellBuild(@event.CellBuildId, 0, @event.TestCellId)).ConfigureAwait(false);

            // Copies the event's fields onto the new build and rebuilds each material as its
            // cell-build type from MaterialId and Name. TypeName comes from Single() over the
            // capabilities, which throws unless exactly one TestCellTypeNameCapability is present.
            await _createCellBuildHandler.HandleAsync(new CreateCellBuild
            {
                IgnoreConcurrency = true,
                CorrelationId = @event.CorrelationId,
                AggregateId = @event.CellBuildId,
                BuildNumber = @event.BuildNumber,
                Electrode1Weight = @event.Electrode1Weight,
                Electrode2Weight = @event.Electrode2Weight,
                ElectrolyteVolume = @event.ElectrolyteVolume,
                Electrode1Material = new CellBuildElectrode1Material
                {
                    MaterialId = @event.Electrode1Material.MaterialId,
                    Name = @event.Electrode1Material.Name
                },
                Electrode2Material = new CellBuildElectrode2Material
                {
                    MaterialId = @event.Electrode2Material.MaterialId,
                    Name = @event.Electrode2Material.Name
                },
                ElectrolyteMaterial = new CellBuildElectrolyteMaterial
                {
                    MaterialId = @event.ElectrolyteMaterial.MaterialId,
                    Name = @event.ElectrolyteMaterial.Name
                },
                LowerPlungerMaterial = new CellBuildLowerPlungerMaterial
                {
                    MaterialId = @event.LowerPlungerMaterial.MaterialId,
                    Name = @event.LowerPlungerMaterial.Name
                },
                SealingRingMaterial = new CellBuildSealingRingMaterial
                {
                    MaterialId = @event.SealingRingMaterial.MaterialId,
                    Name = @event.SealingRingMaterial.Name
                },
                UpperPlungerMaterial = new CellBuildUpperPlungerMaterial
                {
                    MaterialId = @event.UpperPlungerMaterial.MaterialId,
                    Name = @event.UpperPlungerMaterial.Name
                },
                InsulationSleeveMaterial = new CellBuildInsulationSleeveMaterial
                {
                    MaterialId = @event.InsulationSleeveMaterial.MaterialId,
                    Name = @event.InsulationSleeveMaterial.Name
                },
                Capabilities = @event.Capabilities,
                TypeName = @event.Capabilities.OfType<TestCellTypeNameCapability>().Single().TypeName,
                TestCellStateEnum = @event.TestCellStateEnum,
                TestCellId = @event.TestCellId,
                ExperimentName = @event.ExperimentName,
                ExperimentId = @event.ExperimentId,
                CellTag = @event.CellTag,
                ExperimentCellId = @event.ExperimentCellId,
                CellGroupName = @event.CellGroupName,
                CellGroupId = @event.CellGroupId
            }).ConfigureAwait(false);
        }

        // Sent in both branches; for a new build it follows the create, so the build exists before
        // its experiment starts.
        await _cellBuildStartExperimentHandler.HandleAsync(new CellBuildStartExperiment
        {
            IgnoreConcurrency = true,
            CorrelationId = @event.CorrelationId,
            AggregateId = @event.CellBuildId,
            ExperimentName = @event.ExperimentName,
            ExperimentId = @event.ExperimentId,
            CellGroupName = @event.CellGroupName,
            CellGroupId = @event.CellGroupId,
            ExperimentCellId = @event.ExperimentCellId
        }).ConfigureAwait(false);
    }
}
