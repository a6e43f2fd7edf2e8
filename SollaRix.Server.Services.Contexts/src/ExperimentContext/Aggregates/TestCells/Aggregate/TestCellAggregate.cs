/*
 * Keeps one test cell as an aggregate whose state lives in a TestCellSnapshot rebuilt from events.
 * Each command type goes to a Process overload that checks rules and adds events, and each event
 * type goes to a Hydrate overload that writes snapshot fields. Most state-changing handlers use
 * one order: move the state machine with SetStateMachineTransition, return when IsValid is false,
 * add the domain events, then add a TestCellStateChanged built from the last added event.
 * Hydrating that event stores the machine's initial state and history, which LoadStateMachine
 * reads back before the next transition.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.StateMachine;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Capabilities;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Commands.TestCell;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Commands.TestCellInExperiment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCell;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCellInExperiment;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Security.Cryptography;
using System.Collections.Generic;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;
using System;
using CommandComponents = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCellInExperiment.Components;
using SollaRix.Server.Contract.Connections.Query.TestCellInterface.Capabilities;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate
{
    /// <summary>
    /// One instance stands for one test cell. Id, IsDeleted, ForceSuccessful, IsValid, Logger,
    /// AddEvent, ToEvent and the validation helpers are inherited, so every handler here reads and
    /// writes that shared base state as well as the private snapshot.
    /// </summary>
    public class TestCellAggregate : AggregateBase
    {
        /// <summary>
        /// Holds everything the Process handlers read: identifiers, names, materials, hash, build
        /// data and the state machine. Only Hydrate overloads and the helpers they call write it,
        /// apart from the Snapshot setter, which replaces the whole object.
        /// </summary>
        private TestCellSnapshot _snapshot;

        /// <summary>
        /// Rebuilds an existing cell from its stored events. It chains to the logger constructor
        /// first so that the snapshot exists and all hydrators are registered before any event is
        /// replayed.
        /// </summary>
        public TestCellAggregate(
            IEnumerable<IAggregateEvent> events, 
            ILogger logger) : this(logger)
        {
            // Each event is handed to the Hydrate overload registered for its type. The events
            // must come in their stored order, because later hydrators overwrite or clear fields
            // that earlier ones set.
            HydrateWith(events);
        }
        /// <summary>
        /// Creates an empty snapshot and wires every handler. For each RegisterProcessor and
        /// RegisterHydrator call, the compiler picks the Process or Hydrate overload whose
        /// parameter type matches the type argument. A new command or event type therefore needs
        /// both an overload here and a registration line, or it has no handler.
        /// </summary>
        public TestCellAggregate(ILogger logger) : base(logger)
        {
            _snapshot = CreateSnapshot<TestCellSnapshot>();

            // Commands on the cell itself: changing the tag, taking the cell apart and deleting
            // it.
            RegisterProcessor<ChangeTestCellTag>(Process);
            RegisterProcessor<DisassembleTestCell>(Process);
            RegisterProcessor<DeleteTestCell>(Process);

            // Insert and remove track the physical connection to a device channel, and the two
            // renames only update the device or channel name.
            RegisterProcessor<InsertTestCell>(Process);
            RegisterProcessor<RemoveTestCell>(Process);
            RegisterProcessor<RenameTestCellDevice>(Process);
            RegisterProcessor<RenameTestCellChannel>(Process);

            // Per-field material and weight edits and the bulk composition change. None of them
            // moves the state machine, so they are accepted in any state.
            RegisterProcessor<ChangeTestCellElectrode1Weight>(Process);
            RegisterProcessor<ChangeTestCellElectrode2Weight>(Process);
            RegisterProcessor<ChangeTestCellMaterial>(Process);
            RegisterProcessor<ChangeTestCellComposition>(Process);
            RegisterProcessor<ChangeTestCellElectrolyteVolume>(Process);

            // Group membership: a normal add assembles the cell and attaches materials, while the
            // reusable variant only records membership.
            RegisterProcessor<AddTestCellToCellGroup>(Process);
            RegisterProcessor<AddReusableTestCellToCellGroup>(Process);
            RegisterProcessor<RemoveTestCellFromCellGroup>(Process);

            // These only copy a new experiment or group name into an event, for either the current
            // membership or the "available" membership.
            RegisterProcessor<TestCellRenameExperiment>(Process);
            RegisterProcessor<TestCellRenameCellGroup>(Process);
            RegisterProcessor<TestCellRenameAvailableExperiment>(Process);
            RegisterProcessor<TestCellRenameAvailableCellGroup>(Process);

            // Run and StopCell transitions. Starting also decides whether the cell gets a new
            // build.
            RegisterProcessor<TestCellStartExperiment>(Process);
            RegisterProcessor<TestCellStopExperiment>(Process);

            // Assignment uses the Assign transition, and removing it uses Assemble.
            RegisterProcessor<AssignTestCell>(Process);
            RegisterProcessor<RemoveTestCellAssignment>(Process);

            RegisterProcessor<AddTestCellAsAvailable>(Process);
            RegisterProcessor<RemoveTestCellAsAvailable>(Process);

            // Completion markers. They add one event each and neither checks nor changes the state
            // machine.
            RegisterProcessor<FinishCreateCellGroup>(Process);
            RegisterProcessor<FinishChangeNumberOfCells>(Process);

            // The event types listed here are the ones that change the snapshot.
            // TestCellAssignmentRemoved, TestCellCreateCellGroupFinished and
            // TestCellChangeNumberOfCellsFinished are added by Process handlers but have no
            // hydrator registered in this class.
            RegisterHydrator<TestCellTagChanged>(Hydrate);
            RegisterHydrator<TestCellStateChanged>(Hydrate);
            RegisterHydrator<TestCellCreated>(Hydrate);
            RegisterHydrator<TestCellDeleted>(Hydrate);
            RegisterHydrator<TestCellInserted>(Hydrate);
            RegisterHydrator<TestCellAssigned>(Hydrate);
            RegisterHydrator<TestCellRemoved>(Hydrate);
            RegisterHydrator<TestCellDeviceRenamed>(Hydrate);
            RegisterHydrator<TestCellChannelRenamed>(Hydrate);
            RegisterHydrator<TestCellToCellGroupAdded>(Hydrate);
            RegisterHydrator<ReusableTestCellToCellGroupAdded>(Hydrate);
            RegisterHydrator<TestCellFromCellGroupRemoved>(Hydrate);
            RegisterHydrator<TestCellExperimentRenamed>(Hydrate);
            RegisterHydrator<TestCellElectrode1WeightChanged>(Hydrate);
            RegisterHydrator<TestCellElectrode2WeightChanged>(Hydrate);
            RegisterHydrator<TestCellLowerPlungerChanged>(Hydrate);
            RegisterHydrator<TestCellElectrolyteChanged>(Hydrate);
            RegisterHydrator<TestCellInsulationSleeveChanged>(Hydrate);
            RegisterHydrator<TestCellSealingRingChanged>(Hydrate);
            RegisterHydrator<TestCellUpperPlungerChanged>(Hydrate);
            RegisterHydrator<TestCellElectrode1Changed>(Hydrate);
            RegisterHydrator<TestCellElectrode2Changed>(Hydrate);
            RegisterHydrator<TestCellElectrolyteVolumeChanged>(Hydrate);
            RegisterHydrator<TestCellCompositionChanged>(Hydrate);
            RegisterHydrator<TestCellCellGroupRenamed>(Hydrate);
            RegisterHydrator<TestCellDisassembled>(Hydrate);
            RegisterHydrator<TestCellMaterialsRemoved>(Hydrate);
            RegisterHydrator<TestCellMaterialsAdded>(Hydrate);
            RegisterHydrator<TestCellExperimentStarted>(Hydrate);
            RegisterHydrator<TestCellExperimentStopped>(Hydrate);
            RegisterHydrator<TestCellAsAvailableAdded>(Hydrate);
            RegisterHydrator<TestCellAsAvailableRemoved>(Hydrate);
            RegisterHydrator<TestCellAvailableExperimentRenamed>(Hydrate);
            RegisterHydrator<TestCellAvailableCellGroupRenamed>(Hydrate);
        }

        /// <summary>
        /// Creates a brand-new cell from a CreateTestCell command. On success it adds exactly two
        /// events, TestCellCreated followed by TestCellStateChanged for the Disassemble transition.
        /// On any validation failure it adds none.
        /// </summary>
        public TestCellAggregate(
            CreateTestCell command,
            ILogger logger) : this(logger)
        {

            // Runs the validators for the command. Any failure clears IsValid, and the constructor
            // returns before touching the state machine.
            AddCommandValidations(command);

            if (!IsValid)
                return;

            // A new cell gets its own machine. Its first transition is Disassemble, starting from
            // the Unknown fallback used in LoadStateMachine.
            var stateMachine = new TestCellStateMachine(logger);
            //After creation we can only go to disassemble state.
            var stateMachineBeforeChange = SetStateMachineTransition(TestCellTransitionEnum.Disassemble, stateMachine);

            // A rejected Disassemble transition from the starting state ends creation here with no
            // events added.
            if (!IsValid)
                return;

            // The created event is built from the command, and each following event is built from
            // the event added before it.
            var testCellCreatedEvent = ToEvent<TestCellCreated>(command);
            testCellCreatedEvent.CellTag = command.CellTag;
            // The capability list is derived only from the EEPROM JSON, through
            // GenerateTestCellCapabilities. A string that JObject.Parse cannot read throws from
            // that call.
            testCellCreatedEvent.Capabilities = GenerateTestCellCapabilities(command.EepromContent);
            // Single() relies on every branch of the capability generation adding exactly one
            // TestCellTypeNameCapability, including the Custom and Unknown branches. A new branch
            // that adds none or two would make this throw.
            testCellCreatedEvent.TypeName = testCellCreatedEvent.Capabilities.OfType<TestCellTypeNameCapability>().Single().TypeName;
            // The Disassembled state is written directly into the event rather than read from the
            // machine.
            testCellCreatedEvent.TestCellStateEnum = TestCellStateEnum.Disassembled;
            // The already transitioned machine object travels inside the event, and
            // Hydrate(TestCellCreated) places it in the snapshot.
            testCellCreatedEvent.TestCellStateMachine = stateMachine;
            testCellCreatedEvent.HasPatButton = command.HasPatButton;

            // AddEvent returns the added event, which becomes the source that the state-change
            // event is built from.
            var addedEvent = AddEvent(testCellCreatedEvent);

            var lastEvent = GetTestCellStateChangedEvent(addedEvent,
                stateMachineBeforeChange,
                TestCellTransitionEnum.Disassemble);

            AddEvent(lastEvent);
        }

        /// <summary>
        /// Changes the cell tag. It is rejected when the cell has a PAT button or when the
        /// ChangeTestCellTag transition is not allowed in the current state.
        /// </summary>
        private void Process(ChangeTestCellTag command)
        {
            // The button check and the transition check both run before IsValid is tested, so a
            // rejected command can report both failures at once.
            AddErrorIfTestCellHasPatButton("You cannot change TestCell tag.");

            SetStateMachineTransition(TestCellTransitionEnum.ChangeTestCellTag,
                _snapshot.TestCellStateMachine);

            if (!IsValid)
                return;

            var testCellTagChangedEvent = ToEvent<TestCellTagChanged>(command);
            testCellTagChangedEvent.CellTag = command.CellTag;
            // Experiment and build ids come from the snapshot, not from the command, so the event
            // carries the cell's current context.
            testCellTagChangedEvent.ExperimentId = _snapshot.ExperimentId;
            testCellTagChangedEvent.CellBuildId = _snapshot.CellBuildId;

            AddEvent(testCellTagChangedEvent);
        }

        /// <summary>
        /// Takes the cell apart and adds three chained events in order: materials removed,
        /// disassembled, and state changed.
        /// </summary>
        private void Process(DisassembleTestCell command)
        {
            var stateMachineBeforeChange = SetStateMachineTransition(TestCellTransitionEnum.Disassemble,
                _snapshot.TestCellStateMachine);

            if (!IsValid)
                return;

            // Materials are removed first. Its hydrator nulls the materials, zeroes the weights
            // and clears the hash before the membership data is cleared by the next event.
            var testCellMaterialsRemovedEvent = ToEvent<TestCellMaterialsRemoved>(command);

            var addedPreviousEvent = AddEvent(testCellMaterialsRemovedEvent);

            var testCellDisassembledEvent = ToEvent<TestCellDisassembled>(addedPreviousEvent);
            // Only this follow-up event is flagged IgnoreConcurrency. The first event added by the
            // command is not.
            testCellDisassembledEvent.IgnoreConcurrency = true;
            // Membership and "available" ids are copied from the snapshot as it is when the event
            // is built. Hydrate(TestCellDisassembled) then resets those same fields, along with
            // IsReusableCell, CellBuildId and the hash.
            testCellDisassembledEvent.ExperimentId = _snapshot.ExperimentId;
            testCellDisassembledEvent.CellGroupId = _snapshot.CellGroupId;
            testCellDisassembledEvent.CellBuildId = _snapshot.CellBuildId;
            testCellDisassembledEvent.AvailableInExperimentId = _snapshot.AvailableInExperimentId;
            testCellDisassembledEvent.AvailableInCellGroupId = _snapshot.AvailableInCellGroupId;

            addedPreviousEvent = AddEvent(testCellDisassembledEvent);

            var lastEvent = GetTestCellStateChangedEvent(addedPreviousEvent,
                stateMachineBeforeChange,
                TestCellTransitionEnum.Disassemble);

            AddEvent(lastEvent);
        }

        /// <summary>
        /// Deletes the cell without any state-machine check, so it is accepted in every state. Its
        /// hydrator only sets IsDeleted. The membership ids copied here are the only record in the
        /// event of where the cell belonged.
        /// </summary>
        private void Process(DeleteTestCell command)
        {
            var testCellDeleted = ToEvent<TestCellDeleted>(command);
            testCellDeleted.IgnoreConcurrency = true;
            testCellDeleted.ExperimentId = _snapshot.ExperimentId;
            testCellDeleted.CellGroupId = _snapshot.CellGroupId;
            testCellDeleted.AvailableInExperimentId = _snapshot.AvailableInExperimentId;
            testCellDeleted.AvailableInCellGroupId = _snapshot.AvailableInCellGroupId;

            AddEvent(testCellDeleted);
        }

        /// <summary>
        /// Records that the cell was physically inserted into a device channel. It needs a valid
        /// Insert transition and then adds TestCellInserted followed by TestCellStateChanged.
        /// </summary>
        private void Process(InsertTestCell command)
        {
            var stateMachineBeforeChange = SetStateMachineTransition(TestCellTransitionEnum.Insert,
                _snapshot.TestCellStateMachine);

            if (!IsValid)
                return;

            var testCellInserted = ToEvent<TestCellInserted>(command);

            // Tag, capabilities, hash and reuse flag come from the snapshot. HasPatButton and the
            // device and channel data come from the command, and Hydrate(TestCellInserted) stores
            // them.
            testCellInserted.CellTag = _snapshot.CellTag;
            testCellInserted.HasPatButton = command.HasPatButton;
            testCellInserted.ChannelId = command.ChannelId;
            testCellInserted.DeviceId = command.DeviceId;
            testCellInserted.ChannelName = command.ChannelName;
            testCellInserted.DeviceName = command.DeviceName;
            testCellInserted.ExperimentId = _snapshot.ExperimentId;
            testCellInserted.CellGroupId = _snapshot.CellGroupId;
            testCellInserted.ExperimentCellId = _snapshot.ExperimentCellId;
            testCellInserted.InsertedStateEnum = InsertedStateEnum.Inserted;
            testCellInserted.Capabilities = _snapshot.Capabilities;
            testCellInserted.Hash = _snapshot.Hash;
            testCellInserted.IsReusableCell = _snapshot.IsReusableCell;

            var addedEvent = AddEvent(testCellInserted);

            var lastEvent = GetTestCellStateChangedEvent(addedEvent, 
                stateMachineBeforeChange, 
                TestCellTransitionEnum.Insert);

            AddEvent(lastEvent);
        }

        /// <summary>
        /// Records removal from a channel without a state-machine check. Its hydrator clears device
        /// and channel data and resets ExperimentHasBeenRun.
        /// </summary>
        private void Process(RemoveTestCell command)
        {
            var testCellRemoved = ToEvent<TestCellRemoved>(command);

            testCellRemoved.ExperimentId = _snapshot.ExperimentId;
            testCellRemoved.CellGroupId = _snapshot.CellGroupId;
            testCellRemoved.ExperimentCellId = _snapshot.ExperimentCellId;
            testCellRemoved.HasPatButton = _snapshot.HasPatButton;
            // The snapshot's HasPatButton is reported as it was before removal, and the hydrator
            // for this event does not change it.
            testCellRemoved.InsertedStateEnum = InsertedStateEnum.Removed;

            AddEvent(testCellRemoved);
        }

        /// <summary>
        /// Only the device name changes. The device id stays as set by insert or assignment.
        /// </summary>
        private void Process(RenameTestCellDevice command)
        {
            var testCellDeviceRenamed = ToEvent<TestCellDeviceRenamed>(command);
            testCellDeviceRenamed.DeviceName = command.DeviceName;

            AddEvent(testCellDeviceRenamed);
        }

        /// <summary>
        /// The channel name is copied along with the snapshot's experiment id, and the hydrator
        /// stores only the name.
        /// </summary>
        private void Process(RenameTestCellChannel command)
        {
            var testCellChannelRenamed = ToEvent<TestCellChannelRenamed>(command);
            testCellChannelRenamed.ExperimentId = _snapshot.ExperimentId;
            testCellChannelRenamed.ChannelName = command.ChannelName;

            AddEvent(testCellChannelRenamed);
        }

        /// <summary>
        /// Adds a cell that is not yet built into a group. It needs the Assemble transition and
        /// then adds three chained events: membership added, materials added, and state changed.
        /// </summary>
        private void Process(AddTestCellToCellGroup command)
        {
            var stateMachineBeforeChange = SetStateMachineTransition(TestCellTransitionEnum.Assemble,
                _snapshot.TestCellStateMachine);

            if (!IsValid)
                return;

            var testCellToCellGroupAdded = ToEvent<TestCellToCellGroupAdded>(command); 
            // Membership, names and tag come from the command, and
            // Hydrate(TestCellToCellGroupAdded) copies all but the tag into the snapshot.
            testCellToCellGroupAdded.ExperimentId = command.ExperimentId;
            testCellToCellGroupAdded.CellGroupId = command.CellGroupId;
            testCellToCellGroupAdded.ExperimentCellId = command.ExperimentCellId;
            testCellToCellGroupAdded.CellTag = command.CellTag;
            testCellToCellGroupAdded.ExperimentName = command.ExperimentName;
            testCellToCellGroupAdded.CellGroupName = command.CellGroupName;
            
            var addedEvent = AddEvent(testCellToCellGroupAdded);

            // The materials event is built from the membership event just added and flagged
            // IgnoreConcurrency.
            var testCellMaterialsAddedEvent = ToEvent<TestCellMaterialsAdded>(addedEvent);
            testCellMaterialsAddedEvent.IgnoreConcurrency = true;

            // Copies the command's weights, volume and seven materials into the event and adds
            // their hash, so replaying this event alone restores the full composition.
            testCellMaterialsAddedEvent = AddMaterialsToEvent<AddTestCellToCellGroup, TestCellMaterialsAdded>(command, testCellMaterialsAddedEvent);

            addedEvent = AddEvent(testCellMaterialsAddedEvent);

            var lastEvent = GetTestCellStateChangedEvent(addedEvent,
                stateMachineBeforeChange,
                TestCellTransitionEnum.Assemble);

            AddEvent(lastEvent);
        }

        /// <summary>
        /// Adds a reusable cell to a group with no state-machine check and no materials event. The
        /// cell keeps its current state, build and materials, and only the membership fields change
        /// on hydration.
        /// </summary>
        private void Process(AddReusableTestCellToCellGroup command)
        {
            var testCellToCellGroupAdded = ToEvent<ReusableTestCellToCellGroupAdded>(command);
            testCellToCellGroupAdded.ExperimentId = command.ExperimentId;
            testCellToCellGroupAdded.CellGroupId = command.CellGroupId;
            testCellToCellGroupAdded.ExperimentCellId = command.ExperimentCellId;
            testCellToCellGroupAdded.CellTag = command.CellTag;
            testCellToCellGroupAdded.ExperimentName = command.ExperimentName;
            testCellToCellGroupAdded.CellGroupName = command.CellGroupName;

            AddEvent(testCellToCellGroupAdded);
        }

        /// <summary>
        /// Removes the cell from its group. A non-reusable cell is first disassembled, which adds
        /// materials removed and state changed. Either kind then adds TestCellFromCellGroupRemoved,
        /// which clears membership on hydration.
        /// </summary>
        private void Process(RemoveTestCellFromCellGroup command)
        {
            // Starts as the command so the final removal event can be built from the command when
            // no disassembly events come before it.
            ICommunicationObject lastEvent = command;

            // A reusable cell skips the Disassemble transition and keeps its materials and state,
            // so only the group link is cut.
            if (!_snapshot.IsReusableCell)
            {
                var stateMachineBeforeChange = SetStateMachineTransition(TestCellTransitionEnum.Disassemble,
                    _snapshot.TestCellStateMachine);

                // A rejected Disassemble ends the command before any event, including the group
                // removal, is added.
                if (!IsValid)
                    return;

                var materialsRemoved = ToEvent<TestCellMaterialsRemoved>(lastEvent);
                
                lastEvent = materialsRemoved;

                AddEvent(materialsRemoved);

                var lastStateEvent = GetTestCellStateChangedEvent(lastEvent,
                    stateMachineBeforeChange,
                    TestCellTransitionEnum.Disassemble);

                lastEvent = AddEvent(lastStateEvent);
            }

            // Built from the last event added, or from the command itself for a reusable cell.
            var testCellFromCellGroupRemoved = ToEvent<TestCellFromCellGroupRemoved>(lastEvent);

            testCellFromCellGroupRemoved.ExperimentId = command.ExperimentId;
            testCellFromCellGroupRemoved.CellGroupId = command.CellGroupId;
            testCellFromCellGroupRemoved.ExperimentCellId = command.ExperimentCellId;

            AddEvent(testCellFromCellGroupRemoved);
        }

        /// <summary>
        /// Sets electrode 2 weight with no state check. The group context is copied from the
        /// command, but the hydrator stores only the weight.
        /// </summary>
        private void Process(ChangeTestCellElectrode2Weight command)
        {
            var electrode2Weight = ToEvent<TestCellElectrode2WeightChanged>(command);

            electrode2Weight.ExperimentId = command.ExperimentId;
            electrode2Weight.CellGroupId = command.CellGroupId;
            electrode2Weight.Weight = command.Electrode2Weight;
            electrode2Weight.ExperimentCellId = command.ExperimentCellId;

            AddEvent(electrode2Weight);
        }

        /// <summary>
        /// Same as the electrode 2 handler, for electrode 1.
        /// </summary>
        private void Process(ChangeTestCellElectrode1Weight command)
        {
            var electrode1Weight = ToEvent<TestCellElectrode1WeightChanged>(command);

            electrode1Weight.ExperimentId = command.ExperimentId;
            electrode1Weight.CellGroupId = command.CellGroupId;
            electrode1Weight.Weight = command.Electrode1Weight;
            electrode1Weight.ExperimentCellId = command.ExperimentCellId;

            AddEvent(electrode1Weight);
        }

        /// <summary>
        /// Chooses the event by the runtime type of command.Material, so one command can change any
        /// of the seven parts. The first matching type case wins.
        /// </summary>
        private void Process(ChangeTestCellMaterial command)
        {
            switch (command.Material)
            {
                case Electrode1Material electrode1Material:
                    var electrode1Changed = ToEvent<TestCellElectrode1Changed>(command);
                    electrode1Changed.Material = electrode1Material;

                    AddEvent(electrode1Changed);
                    break;

                case Electrode2Material electrode2Material:
                    var electrode2Changed = ToEvent<TestCellElectrode2Changed>(command);
                    electrode2Changed.Material = electrode2Material;

                    AddEvent(electrode2Changed);
                    break;

                case ElectrolyteMaterial electrolyteMaterial:
                    var electrolyteChanged = ToEvent<TestCellElectrolyteChanged>(command);
                    electrolyteChanged.Material = electrolyteMaterial;

                    AddEvent(electrolyteChanged);
                    break;

                case InsulationSleeveMaterial insulationSleeveMaterial:
                    var insulationSleeveChanged = ToEvent<TestCellInsulationSleeveChanged>(command);
                    insulationSleeveChanged.Material = insulationSleeveMaterial;

                    AddEvent(insulationSleeveChanged);
                    break;

                case LowerPlungerMaterial lowerPlungerMaterial:
                    var lowerPlungerChanged = ToEvent<TestCellLowerPlungerChanged>(command);
                    lowerPlungerChanged.Material = lowerPlungerMaterial;

                    AddEvent(lowerPlungerChanged);
                    break;

                case SealingRingMaterial sealingRingMaterial:
                    var sealingRingChanged = ToEvent<TestCellSealingRingChanged>(command);
                    sealingRingChanged.Material = sealingRingMaterial;

                    AddEvent(sealingRingChanged);
                    break;

                case UpperPlungerMaterial upperPlungerMaterial:               
                    var upperPlungerChanged = ToEvent<TestCellUpperPlungerChanged>(command);
                    upperPlungerChanged.Material = upperPlungerMaterial;

                    AddEvent(upperPlungerChanged);
                    break;

                // A material of any other type adds no event and throws, with the material's full
                // type name in the exception.
                default:
                    throw new ArgumentOutOfRangeException(command.Material.GetType().FullName);
            }
        }

        /// <summary>
        /// Replaces all seven materials and the electrolyte volume in one event. Weights and the
        /// hash are not part of it, and its hydrator leaves both untouched.
        /// </summary>
        private void Process(ChangeTestCellComposition command)
        {
            var testCellCompositionChanged = ToEvent<TestCellCompositionChanged>(command);

            testCellCompositionChanged.UpperPlungerMaterial = command.UpperPlungerMaterial;
            testCellCompositionChanged.Electrode1Material = command.Electrode1Material;
            testCellCompositionChanged.Electrode2Material = command.Electrode2Material;
            testCellCompositionChanged.SealingRingMaterial = command.SealingRingMaterial;
            testCellCompositionChanged.ElectrolyteMaterial = command.ElectrolyteMaterial;
            testCellCompositionChanged.InsulationSleeveMaterial = command.InsulationSleeveMaterial;
            testCellCompositionChanged.LowerPlungerMaterial = command.LowerPlungerMaterial;
            testCellCompositionChanged.ElectrolyteVolume = command.ElectrolyteVolume;

            AddEvent(testCellCompositionChanged);
        }

        /// <summary>
        /// Only the electrolyte volume changes. The hash kept in the snapshot, which includes the
        /// volume, is not recomputed by this event's hydrator.
        /// </summary>
        private void Process(ChangeTestCellElectrolyteVolume command)
        {
            var testCellElectrolyteVolumeChanged = ToEvent<TestCellElectrolyteVolumeChanged>(command);
            testCellElectrolyteVolumeChanged.ElectrolyteVolume = command.ElectrolyteVolume;

            AddEvent(testCellElectrolyteVolumeChanged);
        }

        /// <summary>
        /// Updates the current experiment name. The hydrator writes ExperimentName only and never
        /// touches the available-experiment name.
        /// </summary>
        private void Process(TestCellRenameExperiment command)
        {
            var testCellExperimentRenamed = ToEvent<TestCellExperimentRenamed>(command);
            testCellExperimentRenamed.ExperimentName = command.ExperimentName;

            AddEvent(testCellExperimentRenamed);
        }

        /// <summary>
        /// Updates the current cell group name only.
        /// </summary>
        private void Process(TestCellRenameCellGroup command)
        {
            var testCellCellGroupRenamed = ToEvent<TestCellCellGroupRenamed>(command);
            testCellCellGroupRenamed.CellGroupName = command.CellGroupName;

            AddEvent(testCellCellGroupRenamed);
        }

        /// <summary>
        /// These two renames target the "available" membership fields, which are separate from the
        /// current ones.
        /// </summary>
        private void Process(TestCellRenameAvailableExperiment command)
        {
            var testCellAvailableExperimentRenamed = ToEvent<TestCellAvailableExperimentRenamed>(command);
            testCellAvailableExperimentRenamed.ExperimentName = command.ExperimentName;

            AddEvent(testCellAvailableExperimentRenamed);
        }

        private void Process(TestCellRenameAvailableCellGroup command)
        {
            var testCellAvailableCellGroupRenamed = ToEvent<TestCellAvailableCellGroupRenamed>(command);
            testCellAvailableCellGroupRenamed.CellGroupName = command.CellGroupName;

            AddEvent(testCellAvailableCellGroupRenamed);
        }

        /// <summary>
        /// Starts an experiment on the cell through the Run transition. It then adds
        /// TestCellExperimentStarted, a full copy of the cell's composition, placement and context,
        /// followed by the state-change event.
        /// </summary>
        private void Process(TestCellStartExperiment command)
        {
            var stateMachineBeforeChange = SetStateMachineTransition(TestCellTransitionEnum.Run,
                _snapshot.TestCellStateMachine);

            if (!IsValid)
                return;

            var testCellExperimentStarted = ToEvent<TestCellExperimentStarted>(command);
            // A cell that is not reusable starts a new build, so with BuildNumber 3 the event
            // carries 4 and a new CellBuildId. A reusable cell keeps build 3 and its id.
            // BuildNumber is never reset by any hydrator, so numbering keeps going across builds.
            testCellExperimentStarted.BuildNumber = _snapshot.IsReusableCell ? _snapshot.BuildNumber : _snapshot.BuildNumber + 1;
            // Hydrate(TestCellExperimentStarted) sets IsReusableCell to true. A later start, after
            // a stop and without disassembly, therefore reuses this build, and only
            // Hydrate(TestCellDisassembled) sets the flag back to false.
            testCellExperimentStarted.CellBuildId = _snapshot.IsReusableCell ? _snapshot.CellBuildId : Guid.NewGuid();
            testCellExperimentStarted.IsReusableCell = _snapshot.IsReusableCell;
            testCellExperimentStarted.Electrode1Weight = _snapshot.Electrode1Weight;
            testCellExperimentStarted.Electrode2Weight = _snapshot.Electrode2Weight;
            testCellExperimentStarted.ElectrolyteVolume = _snapshot.ElectrolyteVolume;
            testCellExperimentStarted.ElectrolyteMaterial = _snapshot.ElectrolyteMaterial;
            testCellExperimentStarted.LowerPlungerMaterial = _snapshot.LowerPlungerMaterial;
            testCellExperimentStarted.UpperPlungerMaterial = _snapshot.UpperPlungerMaterial;
            testCellExperimentStarted.SealingRingMaterial = _snapshot.SealingRingMaterial;
            testCellExperimentStarted.InsulationSleeveMaterial = _snapshot.InsulationSleeveMaterial;
            testCellExperimentStarted.Electrode1Material = _snapshot.Electrode1Material;
            testCellExperimentStarted.Electrode2Material = _snapshot.Electrode2Material;
            testCellExperimentStarted.ExperimentName = _snapshot.ExperimentName;
            testCellExperimentStarted.CellGroupName = _snapshot.CellGroupName;
            testCellExperimentStarted.ExperimentId = _snapshot.ExperimentId;
            testCellExperimentStarted.CellGroupId = _snapshot.CellGroupId;
            testCellExperimentStarted.ExperimentCellId = _snapshot.ExperimentCellId;
            testCellExperimentStarted.CellTag = _snapshot.CellTag;
            testCellExperimentStarted.TestCellId = Id;
            // SetStateMachineTransition returns the same machine it moved, so this is the state
            // after the Run transition.
            testCellExperimentStarted.TestCellStateEnum = _snapshot.TestCellStateMachine.State;
            testCellExperimentStarted.Capabilities = _snapshot.Capabilities;
            testCellExperimentStarted.DeviceId = _snapshot.DeviceId;
            testCellExperimentStarted.ChannelId = _snapshot.ChannelId;
            testCellExperimentStarted.DeviceName = _snapshot.DeviceName;
            testCellExperimentStarted.ChannelName = _snapshot.ChannelName;
            testCellExperimentStarted.HasPatButton = _snapshot.HasPatButton;
            // The hash is computed from the snapshot's materials. Every one of the seven materials
            // must be set, because each is dereferenced for its MaterialId.
            testCellExperimentStarted.Hash = HashMaterials();

            var addedEvent = AddEvent(testCellExperimentStarted);

            var lastEvent = GetTestCellStateChangedEvent(addedEvent,
                stateMachineBeforeChange,
                TestCellTransitionEnum.Run);

            AddEvent(lastEvent);
        }

        /// <summary>
        /// Stops the experiment through the StopCell transition. Its hydrator clears current and
        /// available membership but keeps the build id, the reuse flag and the materials, so the
        /// cell can be started again as the same build.
        /// </summary>
        private void Process(TestCellStopExperiment command)
        {
            var stateMachineBeforeChange = SetStateMachineTransition(TestCellTransitionEnum.StopCell,
                _snapshot.TestCellStateMachine);

            if (!IsValid)
                return;

            var testCellExperimentStopped = ToEvent<TestCellExperimentStopped>(command);
            testCellExperimentStopped.CellBuildId = _snapshot.CellBuildId;
            testCellExperimentStopped.CellGroupId = _snapshot.CellGroupId;
            testCellExperimentStopped.ExperimentId = _snapshot.ExperimentId;
            testCellExperimentStopped.ExperimentCellId = _snapshot.ExperimentCellId;
            // This is the state after the StopCell transition, read from the same machine
            // instance.
            testCellExperimentStopped.TestCellStateEnum = _snapshot.TestCellStateMachine.State;
            
            var addedEvent = AddEvent(testCellExperimentStopped);

            var lastEvent = GetTestCellStateChangedEvent(addedEvent,
                stateMachineBeforeChange,
                TestCellTransitionEnum.StopCell);

            AddEvent(lastEvent);
        }

        private void Process(AssignTestCell command)
        {
            // A cell that is already Assigned needs no transition or event. ForceSuccessful marks
            // the command as succeeded even though nothing is added.
            if (_snapshot.TestCellStateMachine.State == TestCellStateEnum.Assigned)
            {
                ForceSuccessful = true;

                return;
            }

            // The Assign transition is only attempted for cells not yet Assigned.
            var stateMachineBeforeChange = SetStateMachineTransition(TestCellTransitionEnum.Assign,
                _snapshot.TestCellStateMachine);

            if (!IsValid)
                return;

            var testCellAssigned = ToEvent<TestCellAssigned>(command);

            testCellAssigned.ChannelId = command.ChannelId;
            testCellAssigned.DeviceId = command.DeviceId;
            testCellAssigned.DeviceName = command.DeviceName;
            testCellAssigned.ChannelName = command.ChannelName;
            testCellAssigned.ExperimentId = command.ExperimentId;
            testCellAssigned.CellGroupId = command.CellGroupId;
            testCellAssigned.ExperimentCellId = command.ExperimentCellId;
            // Device, channel and group data all come from the command. Hydrate(TestCellAssigned)
            // stores only the device and channel fields, and skips even those for a cell with a
            // PAT button.
            testCellAssigned.AutoAssigned = command.AutoAssigned;

            var addedEvent = AddEvent(testCellAssigned);

            var lastEvent = GetTestCellStateChangedEvent(addedEvent,
                stateMachineBeforeChange,
                TestCellTransitionEnum.Assign);

            AddEvent(lastEvent);
        }

        /// <summary>
        /// Ends an assignment through the Assemble transition. The TestCellAssignmentRemoved event
        /// is added only if no experiment has run since the last channel removal, but the
        /// state-change event is always added.
        /// </summary>
        private void Process(RemoveTestCellAssignment command)
        {
            var stateMachineBeforeChange = SetStateMachineTransition(TestCellTransitionEnum.Assemble,
                _snapshot.TestCellStateMachine);

            if (!IsValid)
                return;

            ICommunicationObject lastEvent = command;

            // ExperimentHasBeenRun is set by Hydrate(TestCellExperimentStarted) and cleared by
            // Hydrate(TestCellRemoved).
            if (!_snapshot.ExperimentHasBeenRun)
            {
                var testCellAssignmentRemoved = ToEvent<TestCellAssignmentRemoved>(lastEvent);

                lastEvent = AddEvent(testCellAssignmentRemoved);
            }

            // When no assignment event was added, the state-change event is built directly from
            // the command.
            var lastStateEvent = GetTestCellStateChangedEvent(lastEvent,
                stateMachineBeforeChange,
                TestCellTransitionEnum.Assemble);

            AddEvent(lastStateEvent);
        }

        /// <summary>
        /// Marks the cell as available for an experiment and group through the
        /// AddTestCellAsAvailable transition. It then adds TestCellAsAvailableAdded and the
        /// state-change event.
        /// </summary>
        private void Process(AddTestCellAsAvailable command)
        {
            var stateMachineBeforeChange = SetStateMachineTransition(TestCellTransitionEnum.AddTestCellAsAvailable,
                _snapshot.TestCellStateMachine);

            if (!IsValid)
                return;

            var testCellMaterialsAddedEvent = ToEvent<TestCellAsAvailableAdded>(command);
            testCellMaterialsAddedEvent.CellTag = command.CellTag;
            testCellMaterialsAddedEvent.ExperimentId = command.ExperimentId;
            testCellMaterialsAddedEvent.CellGroupId = command.CellGroupId;
            testCellMaterialsAddedEvent.ExperimentName = command.ExperimentName;
            testCellMaterialsAddedEvent.CellGroupName = command.CellGroupName;
            // The hash is taken from the command as given, not recomputed here, and its hydrator
            // overwrites the snapshot's hash with it.
            testCellMaterialsAddedEvent.Hash = command.Hash;

            var addedEvent = AddEvent(testCellMaterialsAddedEvent);

            var lastEvent = GetTestCellStateChangedEvent(addedEvent,
                stateMachineBeforeChange,
                TestCellTransitionEnum.AddTestCellAsAvailable);

            AddEvent(lastEvent);
        }

        /// <summary>
        /// Clears the availability through the RemoveTestCellAsAvailable transition. On hydration
        /// the hash is cleared too, unless the cell is reusable.
        /// </summary>
        private void Process(RemoveTestCellAsAvailable commmand)
        {
            var stateMachineBeforeChange = SetStateMachineTransition(TestCellTransitionEnum.RemoveTestCellAsAvailable,
                _snapshot.TestCellStateMachine);

            if (!IsValid)
                return;

            var testCellMaterialsRemovedEvent = ToEvent<TestCellAsAvailableRemoved>(commmand);
            testCellMaterialsRemovedEvent.ExperimentId = commmand.ExperimentId;
            testCellMaterialsRemovedEvent.CellGroupId = commmand.CellGroupId;

            var addedEvent = AddEvent(testCellMaterialsRemovedEvent);

            var lastEvent = GetTestCellStateChangedEvent(addedEvent,
                stateMachineBeforeChange,
                TestCellTransitionEnum.RemoveTestCellAsAvailable);

            AddEvent(lastEvent);
        }

        /// <summary>
        /// Adds a completion marker for a group and experiment without checking state. No hydrator
        /// is registered for its event type here.
        /// </summary>
        private void Process(FinishCreateCellGroup command)
        {
            var testCellCreateCellGroupFinishedEvent = ToEvent<TestCellCreateCellGroupFinished>(command);
            testCellCreateCellGroupFinishedEvent.CellGroupId = command.CellGroupId;
            testCellCreateCellGroupFinishedEvent.ExperimentId = command.ExperimentId;

            AddEvent(testCellCreateCellGroupFinishedEvent);
        }

        /// <summary>
        /// Same as FinishCreateCellGroup, with the CopyExperimentFinish flag passed through from
        /// the command.
        /// </summary>
        private void Process(FinishChangeNumberOfCells command)
        {
            var testCellCreateCellGroupFinishedEvent = ToEvent<TestCellChangeNumberOfCellsFinished>(command);
            testCellCreateCellGroupFinishedEvent.CellGroupId = command.CellGroupId;
            testCellCreateCellGroupFinishedEvent.ExperimentId = command.ExperimentId;
            testCellCreateCellGroupFinishedEvent.CopyExperimentFinish = command.CopyExperimentFinish;

            AddEvent(testCellCreateCellGroupFinishedEvent);
        }

        /// <summary>
        /// Seeds the snapshot for a new cell. The state machine object comes from the event, which
        /// the creating constructor filled after the Disassemble transition.
        /// </summary>
        private void Hydrate(TestCellCreated @event)
        {
            _snapshot.CellTag = @event.CellTag;
            _snapshot.Capabilities = @event.Capabilities;

            // Names start empty rather than null until a group or experiment is joined.
            _snapshot.ExperimentName = string.Empty;
            _snapshot.CellGroupName = string.Empty;
            _snapshot.TestCellStateMachine = @event.TestCellStateMachine;
            _snapshot.HasPatButton = @event.HasPatButton;
        }

        /// <summary>
        /// The transition is applied again on replay, and the machine is then saved back into
        /// InitState and HistoryStates. LoadStateMachine reads those two fields, so leaving them
        /// out would reset the cell to Unknown on every later command.
        /// </summary>
        private void Hydrate(TestCellStateChanged @event)
        {
            var stateMachine = _snapshot.TestCellStateMachine;
            LoadStateMachine(stateMachine);
            // The return value of SetTransition is discarded here, so replay applies the stored
            // transition without checking it again.
            stateMachine.SetTransition(@event.TestCellTransitionEnum);

            var stateMachineSaver = new StateMachineSaver<TestCellState, TestCellStateTransition>();
            stateMachine.SaveState(stateMachineSaver);

            _snapshot.InitState = stateMachineSaver.InitializableState;
            _snapshot.HistoryStates = stateMachineSaver.HistoryStates;
            _snapshot.TestCellStateMachine = stateMachine;
        }

        private void Hydrate(TestCellTagChanged @event)
        {
            _snapshot.CellTag = @event.CellTag;
        }

        /// <summary>
        /// Sets the current membership. The reusable variant below writes exactly the same fields,
        /// so the two events differ only in what their Process handlers check and add.
        /// </summary>
        private void Hydrate(TestCellToCellGroupAdded @event)
        {
            _snapshot.ExperimentId = @event.ExperimentId;
            _snapshot.CellGroupId = @event.CellGroupId;
            _snapshot.ExperimentCellId = @event.ExperimentCellId;
            _snapshot.ExperimentName = @event.ExperimentName;
            _snapshot.CellGroupName = @event.CellGroupName;
        }

        private void Hydrate(ReusableTestCellToCellGroupAdded @event)
        {
            _snapshot.ExperimentId = @event.ExperimentId;
            _snapshot.CellGroupId = @event.CellGroupId;
            _snapshot.ExperimentCellId = @event.ExperimentCellId;
            _snapshot.ExperimentName = @event.ExperimentName;
            _snapshot.CellGroupName = @event.CellGroupName;
        }

        /// <summary>
        /// Guid.Empty equals default(Guid), so this clears the ids the same way the disassembly and
        /// stop hydrators do.
        /// </summary>
        private void Hydrate(TestCellFromCellGroupRemoved @event)
        {
            _snapshot.ExperimentId = Guid.Empty;
            _snapshot.CellGroupId = Guid.Empty;
            _snapshot.ExperimentCellId = Guid.Empty;
            _snapshot.ExperimentName = string.Empty;
            _snapshot.CellGroupName = string.Empty;
        }

        private void Hydrate(TestCellExperimentRenamed @event)
        {
            _snapshot.ExperimentName = @event.ExperimentName;
        }

        /// <summary>
        /// Weights are stored but are not part of the material hash.
        /// </summary>
        private void Hydrate(TestCellElectrode1WeightChanged @event)
        {
            _snapshot.Electrode1Weight = @event.Weight;
        }

        private void Hydrate(TestCellElectrode2WeightChanged @event)
        {
            _snapshot.Electrode2Weight = @event.Weight;
        }


        private void Hydrate(TestCellLowerPlungerChanged @event)
        {
            _snapshot.LowerPlungerMaterial = @event.Material;
        }

        private void Hydrate(TestCellElectrolyteChanged @event)
        {
            _snapshot.ElectrolyteMaterial = @event.Material;
        }

        private void Hydrate(TestCellInsulationSleeveChanged @event)
        {
            _snapshot.InsulationSleeveMaterial = @event.Material;
        }

        private void Hydrate(TestCellSealingRingChanged @event)
        {
            _snapshot.SealingRingMaterial = @event.Material;
        }

        private void Hydrate(TestCellUpperPlungerChanged @event)
        {
            _snapshot.UpperPlungerMaterial = @event.Material;
        }

        private void Hydrate(TestCellElectrode1Changed @event)
        {
            _snapshot.Electrode1Material = @event.Material;
        }

        private void Hydrate(TestCellElectrode2Changed @event)
        {
            _snapshot.Electrode2Material = @event.Material;
        }

        private void Hydrate(TestCellElectrolyteVolumeChanged @event)
        {
            _snapshot.ElectrolyteVolume = @event.ElectrolyteVolume;
        }

        /// <summary>
        /// Overwrites all seven materials and the volume together, and leaves weights and hash as
        /// they are.
        /// </summary>
        private void Hydrate(TestCellCompositionChanged @event)
        {
            _snapshot.LowerPlungerMaterial = @event.LowerPlungerMaterial;
            _snapshot.ElectrolyteMaterial = @event.ElectrolyteMaterial;
            _snapshot.InsulationSleeveMaterial = @event.InsulationSleeveMaterial;
            _snapshot.SealingRingMaterial = @event.SealingRingMaterial;
            _snapshot.UpperPlungerMaterial = @event.UpperPlungerMaterial;

            _snapshot.Electrode1Material = @event.Electrode1Material;
            _snapshot.Electrode2Material = @event.Electrode2Material;

            _snapshot.ElectrolyteVolume = @event.ElectrolyteVolume;
        }

        private void Hydrate(TestCellCellGroupRenamed @event)
        {
            _snapshot.CellGroupName = @event.CellGroupName;
        }

        /// <summary>
        /// Resets the cell to an unbuilt state: not reusable, no membership, no availability, no
        /// build id and no hash. Materials are cleared by the TestCellMaterialsRemoved event added
        /// before this one. BuildNumber, the device and channel data, and the state machine stay as
        /// they are.
        /// </summary>
        private void Hydrate(TestCellDisassembled @event)
        {
            _snapshot.IsReusableCell = false;
            _snapshot.CellGroupId = default(Guid);
            _snapshot.ExperimentId = default(Guid);
            _snapshot.ExperimentName = string.Empty;
            _snapshot.CellGroupName = string.Empty;
            _snapshot.AvailableInExperimentId = default(Guid);
            _snapshot.AvailableInCellGroupId = default(Guid);
            _snapshot.AvailableInExperimentName = string.Empty;
            _snapshot.AvailableInCellGroupName = string.Empty;
            _snapshot.CellBuildId = default(Guid);
            _snapshot.ExperimentCellId = default(Guid);
            _snapshot.Hash = string.Empty;
        }

        /// <summary>
        /// Nulls all seven materials, zeroes both weights and the volume, and clears the hash.
        /// </summary>
        private void Hydrate(TestCellMaterialsRemoved @event)
        {
            RemoveMaterialsFromSnapshot();
        }

        /// <summary>
        /// Restores materials, weights and volume from the event, then recomputes the hash from the
        /// snapshot.
        /// </summary>
        private void Hydrate(TestCellMaterialsAdded @event)
        {
            AddMaterialsToSnapshot(@event);
        }

        /// <summary>
        /// Records the build that was started and marks the cell reusable. Any earlier availability
        /// is cleared, because the cell now runs in its current experiment.
        /// </summary>
        private void Hydrate(TestCellExperimentStarted @event)
        {
            _snapshot.BuildNumber = @event.BuildNumber;
            _snapshot.IsReusableCell = true;
            _snapshot.CellBuildId = @event.CellBuildId;
            _snapshot.AvailableInExperimentId = default(Guid);
            _snapshot.AvailableInCellGroupId = default(Guid);
            _snapshot.AvailableInExperimentName = string.Empty;
            _snapshot.AvailableInCellGroupName = string.Empty;
            // Reset only by Hydrate(TestCellRemoved). It controls whether RemoveTestCellAssignment
            // adds its assignment-removed event.
            _snapshot.ExperimentHasBeenRun = true;
        }

        /// <summary>
        /// Clears both current and available membership but keeps CellBuildId, BuildNumber,
        /// IsReusableCell, the materials and the hash, so a stopped cell stays the same build.
        /// </summary>
        private void Hydrate(TestCellExperimentStopped @event)
        {
            _snapshot.AvailableInExperimentId = default(Guid);
            _snapshot.AvailableInCellGroupId = default(Guid);
            _snapshot.AvailableInExperimentName = string.Empty;
            _snapshot.AvailableInCellGroupName = string.Empty;
            _snapshot.ExperimentId = default(Guid);
            _snapshot.CellGroupId = default(Guid);
            _snapshot.ExperimentName = string.Empty;
            _snapshot.CellGroupName = string.Empty;
        }

        /// <summary>
        /// The available membership is kept apart from the current one, and the command's hash
        /// replaces whatever hash the snapshot held.
        /// </summary>
        private void Hydrate(TestCellAsAvailableAdded @event)
        {
            _snapshot.AvailableInExperimentId = @event.ExperimentId;
            _snapshot.AvailableInCellGroupId = @event.CellGroupId;
            _snapshot.AvailableInExperimentName = @event.ExperimentName;
            _snapshot.AvailableInCellGroupName = @event.CellGroupName;
            _snapshot.Hash = @event.Hash;
        }

        private void Hydrate(TestCellAsAvailableRemoved @event)
        {
            _snapshot.AvailableInExperimentId = default(Guid);
            _snapshot.AvailableInCellGroupId = default(Guid);
            _snapshot.AvailableInExperimentName = string.Empty;
            _snapshot.AvailableInCellGroupName = string.Empty;

            // A reusable cell keeps its hash after leaving the available list, while a
            // non-reusable cell has its hash cleared.
            if(!_snapshot.IsReusableCell)
                _snapshot.Hash = string.Empty;
        }

        private void Hydrate(TestCellAvailableExperimentRenamed @event)
        {
            _snapshot.AvailableInExperimentName = @event.ExperimentName;
        }

        private void Hydrate(TestCellAvailableCellGroupRenamed @event)
        {
            _snapshot.AvailableInCellGroupName = @event.CellGroupName;
        }

        /// <summary>
        /// Only marks the aggregate deleted. The snapshot fields stay as they were.
        /// </summary>
        private void Hydrate(TestCellDeleted @event)
        {
            IsDeleted = true;
        }

        /// <summary>
        /// HasPatButton is set only here and in Hydrate(TestCellCreated), from the flag carried in
        /// the event.
        /// </summary>
        private void Hydrate (TestCellInserted @event)
        {
            _snapshot.DeviceId = @event.DeviceId;
            _snapshot.ChannelId = @event.ChannelId;
            _snapshot.DeviceName = @event.DeviceName;
            _snapshot.ChannelName = @event.ChannelName;
            _snapshot.HasPatButton = @event.HasPatButton;
        }

        private void Hydrate (TestCellAssigned @event)
        {
            // A cell with a PAT button keeps the device and channel from its insert, so an
            // assignment does not overwrite them.
            if(_snapshot.HasPatButton)
                return;

            _snapshot.DeviceId = @event.DeviceId;
            _snapshot.ChannelId = @event.ChannelId;
            _snapshot.DeviceName = @event.DeviceName;
            _snapshot.ChannelName = @event.ChannelName;
        }

        /// <summary>
        /// Clears the placement and resets ExperimentHasBeenRun, but leaves membership, materials
        /// and build data alone.
        /// </summary>
        private void Hydrate (TestCellRemoved @event)
        {
            _snapshot.DeviceId = Guid.Empty;
            _snapshot.ChannelId = Guid.Empty;
            _snapshot.DeviceName = string.Empty;
            _snapshot.ChannelName = string.Empty;
            _snapshot.ExperimentHasBeenRun = false;
        }

        private void Hydrate (TestCellDeviceRenamed @event)
        {
            _snapshot.DeviceName = @event.DeviceName;
        }

        private void Hydrate(TestCellChannelRenamed @event)
        {
            _snapshot.ChannelName = @event.ChannelName;
        }

        /// <summary>
        /// Builds a lowercase hexadecimal SHA-256 string from the snapshot's seven material ids and
        /// its electrolyte volume. It must use the same byte order as the command overload so that
        /// both produce equal hashes for equal input. Weights are not included.
        /// </summary>
        private string HashMaterials()
        {

            using var sha256Instance = SHA256.Create();
            // The bytes are joined in a fixed order: electrode 1, electrode 2, electrolyte,
            // insulation sleeve, lower plunger, upper plunger, sealing ring, then the volume. The
            // decimal volume is cast to double, so volumes that differ only beyond double
            // precision hash the same.
            var hashBytes = sha256Instance.ComputeHash(_snapshot.Electrode1Material.MaterialId.ToByteArray()
                .Concat(_snapshot.Electrode2Material.MaterialId.ToByteArray())
                .Concat(_snapshot.ElectrolyteMaterial.MaterialId.ToByteArray())
                .Concat(_snapshot.InsulationSleeveMaterial.MaterialId.ToByteArray())
                .Concat(_snapshot.LowerPlungerMaterial.MaterialId.ToByteArray())
                .Concat(_snapshot.UpperPlungerMaterial.MaterialId.ToByteArray())
                .Concat(_snapshot.SealingRingMaterial.MaterialId.ToByteArray())
                .Concat(BitConverter.GetBytes((double)_snapshot.ElectrolyteVolume))
                .ToArray());

            // BitConverter.ToString gives pairs joined by dashes. Removing the dashes and lowering
            // the case turns the 32-byte digest into a 64-character lowercase string.
            return BitConverter.ToString(hashBytes).Replace("-", string.Empty).ToLowerInvariant();

        }

        /// <summary>
        /// Computes the same hash from a command, for use before the snapshot holds the materials.
        /// It follows the snapshot overload line for line, so any change to the byte order must be
        /// made in both.
        /// </summary>
        private string HashMaterials<TCommand>(TCommand command)
            where TCommand : CommandComponents.IElectrode1Weight, CommandComponents.IElectrode2Weight, CommandComponents.IElectrolyteVolume, CommandComponents.ITestCellMaterials
        {
            using var sha256Instance = SHA256.Create();
            var hashBytes = sha256Instance.ComputeHash(command.Electrode1Material.MaterialId.ToByteArray()
                .Concat(command.Electrode2Material.MaterialId.ToByteArray())
                .Concat(command.ElectrolyteMaterial.MaterialId.ToByteArray())
                .Concat(command.InsulationSleeveMaterial.MaterialId.ToByteArray())
                .Concat(command.LowerPlungerMaterial.MaterialId.ToByteArray())
                .Concat(command.UpperPlungerMaterial.MaterialId.ToByteArray())
                .Concat(command.SealingRingMaterial.MaterialId.ToByteArray())
                .Concat(BitConverter.GetBytes((double)command.ElectrolyteVolume))
                .ToArray());

            return BitConverter.ToString(hashBytes).Replace("-", string.Empty).ToLowerInvariant();

        }

        /// <summary>
        /// A fresh aggregate has no saved states yet, so it starts from Unknown with an empty
        /// history. This fallback is what lets the creating constructor run its Disassemble
        /// transition on a brand-new machine.
        /// </summary>
        private void LoadStateMachine(ITestCellStateMachine stateMachine)
        {
            // The aggregate's logger is set on the machine before each load, which also covers a
            // machine that arrived inside a replayed event.
            stateMachine.SetLogger(Logger);
            stateMachine.LoadState(new StateMachineLoader<TestCellState, TestCellStateTransition>
            {
                InitializableState = _snapshot.InitState ?? new TestCellState(TestCellStateEnum.Unknown),
                HistoryStates = _snapshot.HistoryStates ?? new List<KeyValuePair<TestCellState, TestCellState>>()
            });
        }

        /// <summary>
        /// Clears composition and hash together so a cell without materials never keeps the hash of
        /// its earlier materials.
        /// </summary>
        private void RemoveMaterialsFromSnapshot()
        {
            _snapshot.Electrode2Material = null;
            _snapshot.Electrode1Material = null;
            _snapshot.ElectrolyteMaterial = null;
            _snapshot.InsulationSleeveMaterial = null;
            _snapshot.UpperPlungerMaterial = null;
            _snapshot.LowerPlungerMaterial = null;
            _snapshot.SealingRingMaterial = null;
            _snapshot.Electrode1Weight = decimal.Zero;
            _snapshot.Electrode2Weight = decimal.Zero;
            _snapshot.ElectrolyteVolume = decimal.Zero;
            _snapshot.Hash = string.Empty;
        }


        /// <summary>
        /// Copies materials, weights and volume from an event into the snapshot. It is used by
        /// Hydrate(TestCellMaterialsAdded).
        /// </summary>
        private void AddMaterialsToSnapshot<TEvent>(TEvent @event)
            where TEvent : IElectrode1Weight,
                IElectrode2Weight,
                IElectrolyteVolume,
                ITestCellMaterials
        {

            _snapshot.Electrode2Material = @event.Electrode2Material;
            _snapshot.Electrode1Material = @event.Electrode1Material;
            _snapshot.ElectrolyteMaterial = @event.ElectrolyteMaterial;
            _snapshot.InsulationSleeveMaterial = @event.InsulationSleeveMaterial;
            _snapshot.UpperPlungerMaterial = @event.UpperPlungerMaterial;
            _snapshot.LowerPlungerMaterial = @event.LowerPlungerMaterial;
            _snapshot.SealingRingMaterial = @event.SealingRingMaterial;
            _snapshot.Electrode1Weight = @event.Electrode1Weight;
            _snapshot.Electrode2Weight = @event.Electrode2Weight;
            _snapshot.ElectrolyteVolume = @event.ElectrolyteVolume;

            // Must come after the copies above, because HashMaterials reads the snapshot fields
            // just set.
            _snapshot.Hash = HashMaterials();
        }

        /// <summary>
        /// Copies the command's composition into the event and stamps the hash computed from the
        /// command. It returns the same event instance it was given, after filling it.
        /// </summary>
        private TEvent AddMaterialsToEvent<TCommand, TEvent>(TCommand command, TEvent @event)
            where TCommand : CommandComponents.IElectrode1Weight,
                CommandComponents.IElectrode2Weight,
                CommandComponents.IElectrolyteVolume,
                CommandComponents.ITestCellMaterials
            where TEvent : IElectrode1Weight,
                IElectrode2Weight,
                IElectrolyteVolume,
                ITestCellMaterials,
                ITestCellHash

        {
            @event.ElectrolyteVolume = command.ElectrolyteVolume;
            @event.Electrode1Weight = command.Electrode1Weight;
            @event.Electrode2Weight = command.Electrode2Weight;
            @event.Electrode1Material = command.Electrode1Material;
            @event.Electrode2Material = command.Electrode2Material;
            @event.LowerPlungerMaterial = command.LowerPlungerMaterial;
            @event.UpperPlungerMaterial = command.UpperPlungerMaterial;
            @event.SealingRingMaterial = command.SealingRingMaterial;
            @event.InsulationSleeveMaterial = command.InsulationSleeveMaterial;
            @event.ElectrolyteMaterial = command.ElectrolyteMaterial;
            
            // The hash is taken from the command because the snapshot does not hold these
            // materials yet. Replay recomputes it from the snapshot after copying the same values,
            // so both results should agree.
            @event.Hash = HashMaterials(command);

            return @event;
        }

        /// <summary>
        /// Turns a rejected transition into a validation failure with error code
        /// TestCellAggregate_6, which clears IsValid for the caller. A successful transition adds
        /// nothing.
        /// </summary>
        private void AddStateMachineError(bool result, ITestCellStateMachine stateMachine, TestCellTransitionEnum transition)
        {
            if (result)
                return;

            // The message names the transition and the machine's current state, for example:
            // Invalid Transition "Run" in state "Disassembled".
            AddValidationFailure(new("TestCellTransitionEnum",
                $"Invalid Transition \"{transition}\" in state \"{stateMachine.State}\"")
            {
                ErrorCode = $"{nameof(TestCellAggregate)}_6",
                Severity = FluentValidation.Severity.Error
            });
        }

        /// <summary>
        /// Builds the state-change event that closes most commands. It is chained from the last
        /// added event and reports the machine's state and acceptable transitions after the move.
        /// </summary>
        private TestCellStateChanged GetTestCellStateChangedEvent(

            ICommunicationObject lastEvent,
            ITestCellStateMachine stateMachine,
            TestCellTransitionEnum transition)
        {

            var testCellStateChanged = ToEvent<TestCellStateChanged>(lastEvent);

            testCellStateChanged.TestCellStateEnum = stateMachine.State;
            testCellStateChanged.AcceptableTestCellTransitionsEnum = stateMachine.AcceptableTransition;
            testCellStateChanged.TestCellTransitionEnum = transition;
            // The experiment and build ids are read from the snapshot at the moment the event is
            // built.
            testCellStateChanged.ExperimentId = _snapshot.ExperimentId;
            testCellStateChanged.CellBuildId = _snapshot.CellBuildId;

            return testCellStateChanged;

        }

        /// <summary>
        /// Reloads the machine from the snapshot's saved state, tries the transition, and records a
        /// failure if it is rejected. Callers must check IsValid afterwards.
        /// </summary>
        private ITestCellStateMachine SetStateMachineTransition(TestCellTransitionEnum transition, ITestCellStateMachine stateMachine)
        {

            // Holds the same reference as the argument, not a copy. After SetTransition it points
            // to the moved machine, so its State is the new state.
            var stateMachineBeforeChange = stateMachine;

            // Loading first resets the machine to the stored initial state and history, so the
            // transition is judged against the persisted state and not against any earlier change
            // in memory.
            LoadStateMachine(stateMachine);

            var result = stateMachine.SetTransition(transition);
            AddStateMachineError(result, stateMachine, transition);

            return stateMachineBeforeChange;

        }

        /// <summary>
        /// Adds error TestCellAggregate_9 for the TestCellId property when the cell has a PAT
        /// button. The caller passes the text that is appended after the cell tag.
        /// </summary>
        private void AddErrorIfTestCellHasPatButton(string errorMsg)
        {
            if (!_snapshot.HasPatButton)
                return;

            AddValidationFailure(new("TestCellId", $"TestCell {_snapshot.CellTag} has a PatButton. {errorMsg}")
            {
                ErrorCode = $"{nameof(TestCellAggregate)}_9",
                Severity = FluentValidation.Severity.Error
            });
        }

        /// <summary>
        /// Reads the cell type from property "T" and the variant from property "VA" of the EEPROM
        /// JSON. The property names are matched in any letter case. The result always holds one
        /// type-name capability and one picture capability.
        /// </summary>
        private IList<ITestCellCapability> GenerateTestCellCapabilities(string eepromContent)
        {
            var detectedTestCellCapabilities = new List<ITestCellCapability>();

            var eepromData = JObject.Parse(eepromContent);
            // SingleOrDefault gives null when the property is missing but throws when two property
            // names differ only in case, such as "t" and "T".
            var cellTypeProperty = eepromData.Properties().SingleOrDefault(item => item.Name.ToUpper() == "T");
            var cellTypeVariantProperty = eepromData.Properties().SingleOrDefault(item => item.Name.ToUpper() == "VA");

            // For a JSON string or integer the value's text is used, so {"t":"1","va":"0"} and
            // {"t":1,"va":0} both select type "1" with variant "0", which yields PAT-Cell-Press.
            var types = new {
                cellType = cellTypeProperty?.Value.ToString(),
                variant = cellTypeVariantProperty?.Value.ToString()
            };

            // Property patterns on the anonymous object compare cellType by exact string, so "01"
            // or " 1" falls through to Unknown, and so does a missing type.
            switch (types)
            {
                case { cellType: "0" }: // PAT
                    AddPatCellCapabilities(detectedTestCellCapabilities, types.variant);
                    break;

                case { cellType: "1" }: // PAT-Press
                    AddPatCellPressCapabilities(detectedTestCellCapabilities, types.variant);
                    break;

                case { cellType: "2" }: // PAT-Force
                    AddPatCellForceCapabilities(detectedTestCellCapabilities, types.variant);
                    break;

                case { cellType: "4" }: // ECD
                    AddEcd4Capabilities(detectedTestCellCapabilities, types.variant);
                    break;

                case { cellType: "5" }: // QS Cells
                    AddQsTestCellCapability(detectedTestCellCapabilities, types.variant);
                    break;

                case { cellType: "6" }: // Adapter Cells 
                    AddAdapterCapabilities(detectedTestCellCapabilities, types.variant);
                    break;

                // Custom cells ignore the variant entirely.
                case { cellType: "99" }: // Custom
                    detectedTestCellCapabilities.Add(new TestCellTypeNameCapability() { TypeName = "Custom" });
                    detectedTestCellCapabilities.Add(new TestCellCustomCapability());
                    detectedTestCellCapabilities.Add(new TestCellUnknownPictureCapability());
                    break;

                // An unknown type still gets a type-name capability, which the creating
                // constructor needs for its Single() call.
                default: // Unknown
                    detectedTestCellCapabilities.Add(new TestCellTypeNameCapability() { TypeName = "Unknown" });
                    detectedTestCellCapabilities.Add(new TestCellUnknownPictureCapability());
                    break;

            }

            return detectedTestCellCapabilities;
        }

        /// <summary>
        /// Only variant "0" is recognised, and any other value, including a missing one, becomes
        /// Unknown. The same rule holds for the press, force and ECD-4 helpers below.
        /// </summary>
        private void AddPatCellCapabilities(ICollection<ITestCellCapability> capabilityList, string variant)
        {
            if (variant == "0")
            {
                capabilityList.Add(new TestCellTypeNameCapability() { TypeName = "PAT-Cell" });
                capabilityList.Add(new TestCellLowerPlungerCapability());
                capabilityList.Add(new TestCellUpperPlungerCapability());
                capabilityList.Add(new TestCellReferenceElectrodeCapability());
                capabilityList.Add(new TestCellPictureCapability());
            }
            else
            {
                capabilityList.Add(new TestCellTypeNameCapability() { TypeName = "Unknown" });
                capabilityList.Add(new TestCellUnknownPictureCapability());
            }
        }

        /// <summary>
        /// Same layout as the PAT-Cell variant, with a pressure sensor added and its own picture
        /// capability.
        /// </summary>
        private void AddPatCellPressCapabilities(ICollection<ITestCellCapability> capabilityList, string variant)
        {
            if (variant == "0")
            {
                capabilityList.Add(new TestCellTypeNameCapability() { TypeName = "PAT-Cell-Press" });
                capabilityList.Add(new TestCellLowerPlungerCapability());
                capabilityList.Add(new TestCellUpperPlungerCapability());
                capabilityList.Add(new TestCellReferenceElectrodeCapability());
                capabilityList.Add(new TestCellPressPictureCapability());
                capabilityList.Add(new TestCellPressureSensorCapability());
            }
            else
            {
                capabilityList.Add(new TestCellTypeNameCapability() { TypeName = "Unknown" });
                capabilityList.Add(new TestCellUnknownPictureCapability());
            }
        }

        /// <summary>
        /// Adds force, pressure and temperature sensors, and uses the unknown picture.
        /// </summary>
        private void AddPatCellForceCapabilities(ICollection<ITestCellCapability> capabilityList, string variant)
        {
            if (variant == "0")
            {
                capabilityList.Add(new TestCellTypeNameCapability() { TypeName = "PAT-Cell-Force" });
                capabilityList.Add(new TestCellLowerPlungerCapability());
                capabilityList.Add(new TestCellUpperPlungerCapability());
                capabilityList.Add(new TestCellReferenceElectrodeCapability());
                capabilityList.Add(new TestCellForceSensorCapability());
                capabilityList.Add(new TestCellPressureSensorCapability());
                capabilityList.Add(new TestCellTemperatureSensorCapability());
                capabilityList.Add(new TestCellUnknownPictureCapability());
            }
            else
            {
                capabilityList.Add(new TestCellTypeNameCapability() { TypeName = "Unknown" });
                capabilityList.Add(new TestCellUnknownPictureCapability());
            }
        }

        /// <summary>
        /// Has no plunger capabilities, unlike the three PAT helpers above.
        /// </summary>
        private void AddEcd4Capabilities(ICollection<ITestCellCapability> capabilityList, string variant)
        {
            if (variant == "0")
            {
                capabilityList.Add(new TestCellTypeNameCapability() { TypeName = "ECD-4" });
                capabilityList.Add(new TestCellReferenceElectrodeCapability());
                capabilityList.Add(new TestCellPressureSensorCapability());
                capabilityList.Add(new TestCellTemperatureSensorCapability());
                capabilityList.Add(new TestCellDisplacementSensorCapability());
                capabilityList.Add(new TestCellUnknownPictureCapability());
            }
            else
            {
                capabilityList.Add(new TestCellTypeNameCapability() { TypeName = "Unknown" });
                capabilityList.Add(new TestCellUnknownPictureCapability());
            }
        }

        /// <summary>
        /// Variants "0" to "6" each add a type name and a QsDummy capability whose numeric Variant
        /// matches the string, for example "3" gives Variant 3. Anything else becomes Unknown.
        /// </summary>
        private void AddQsTestCellCapability(ICollection<ITestCellCapability> capabilityList, string variant)
        {
            switch (variant)
            {
                case "0":
                    capabilityList.Add(new TestCellTypeNameCapability() { TypeName = "PAT-Dummy-Cell I" });
                    capabilityList.Add(new TestCellQsDummyCapability { Variant = 0 });
                    capabilityList.Add(new TestCellUnknownPictureCapability());
                    break;

                case "1":
                    capabilityList.Add(new TestCellTypeNameCapability() { TypeName = "QS-Dummy-A" });
                    capabilityList.Add(new TestCellQsDummyCapability { Variant = 1 });
                    capabilityList.Add(new TestCellUnknownPictureCapability());
                    break;

                case "2":
                    capabilityList.Add(new TestCellTypeNameCapability() { TypeName = "QS-Dummy-B" });
                    capabilityList.Add(new TestCellQsDummyCapability { Variant = 2 });
                    capabilityList.Add(new TestCellUnknownPictureCapability());
                    break;

                case "3":
                    capabilityList.Add(new TestCellTypeNameCapability() { TypeName = "QS-Dummy-C" });
                    capabilityList.Add(new TestCellQsDummyCapability { Variant = 3 });
                    capabilityList.Add(new TestCellUnknownPictureCapability());
                    break;

                case "4":
                    capabilityList.Add(new TestCellTypeNameCapability() { TypeName = "QS-Dummy-D" });
                    capabilityList.Add(new TestCellQsDummyCapability { Variant = 4 });
                    capabilityList.Add(new TestCellUnknownPictureCapability());
                    break;

                case "5":
                    capabilityList.Add(new TestCellTypeNameCapability() { TypeName = "QS-Dummy-E" });
                    capabilityList.Add(new TestCellQsDummyCapability { Variant = 5 });
                    capabilityList.Add(new TestCellUnknownPictureCapability());
                    break;

                case "6":
                    capabilityList.Add(new TestCellTypeNameCapability() { TypeName = "QS-Dummy-F" });
                    capabilityList.Add(new TestCellQsDummyCapability { Variant = 6 });
                    capabilityList.Add(new TestCellUnknownPictureCapability());
                    break;

                default:
                    capabilityList.Add(new TestCellTypeNameCapability() { TypeName = "Unknown" });
                    capabilityList.Add(new TestCellUnknownPictureCapability());
                    break;
            }
        }

        /// <summary>
        /// Variants "0" to "8" each select one adapter capability. Both "7" and "8" map to the
        /// cable adapter capability and differ only in type name.
        /// </summary>
        private void AddAdapterCapabilities(ICollection<ITestCellCapability> capabilityList, string variant)
        {
            switch (variant)
            {
                case "0":
                    capabilityList.Add(new TestCellTypeNameCapability() { TypeName = "3E-Coin-to-PAT" });
                    capabilityList.Add(new TestCell3ECoinAdapterCapability());
                    capabilityList.Add(new TestCellUnknownPictureCapability());
                    break;

                case "1":
                    capabilityList.Add(new TestCellTypeNameCapability() { TypeName = "2E-Coin-to-PAT-12" });
                    capabilityList.Add(new TestCell2ECoinAdapter12Capability());
                    capabilityList.Add(new TestCellUnknownPictureCapability());
                    break;

                case "2":
                    capabilityList.Add(new TestCellTypeNameCapability() { TypeName = "2E-Coin-to-PAT-16" });
                    capabilityList.Add(new TestCell2ECoinAdapter16Capability());
                    capabilityList.Add(new TestCellUnknownPictureCapability());
                    break;

                case "3":
                    capabilityList.Add(new TestCellTypeNameCapability() { TypeName = "2E-Coin-to-PAT-20" });
                    capabilityList.Add(new TestCell2ECoinAdapter20Capability());
                    capabilityList.Add(new TestCellUnknownPictureCapability());
                    break;

                case "4":
                    capabilityList.Add(new TestCellTypeNameCapability() { TypeName = "2E-Coin-to-PAT-24" });
                    capabilityList.Add(new TestCell2ECoinAdapter24Capability());
                    capabilityList.Add(new TestCellUnknownPictureCapability());
                    break;

                case "5":
                    capabilityList.Add(new TestCellTypeNameCapability() { TypeName = "2E-Coin-to-PAT-30" });
                    capabilityList.Add(new TestCell2ECoinAdapter30Capability());
                    capabilityList.Add(new TestCellUnknownPictureCapability());
                    break;

                case "6":
                    capabilityList.Add(new TestCellTypeNameCapability() { TypeName = "Uni-to-PAT" });
                    capabilityList.Add(new TestCellUniAdapterCapability());
                    capabilityList.Add(new TestCellUnknownPictureCapability());
                    break;

                case "7":
                    capabilityList.Add(new TestCellTypeNameCapability() { TypeName = "Cable-to-PAT" });
                    capabilityList.Add(new TestCellCableAdapterCapability());
                    capabilityList.Add(new TestCellUnknownPictureCapability());
                    break;

                case "8":
                    capabilityList.Add(new TestCellTypeNameCapability() { TypeName = "PAT-Channel-1 to Cell-Cable" });
                    capabilityList.Add(new TestCellCableAdapterCapability());
                    capabilityList.Add(new TestCellUnknownPictureCapability());
                    break;

                default:
                    capabilityList.Add(new TestCellTypeNameCapability() { TypeName = "Unknown" });
                    capabilityList.Add(new TestCellUnknownPictureCapability());
                    break;
            }
        }

        /// <summary>
        /// Lets the base class read the snapshot and restore a saved one.
        /// </summary>
        public override ISnapshot Snapshot
        {
            get => _snapshot;
            protected set
            {
                // The cast throws if a snapshot of another type is assigned.
                _snapshot = (TestCellSnapshot)value;

                // Reloads the machine from the restored InitState and HistoryStates, so the first
                // command after the restore sees the saved state.
                LoadStateMachine(_snapshot.TestCellStateMachine);
            }
        }

    }
}
