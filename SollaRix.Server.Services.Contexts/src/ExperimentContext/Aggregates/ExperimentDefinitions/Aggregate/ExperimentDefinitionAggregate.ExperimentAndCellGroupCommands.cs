/*
 * Turns experiment-level and cell-group commands into domain events on the experiment definition
 * aggregate, checking each command against the current snapshot (`_snapShot`) first. Every handler
 * adds validation failures, then stops if `IsValid` is false, so a rejected command adds no events
 * from that point on. Handlers that build several events keep the value returned by `AddEvent` in
 * `commandCopy` and pass it to the next `ToEvent` call. Each event in a chain is therefore built
 * from the previous one rather than from the original command. Creating or resizing a cell group
 * walks a fixed sequence: group fields, composition, one set of cell events per test cell,
 * capabilities, and completeness checks. Deletions tear down cells, then composers, then the group
 * itself.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellGroup;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Experiment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellsComposition;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellGroup;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsComposition;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Experiment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.SyncExperimentTestCell;
using FluentValidation.Results;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Collections.Generic;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate
{
    public partial class ExperimentDefinitionAggregate : AggregateBase
    {
        /// <summary>
        /// Creating command: validation failures from `AddCommandValidations` stop it before any
        /// event is added, and `IsDeleted` is then left unset. A valid experiment always starts
        /// with hardware data reduction enabled, whatever the command carries.
        /// </summary>
        public ExperimentDefinitionAggregate(CreateExperiment command, ILogger logger) : this(logger)
        {
            AddCommandValidations(command);
            if (!IsValid) { return; }

            var evt = ToEvent<ExperimentCreated>(command);
            evt.Name = command.Name;
            evt.Description = command.Description;
            evt.RefId = command.RefId;
            evt.HardwareDataReductionEnabled = true;
            
            AddEvent(evt);

            IsDeleted = false;
        }

        /// <summary>
        /// Rejects enabling when the snapshot already has it enabled, with error code
        /// "EnableHardwareDataReduction-1". `IsValid` also reflects any failures added before this
        /// call, so those block the event too.
        /// </summary>
        private void Process(EnableHardwareDataReduction command)
        {
            if (_snapShot.HardwareDataReductionEnabled)
            {
                AddValidationFailure(new ValidationFailure(nameof(EnableHardwareDataReduction), $"HardwareDataReduction already enabled") { ErrorCode = nameof(EnableHardwareDataReduction) + "-1" });
            }

            if (!IsValid) { return; }

            var evt = ToEvent<HardwareDataReductionEnabled>(command);
            AddEvent(evt);
        }

        /// <summary>
        /// The mirror of the enable handler: it rejects disabling when the flag is already false,
        /// with error code "DisableHardwareDataReduction-1".
        /// </summary>
        private void Process(DisableHardwareDataReduction command)
        {
            if (!_snapShot.HardwareDataReductionEnabled)
            {
                AddValidationFailure(new ValidationFailure(nameof(DisableHardwareDataReduction), $"HardwareDataReduction already disabled") { ErrorCode = nameof(DisableHardwareDataReduction) + "-1" });
            }

            if (!IsValid) { return; }

            var evt = ToEvent<HardwareDataReductionDisabled>(command);
            AddEvent(evt);
        }

        /// <summary>
        /// Exposes the typed snapshot through the base `ISnapshot` contract. The setter casts, so
        /// assigning a snapshot of any other type throws `InvalidCastException`; null passes
        /// through the cast.
        /// </summary>
        public override ISnapshot Snapshot
        {
            get { return _snapShot; }
            protected set { _snapShot = (ExperimentDefinitionSnapshot)value; }
        }

        /// <summary>
        /// The rename, description and reference-id handlers do no validation here and always add
        /// exactly one event carrying the new value.
        /// </summary>
        private void Process(RenameExperiment command)
        {
            var evt = ToEvent<ExperimentRenamed>(command);
            evt.Name = command.Name;
            AddEvent(evt);
        }

        private void Process(ChangeExperimentDescription command)
        {
            var evt = ToEvent<ExperimentDescriptionChanged>(command);
            evt.Description = command.Description;
            AddEvent(evt);
        }

        private void Process(ChangeExperimentRefId command)
        {
            var evt = ToEvent<ExperimentRefIdChanged>(command);
            evt.RefId = command.RefId;
            AddEvent(evt);
        }

        /// <summary>
        /// Deletes the whole experiment. For each cell group it emits the cell removals, one
        /// composer-removed event per assigned composer, and a group-deleted event listing those
        /// composers. The final experiment-deleted event is built from the last event in the chain.
        /// </summary>
        private void Process(DeleteExperiment command)
        {
            ICommunicationObject commandCopy = command;

            // The ids are copied into a list first, so the loop does not enumerate `CellGroups`
            // while events are being added. `Single` then re-fetches each group by id and throws
            // if the id matches zero groups or more than one.
            IEnumerable<Guid> cellGroups = _snapShot.CellGroups.Select(cellGroupEntity => cellGroupEntity.Id).ToList();

            foreach (Guid cellGroupId in cellGroups)
            {
                var cellGroup = _snapShot.CellGroups.Single(groupEntity => groupEntity.Id == cellGroupId);

                // Captured before any removal events are added for this group, so the
                // group-deleted event below gets the composer list as it stood at the start.
                IEnumerable<Guid> composers = cellGroup.AssignedComposers.Select(scriptEntity => scriptEntity.ComposerId).ToList();

                commandCopy = RemoveAllCells(commandCopy, cellGroupId);

                // `ToList` takes a copy of the composer ids at this point, after the cell
                // removals, so adding events inside the loop cannot disturb the enumeration.
                foreach (Guid composerId in cellGroup.AssignedComposers.Select(scriptEntity => scriptEntity.ComposerId).ToList())
                {
                    var removeComposerFromTestCell = ToEvent<ExperimentComposerRemoved>(commandCopy);
                    removeComposerFromTestCell.CellGroupId = cellGroupId;
                    removeComposerFromTestCell.ComposerId = composerId;
                    commandCopy = AddEvent(removeComposerFromTestCell);
                }

                var e = ToEvent<CellGroupDeleted>(commandCopy);

                foreach (var composerId in composers)
                {
                    e.ScriptComposerToDeleteGuidList.Add(composerId);
                }

                e.CellGroupId = cellGroupId;
                commandCopy = AddEvent(e);
            }

            var evt = ToEvent<ExperimentDeleted>(commandCopy);
            commandCopy = AddEvent(evt);
        }

        /// <summary>
        /// All three checks (experiment started, duplicate id, duplicate name) run before the
        /// `IsValid` test, so every applicable failure is reported together. Error codes are
        /// "CreateCellGroup-15" and "CreateCellGroup-18".
        /// </summary>
        private void Process(CreateCellGroupInternal command)
        {
            AddErrorIfExperimentIsStarted();
            if (_snapShot.CellGroups.Any(item => item.Id == command.CellGroupId))
            {
                AddValidationFailure(new ValidationFailure(nameof(command.CellGroupId), $"CellGroupId {command.CellGroupId} already Created") { ErrorCode = "CreateCellGroup-15" });
            }

            if (_snapShot.CellGroups.Any(item => item.CellGroupName == command.Name))
            {
                AddValidationFailure(new ValidationFailure("CellGroupName", $"CellGroupName {command.Name} already exists") { ErrorCode = "CreateCellGroup-18" });
            }

            if (!IsValid) { return; }

            ICommunicationObject commandCopy = command;

            // A new group is built as a created event followed by separate rename, description,
            // temperature and cell-count events, each built from the one before. The group's
            // initial values therefore travel through the same events the standalone change
            // commands use.
            var cellGroupCreated = ToEvent<CellGroupCreated>(commandCopy);
            cellGroupCreated.CellGroupId = command.CellGroupId;
            commandCopy = AddEvent(cellGroupCreated);

            var cellGroupRenamed = ToEvent<CellGroupRenamed>(commandCopy);
            cellGroupRenamed.CellGroupId = command.CellGroupId;
            cellGroupRenamed.Name = command.Name;
            commandCopy = AddEvent(cellGroupRenamed);

            var cellGroupDescriptionChanged = ToEvent<CellGroupDescriptionChanged>(commandCopy);
            cellGroupDescriptionChanged.CellGroupId = command.CellGroupId;
            cellGroupDescriptionChanged.Description = command.Description;
            commandCopy = AddEvent(cellGroupDescriptionChanged);

            var cellGroupTemperatureChanged = ToEvent<CellGroupTemperatureChanged>(commandCopy);
            cellGroupTemperatureChanged.CellGroupId = command.CellGroupId;
            cellGroupTemperatureChanged.ControlTemperature = command.ControlTemperature;
            cellGroupTemperatureChanged.NominalTemperature = command.NominalTemperature;
            commandCopy = AddEvent(cellGroupTemperatureChanged);

            var cellGroupNumberOfCellsAdded = ToEvent<CellGroupNumberOfCellsAdded>(commandCopy);
            cellGroupNumberOfCellsAdded.CellGroupId = command.CellGroupId;
            cellGroupNumberOfCellsAdded.NumberOfCells = command.NumberOfCells;
            commandCopy = AddEvent(cellGroupNumberOfCellsAdded);

            commandCopy = SetCellsComposition(command, commandCopy);

            // Stays `Guid.Empty` when both cell lists are empty. Otherwise it holds the id of the
            // last cell processed, and reusable cells come after new ones. For example, new [A, B]
            // with reusable [C] yields C, while new [A, B] with no reusable cells yields B.
            Guid lastTestCellId = Guid.Empty;

            foreach (var newTestCellId in command.NewTestCells)
            {
                // Each slot gets a freshly generated cell id, separate from the test-cell id it is
                // then linked to.
                Guid cellId = Guid.NewGuid();

                commandCopy = AddCell(command, cellId, commandCopy);

                // New test cells are registered as available with an empty hash and a false flag.
                commandCopy = AddTestCellAsAvailable(command, newTestCellId, string.Empty, commandCopy, false);

                commandCopy = AddTestCellToCellGroup(command, newTestCellId, cellId, commandCopy);

                lastTestCellId = newTestCellId;
            }

            foreach (var reusableCell in command.ReusableTestCells)
            {
                Guid cellId = Guid.NewGuid();

                commandCopy = AddCell(command, cellId, commandCopy);

                // Reusable cells carry their own hash and pass true. Unlike new cells, they also
                // get an electrode-weights event for the new cell slot.
                commandCopy = AddTestCellAsAvailable(command, reusableCell.Id, reusableCell.Hash, commandCopy, true);

                commandCopy = AddTestCellToCellGroup(command, reusableCell.Id, cellId, commandCopy);

                commandCopy = ChangeElectrodeWeights(command, reusableCell.Id, cellId, true, commandCopy);

                lastTestCellId = reusableCell.Id;
            }

            commandCopy = ChangeCellGroupCapabilities(command, commandCopy);

            // The completeness checks run after all cells and capabilities are in place and are
            // chained in this fixed order. The finished event reports the group and the last test
            // cell handled.
            commandCopy = CheckDescriptionComplete(command, commandCopy);
            commandCopy = CheckCompositionIsComplete(command, commandCopy);
            commandCopy = CheckAssemblyComplete(command, commandCopy);
            commandCopy = CheckAssignmentComplete(command, commandCopy);

            var evt = ToEvent<CreateCellGroupCommandFinished>(commandCopy);
            evt.CellGroupId = command.CellGroupId;
            evt.LastTestCellId = lastTestCellId;
            AddEvent(evt);
        }

        private void Process(RenameCellGroup command)
        {
            AddErrorIfCellGroupDoesNotExist(command);
            if (!IsValid) { return; }
            var evt = ToEvent<CellGroupRenamed>(command);
            evt.CellGroupId = command.CellGroupId;
            evt.Name = command.Name;
            AddEvent(evt);
        }

        private void Process(ChangeCellGroupDescription command)
        {
            AddErrorIfCellGroupDoesNotExist(command);
            if (!IsValid) { return; }
            var evt = ToEvent<CellGroupDescriptionChanged>(command);
            evt.CellGroupId = command.CellGroupId;
            evt.Description = command.Description;
            AddEvent(evt);
        }

        private void Process(ChangeCellGroupTemperature command)
        {
            AddErrorIfExperimentIsStarted();
            AddErrorIfCellGroupDoesNotExist(command);
            if (!IsValid) { return; }

            var evt = ToEvent<CellGroupTemperatureChanged>(command);
            evt.CellGroupId = command.CellGroupId;
            evt.ControlTemperature = command.ControlTemperature;
            evt.NominalTemperature = command.NominalTemperature;
            AddEvent(evt);
        }

        /// <summary>
        /// Resizes a group: it first removes the listed test cells, then optionally adds to the
        /// count, then adds new and reusable cells exactly as group creation does.
        /// </summary>
        private void Process(ChangeCellGroupNumberOfCellsInternal command)
        {
            AddErrorIfExperimentIsStarted();
            AddErrorIfCellGroupDoesNotExist(command);
            if (!IsValid) { return; }

            ICommunicationObject commandCopy = command;

            foreach (Guid testCellId in command.TestCellsToRemove)
            {
                // `SingleOrDefault` yields null when the test cell is absent. The existence check
                // that follows adds a failure and returns before any events are added for that
                // cell.
                var testCellEntity = _snapShot.TestCells.SingleOrDefault(item => item.TestCellId == testCellId);

                AddErrorIfTestCellDoesNotExist(testCellId);
                if (!IsValid) { return; }

                // The assignment removal is called whether or not the entity was found. The
                // group-removal and assembly-item steps run only for a found entity.
                commandCopy = RemoveCellAssignment(commandCopy, testCellEntity, false, false);

                if (testCellEntity != null)
                {
                    commandCopy = RemoveTestCellFromCellGroup(commandCopy, testCellEntity, false, false);
                    commandCopy = RemoveAssemblyItem(commandCopy, testCellEntity);
                }

                // `Single` throws unless the test cell appears in `AvailableCells` exactly once.
                var availableTestCellEntity = _snapShot.AvailableCells.Single(item => item.TestCellId == testCellId);
                commandCopy = RemoveAvailableTestCell(commandCopy, availableTestCellEntity, false);
            }

            // A count of zero or less adds no count event, so a remove-only change emits no count
            // event.
            if (command.NumberOfCells > 0)
            {
                var cellGroupNumberOfCellsAdded = ToEvent<CellGroupNumberOfCellsAdded>(commandCopy);
                cellGroupNumberOfCellsAdded.CellGroupId = command.CellGroupId;
                cellGroupNumberOfCellsAdded.NumberOfCells = command.NumberOfCells;
                commandCopy = AddEvent(cellGroupNumberOfCellsAdded);
            }

            commandCopy = SetCellsComposition(command, commandCopy);

            Guid lastTestCellId = Guid.Empty;

            foreach (var newTestCellId in command.NewTestCells)
            {
                Guid cellId = Guid.NewGuid();

                commandCopy = AddCell(command, cellId, commandCopy);

                commandCopy = AddTestCellAsAvailable(command, newTestCellId, string.Empty, commandCopy, false);

                commandCopy = AddTestCellToCellGroup(command, newTestCellId, cellId, commandCopy);

                lastTestCellId = newTestCellId;
            }

            foreach (var reusableCell in command.ReusableTestCells)
            {
                Guid cellId = Guid.NewGuid();

                commandCopy = AddCell(command, cellId, commandCopy);

                commandCopy = AddTestCellAsAvailable(command, reusableCell.Id, reusableCell.Hash, commandCopy, true);

                commandCopy = AddTestCellToCellGroup(command, reusableCell.Id, cellId, commandCopy);

                commandCopy = ChangeElectrodeWeights(command, reusableCell.Id, cellId, true, commandCopy);

                lastTestCellId = reusableCell.Id;
            }


            commandCopy = ChangeCellGroupCapabilities(command, commandCopy);

            commandCopy = CheckDescriptionComplete(command, commandCopy);
            commandCopy = CheckCompositionIsComplete(command, commandCopy);
            // Unlike group creation, this sequence also runs the script completeness check,
            // between composition and assembly.
            commandCopy = CheckScriptComplete(command, commandCopy);
            commandCopy = CheckAssemblyComplete(command, commandCopy);
            commandCopy = CheckAssignmentComplete(command, commandCopy);

            // Increments the version on the command object itself after all events have been
            // chained, just before the finished event.
            command.VersionNumber++;

            var evt = ToEvent<ChangeNumberOfCellsCommandFinished>(commandCopy);
            evt.CellGroupId = command.CellGroupId;
            evt.LastTestCellId = lastTestCellId;
            // Carries the command's `CopyExperimentFinish` value onto the finished event, next to
            // the group and last test-cell ids.
            evt.CopyExperimentFinish = command.CopyExperimentFinish;

            AddEvent(evt);
        }

        private void Process(DeleteCellGroup command)
        {
            AddErrorIfExperimentIsStarted();
            AddErrorIfCellGroupDoesNotExist(command);
            // `commandCopy` is initialised before the validity test, but nothing is added when any
            // of the checks has failed.
            ICommunicationObject commandCopy = command;
            if (!IsValid) { return; }

            var cellGroup = _snapShot.CellGroups.Single(groupEntity => groupEntity.Id == command.CellGroupId);

            commandCopy = RemoveAllCells(commandCopy, cellGroup.Id);

            // This list is read before the composer-removal events empty AssignedComposers, so the
            // group-deleted event lists every composer the group had.
            var oldScriptComposerGuidList = cellGroup.AssignedComposers.Select(scriptEntity => scriptEntity.ComposerId).ToList();

            foreach (Guid composerId in cellGroup.AssignedComposers.Select(scriptEntity => scriptEntity.ComposerId).ToList())
            {
                var removeComposerFromTestCell = ToEvent<ExperimentComposerRemoved>(commandCopy);
                removeComposerFromTestCell.CellGroupId = command.CellGroupId;
                removeComposerFromTestCell.ComposerId = composerId;
                // Only this path marks composer removals with `IgnoreConcurrency`; the
                // experiment-wide delete leaves it unset.
                removeComposerFromTestCell.IgnoreConcurrency = true;

                commandCopy = AddEvent(removeComposerFromTestCell);
            }

            var evt = ToEvent<CellGroupDeleted>(commandCopy);

            foreach (var composerId in oldScriptComposerGuidList)
            {
                evt.ScriptComposerToDeleteGuidList.Add(composerId);
            }

            evt.CellGroupId = command.CellGroupId;
            commandCopy = AddEvent(evt);

            // Runs after the group-deleted event, so the check sees the group gone; its return
            // value is not used.
            CheckExperimentDefinitionComplete(evt);
        }

        /// <summary>
        /// Three checks are collected before the `IsValid` test: reusable cells in the group,
        /// experiment started, and group existence. The composition completeness check then runs
        /// from the volume-changed event, and its result is discarded.
        /// </summary>
        private void Process(ChangeCellsCompositionElectrolyteVolume command)
        {
            AddErrorIfReusableCellsAreInCellGroup(command);
            AddErrorIfExperimentIsStarted();
            AddErrorIfCellGroupDoesNotExist(command);
            if (!IsValid) { return; }

            var evt = ToEvent<CellsCompositionElectrolyteVolumeChanged>(command);
            evt.CellGroupId = command.CellGroupId;
            evt.ElectrolyteVolume = command.ElectrolyteVolume;
            AddEvent(evt);

            CheckCompositionIsComplete(command, evt);
        }

        private void Process(ChangeCellsCompositionUpperPlunger command)
        {
            // The material handlers differ only in their command and event types. Each passes the
            // pair to the generic `ProcessMaterial`, which holds the shared handling.
            ProcessMaterial<ChangeCellsCompositionUpperPlunger, CellsCompositionUpperPlungerChanged>(command);
        }

        private void Process(ChangeCellsCompositionSealingRing command)
        {
            ProcessMaterial<ChangeCellsCompositionSealingRing, CellsCompositionSealingRingChanged>(command);
        }

        private void Process(ChangeCellsCompositionLowerPlunger command)
        {
            ProcessMaterial<ChangeCellsCompositionLowerPlunger, CellsCompositionLowerPlungerChanged>(command);
        }

        private void Process(ChangeCellsCompositionElectrode1 command)
        {
            ProcessMaterial<ChangeCellsCompositionElectrode1, CellsCompositionElectrode1Changed>(command);
        }
    }
}
