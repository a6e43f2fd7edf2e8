/*
 * Sets up the experiment definition aggregate. The constructor first creates its snapshot, then
 * binds each command type to a Process overload and each event type to a Hydrate overload. Both
 * sets of registrations happen in this one constructor, so every instance starts with the same
 * full routing tables. In each call the generic type argument tells the compiler which overload of
 * the Process or Hydrate method group to bind. A command or event type only reaches a handler if
 * it is registered here.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellGroup;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellsAssembly;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellsAssignment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellsComposition;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Experiment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.SyncExperimentTestCell;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellGroup;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsAssembly;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsAssignment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsComposition;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Experiment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.SyncExperimentTestCell;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate
{
    public partial class
        ExperimentDefinitionAggregate : AggregateBase
    {
        /// <summary>
        /// Field initializers run before the base constructor call, so this id is parsed from the
        /// constant literal and set before base(logger) executes. It is not readonly, so other
        /// members can reassign it.
        /// </summary>
        private Guid _defaultGraphColumnTemplateId = Guid.Parse("D64B251B-73FA-4971-9DA9-410E97E20FB2");

        /// <summary>
        /// Private, so instances are created only by members of this partial class, never by
        /// outside callers using new. The same logger is passed to the base and then kept in this
        /// class's own field.
        /// </summary>
        private ExperimentDefinitionAggregate(ILogger logger) :
            base(logger)
        {
            // Stores the logger in the aggregate's own field as well, so members in the other
            // parts of this partial class can log without going through the base.
            _logger = logger;
            // The snapshot is created before any handler is registered, so it already exists when
            // a registered Process or Hydrate method later reads or updates it.
            _snapShot = CreateSnapshot<ExperimentDefinitionSnapshot>();

            #region ============================= Registers of Processors

            // Cells Composition
            RegisterProcessor<ChangeCellsCompositionElectrode1>(Process);
            // Each part of the composition has its own command type, so each binds to its own
            // Process overload. Adding a new part needs a new command type, a new overload and a
            // line here.
            RegisterProcessor<ChangeCellsCompositionElectrode2>(Process);
            RegisterProcessor<ChangeCellsCompositionElectrolyte>(Process);
            RegisterProcessor<ChangeCellsCompositionElectrolyteVolume>(Process);
            RegisterProcessor<ChangeCellsCompositionInsualtionSleeve>(Process);
            RegisterProcessor<ChangeCellsCompositionLowerPlunger>(Process);
            RegisterProcessor<ChangeCellsCompositionUpperPlunger>(Process);
            RegisterProcessor<ChangeCellsCompositionSealingRing>(Process);
            // Sits in the composition group but works on the composition as a whole rather than on
            // a single part.
            RegisterProcessor<SetCompositionAsTemplate>(Process);

            // CellGroup processors
            RegisterProcessor<ChangeCellGroupDescription>(Process);
            // The registered names are used as they stand. Here the Internal suffix is part of the
            // command type's name, so it must match that type exactly.
            RegisterProcessor<ChangeCellGroupNumberOfCellsInternal>(Process);
            RegisterProcessor<ChangeCellGroupTemperature>(Process);
            // Creating a cell group is registered as a command, while the matching
            // CellGroupCreated event is bound separately in the hydrator region below.
            RegisterProcessor<CreateCellGroupInternal>(Process);
            RegisterProcessor<DeleteCellGroup>(Process);
            RegisterProcessor<RenameCellGroup>(Process);

            // Experiment processors
            RegisterProcessor<ChangeExperimentDescription>(Process);
            RegisterProcessor<ChangeExperimentRefId>(Process);
            // Deletion is handled like any other command. The resulting ExperimentDeleted event is
            // registered as the first experiment hydrator.
            RegisterProcessor<DeleteExperiment>(Process);
            RegisterProcessor<RenameExperiment>(Process);
            RegisterProcessor<EnableHardwareDataReduction>(Process);
            RegisterProcessor<DisableHardwareDataReduction>(Process);

            // Composer
            RegisterProcessor<ExperimentAddComposer>(Process);
            RegisterProcessor<ExperimentRemoveComposer>(Process);
            // Incrementing and decrementing the execution order are separate commands. On the
            // event side, ExecutionOrderChanged is one hydrator that covers both.
            RegisterProcessor<IncrementExecutionOrder>(Process);
            RegisterProcessor<DecrementExecutionOrder>(Process);
            RegisterProcessor<ChangeComposerComplete>(Process);
            RegisterProcessor<ChangeProgressPossible>(Process);
            RegisterProcessor<ExperimentRenameComposer>(Process);

            // Cells Assembly Processors
            RegisterProcessor<ChangeElectrodeWeight>(Process);

            // Experiment Sync Test Cells
            RegisterProcessor<ExperimentChangeTestCellState>(Process);
            // Test cell state and tag commands pair with ExperimentTestCellStateChanged and
            // ExperimentTestCellTagChanged, which are registered under the Cells Assembly
            // hydrators rather than the sync group.
            RegisterProcessor<ExperimentChangeTestCellTag>(Process);
            RegisterProcessor<ExperimentDeleteTestCell>(Process);
            RegisterProcessor<ExperimentDisassembleTestCell>(Process);
            RegisterProcessor<ExperimentRemoveAvailableTestCell>(Process);
            RegisterProcessor<ExperimentStartTestCell>(Process);
            RegisterProcessor<ExperimentRenameTestCellChannel>(Process);
            RegisterProcessor<ExperimentRemoveTestCell>(Process);
            RegisterProcessor<ExperimentInsertTestCell>(Process);

            // Experiment Sync Create and remove cells procedures
            RegisterProcessor<ExperimentFinishCreateCellGroup>(Process);
            // This finish step for changing the number of cells sits next to the finish step for
            // creating a cell group. On the event side, the number change is split into the
            // CellGroupNumberOfCellsAdded and CellGroupNumberOfCellsRemoved hydrators.
            RegisterProcessor<ExperimentFinishChangeNumberOfCells>(Process);

            // Cell Assignment Assemlby
            RegisterProcessor<AssignCell>(Process);
            // Assigning and removing a cell assignment pair with the CellAssigned and
            // CellAssignmentRemoved hydrators near the end of the constructor.
            RegisterProcessor<RemoveCellAssignment>(Process);

            // Duplicating an experiment
            RegisterProcessor<DuplicateExperimentFinish>(Process);

            // Registered with no section heading of its own. No hydrator in this constructor names
            // a script event.
            RegisterProcessor<UpdateCustomScriptInternal>(Process);

            // Starting an experiment
            RegisterProcessor<StartExperiment>(Process);

            #endregion

            #region ============================= Register of Hydrators

            // Experiment hydrators
            RegisterHydrator<ExperimentDeleted>(Hydrate);
            // The hydrator list is keyed by event type and is independent of the command list. For
            // example, ExperimentCreated and ExperimentStateChanged have no command of a matching
            // name among the processors.
            RegisterHydrator<ExperimentStateChanged>(Hydrate);
            RegisterHydrator<ExperimentRenamed>(Hydrate);
            RegisterHydrator<ExperimentRefIdChanged>(Hydrate);
            // Creation is bound only as a hydrator here. Replaying ExperimentCreated is what
            // builds the experiment into the snapshot.
            RegisterHydrator<ExperimentCreated>(Hydrate);
            RegisterHydrator<HardwareDataReductionDisabled>(Hydrate);
            RegisterHydrator<HardwareDataReductionEnabled>(Hydrate);

            // CellGroup hydrators
            RegisterHydrator<CellGroupCreated>(Hydrate);
            RegisterHydrator<CellGroupDeleted>(Hydrate);
            RegisterHydrator<CellGroupRenamed>(Hydrate);
            // Adding and removing cells are two distinct events, so each needs its own Hydrate
            // overload and registration.
            RegisterHydrator<CellGroupNumberOfCellsAdded>(Hydrate);
            RegisterHydrator<CellGroupNumberOfCellsRemoved>(Hydrate);
            RegisterHydrator<CellGroupStateChanged>(Hydrate);

            // Cells Composition hydrators
            RegisterHydrator<CellsCompositionUpperPlungerChanged>(Hydrate);
            RegisterHydrator<CellsCompositionLowerPlungerChanged>(Hydrate);
            RegisterHydrator<CellsCompositionSealingRingChanged>(Hydrate);
            RegisterHydrator<CellsCompositionElectrode1Changed>(Hydrate);
            RegisterHydrator<CellsCompositionElectrode2Changed>(Hydrate);
            RegisterHydrator<CellsCompositionElectrolyteChanged>(Hydrate);
            RegisterHydrator<CellsCompositionInsulationSleeveChanged>(Hydrate);
            RegisterHydrator<CellsCompositionElectrolyteVolumeChanged>(Hydrate);
            // A whole-composition change event is registered next to the per-part events, so
            // replay can update either a single part or the full composition.
            RegisterHydrator<CellsCompositionChanged>(Hydrate);

            // Composer hydrators
            RegisterHydrator<ExperimentComposerAdded>(Hydrate);
            RegisterHydrator<ExperimentComposerRemoved>(Hydrate);
            RegisterHydrator<ExecutionOrderChanged>(Hydrate);
            RegisterHydrator<ComposerCompletedChanged>(Hydrate);
            RegisterHydrator<ProgressPossibleChanged>(Hydrate);
            // Each composer event registered here has a matching Process registration in the
            // composer command group above.
            RegisterHydrator<ExperimentComposerRenamed>(Hydrate);

            // Sync Experiment Test Cells Hydrators
            RegisterHydrator<ExperimentTestCellStarted>(Hydrate);
            RegisterHydrator<ExperimentTestCellChannelRenamed>(Hydrate);
            RegisterHydrator<ExperimentTestCellRemoved>(Hydrate);
            RegisterHydrator<ExperimentTestCellInserted>(Hydrate);

            // Cells Assembly Hydrators
            RegisterHydrator<CellAdded>(Hydrate);
            // Cell addition and deletion, and moving test cells into or out of a group, are all
            // handled by this group of hydrators.
            RegisterHydrator<CellDeleted>(Hydrate);
            RegisterHydrator<ExperimentTestCellToCellGroupAdded>(Hydrate);
            RegisterHydrator<ExperimentTestCellFromCellGroupRemoved>(Hydrate);
            RegisterHydrator<ExperimentTestCellStateChanged>(Hydrate);
            RegisterHydrator<ExperimentTestCellTagChanged>(Hydrate);
            RegisterHydrator<CellElectrodeWeightChanged>(Hydrate);

            // Cell Group Hydrators
            RegisterHydrator<ExperimentAvailableTestCellAdded>(Hydrate);
            // These events about available test cells are filed under the Cell Group heading. The
            // matching removal command, ExperimentRemoveAvailableTestCell, is in the sync test
            // cell processors.
            RegisterHydrator<ExperimentAvailableTestCellRemoved>(Hydrate);

            // Cell Assignment Assembly
            RegisterHydrator<CellAssigned>(Hydrate);
            // Starting an experiment is the final registered pair: StartExperiment as a command
            // and ExperimentStarted as its event.
            RegisterHydrator<CellAssignmentRemoved>(Hydrate);

            // Starting an experiment
            RegisterHydrator<ExperimentStarted>(Hydrate);

            #endregion
        }
    }
}
