/*
 * Keeps a stored TestCell read model in step with test cell aggregate events, and sends some of
 * those changes to clients through the notification context. The constructor registers the builder
 * and its stored position, sets a callback for events that have no handler here, and binds one
 * HandleAsync overload per event type to the catch-up subscription. Two handlers build a new
 * record and one deletes a record. Most of the rest find the single record whose ResponseId equals
 * the event's AggregateId, copy the event's VersionNumber and the changed fields onto it, and
 * upsert it. Handlers that notify await the store write first, so a failed write sends no message.
 */
using System;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.TestCells;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCell;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCellInExperiment;
using MediatR;
using INotification = SollaRix.Server.Contract.Notification.SignalR.INotification;
using Microsoft.Extensions.Logging;
using TestCellStateEnum = SollaRix.Server.Contract.Notification.SignalR.TestCells.TestCellStateEnum;
using System.Linq;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.TestCells
{
    /// <summary>
    /// The base class receives the subscription, logger and mediator. The reader, writer and
    /// notification context are held here and shared by every handler below.
    /// </summary>
    public class TestCellReadModelBuilder : CatchupReadModelBuilderBase
    {
        /// <summary>
        /// Every lookup uses Single on ResponseId. So exactly one record per aggregate id must
        /// exist before any handler other than the two create handlers runs. With zero or several
        /// matches, Single throws InvalidOperationException and that event's change is not written.
        /// </summary>
        private readonly IReadModelReader<TestCell> _testCellReader;
        /// <summary>
        /// All changes go through UpsertAsync except in the TestCellDeleted handler, which calls
        /// DeleteAsync.
        /// </summary>
        private readonly IReadModelWriter<TestCell> _testCellWriter;
        
        /// <summary>
        /// Only seven handlers send on this context: TestCellCreated, TestCellDeleted,
        /// TestCellStateChanged, TestCellInserted, TestCellRemoved, TestCellToCellGroupAdded and
        /// ReusableTestCellToCellGroupAdded. Every other event updates the store silently.
        /// </summary>
        private readonly INotification _context;

        public TestCellReadModelBuilder(
            ICatchupSubscriptionHandler subscription,
            IMediator mediator,
            IReadModelReader<TestCell> testCellReader,
            IReadModelWriter<TestCell> testCellWriter,
            ILogger<TestCellReadModelBuilder> logger,
            INotification context,
            IAggregatePositionRepository<TestCellReadModelBuilder> position)
            : base(subscription, logger, mediator)
        {
            _testCellReader = testCellReader;
            _testCellWriter = testCellWriter;

            _context = context;

            // Links this builder to its stored position and to ProjectionSettings that pair the
            // TestCellAggregate type with this builder's type.
            Register<TestCellReadModelBuilder>(position,
                new ProjectionSettings(typeof(TestCellAggregate), typeof(TestCellReadModelBuilder)));

            // Events without a registered handler go to this callback. It advances only the
            // record's VersionNumber.
            subscription.NotProcessedCallback = VersionNumberUpdaterAsync;
            //TestCell events
            subscription.RegisterEventHandler<TestCellCreated>(HandleAsync);
            // This handler and the TestCellCreated handler both build a whole new TestCell from
            // the event rather than reading an existing record, so neither depends on a prior
            // lookup succeeding.
            subscription.RegisterEventHandler<TestCellInExperimentCreated>(HandleAsync);
            subscription.RegisterEventHandler<TestCellDeleted>(HandleAsync);
            subscription.RegisterEventHandler<TestCellStateChanged>(HandleAsync);
            subscription.RegisterEventHandler<TestCellTagChanged>(HandleAsync);
            subscription.RegisterEventHandler<TestCellInserted>(HandleAsync);
            subscription.RegisterEventHandler<TestCellRemoved>(HandleAsync);
            subscription.RegisterEventHandler<TestCellDeviceRenamed>(HandleAsync);
            subscription.RegisterEventHandler<TestCellChannelRenamed>(HandleAsync);
            //TestCellInExperiment events
            subscription.RegisterEventHandler<TestCellToCellGroupAdded>(HandleAsync);
            // Each registration binds to the HandleAsync overload whose parameter is the generic
            // event type. Supporting a new event takes both a registration here and a matching
            // overload below.
            subscription.RegisterEventHandler<TestCellFromCellGroupRemoved>(HandleAsync);
            subscription.RegisterEventHandler<TestCellMaterialsAdded>(HandleAsync);
            subscription.RegisterEventHandler<TestCellMaterialsRemoved>(HandleAsync);
            subscription.RegisterEventHandler<TestCellDisassembled>(HandleAsync);
            subscription.RegisterEventHandler<ReusableTestCellToCellGroupAdded>(HandleAsync);
            subscription.RegisterEventHandler<TestCellElectrode1WeightChanged>(HandleAsync);
            subscription.RegisterEventHandler<TestCellElectrode2WeightChanged>(HandleAsync);
            subscription.RegisterEventHandler<TestCellExperimentRenamed>(HandleAsync);
            subscription.RegisterEventHandler<TestCellCellGroupRenamed>(HandleAsync);
            subscription.RegisterEventHandler<TestCellExperimentStarted>(HandleAsync);
            subscription.RegisterEventHandler<TestCellExperimentStopped>(HandleAsync);
            subscription.RegisterEventHandler<TestCellAssigned>(HandleAsync);
            subscription.RegisterEventHandler<TestCellAssignmentRemoved>(HandleAsync);
            subscription.RegisterEventHandler<TestCellLowerPlungerChanged>(HandleAsync);
            subscription.RegisterEventHandler<TestCellElectrolyteChanged>(HandleAsync);
            subscription.RegisterEventHandler<TestCellInsulationSleeveChanged>(HandleAsync);
            subscription.RegisterEventHandler<TestCellSealingRingChanged>(HandleAsync);
            subscription.RegisterEventHandler<TestCellUpperPlungerChanged>(HandleAsync);
            subscription.RegisterEventHandler<TestCellElectrode1Changed>(HandleAsync);
            subscription.RegisterEventHandler<TestCellElectrode2Changed>(HandleAsync);
            subscription.RegisterEventHandler<TestCellElectrolyteVolumeChanged>(HandleAsync);
            subscription.RegisterEventHandler<TestCellCompositionChanged>(HandleAsync);
        }
        
        /// <summary>
        /// Finds the record for the event's aggregate and copies only the event's VersionNumber.
        /// Every other field is left as stored, and the record is upserted. For example, a record
        /// at version 4 receiving an unhandled event with version 5 is stored again with version 5
        /// and no other change.
        /// </summary>
        private Task VersionNumberUpdaterAsync(IAggregateEvent @event)
        {
            // Single throws if no record exists yet for this aggregate id. In that case no version
            // update is written.
            var testCell = _testCellReader.Get().Single(item => item.ResponseId == @event.AggregateId);

            testCell.VersionNumber = @event.VersionNumber;
            return _testCellWriter.UpsertAsync(testCell);
        }
        
        private async Task HandleAsync(TestCellCreated @event)
        {
            // The initial record has no experiment, group or slot: ids are Guid.Empty, names are
            // empty strings, weights and volume are zero and materials are null. The cell starts
            // Removed with all transitions allowed, and HasPatButton comes from the event.
            // The record is written before clients are notified, so a client that reacts to the
            // message can already read it.
            await _testCellWriter.UpsertAsync(new TestCell(
                @event.AggregateId,
                @event.VersionNumber,
                @event.CellTag,
                Guid.Empty,
                Guid.Empty,
                @event.TestCellStateEnum,
                @event.Capabilities,
                @event.TypeName,
                0m,
                0m, 
                0m, 
                string.Empty, 
                string.Empty, 
                null, 
                null, 
                null, 
                null, 
                null,  
                null, 
                null,
                Guid.Empty,
                0,
                false,
                AcceptableTestCellTransitionsEnum.Unknown,
                Guid.Empty,
                Guid.Empty,
                Guid.Empty,
                string.Empty,
                @event.HasPatButton,
                string.Empty,
                string.Empty, InsertedStateEnum.Removed,
                Guid.Empty,
                Guid.Empty)).ConfigureAwait(false);
            
            // The message carries only the id and the initial state. Tag, capabilities, type name
            // and the pat-button flag stay in the stored record.
            await _context
                .NotifyAsync(new TestCellCreatedMessage
                {
                    TestCellId = @event.AggregateId, TestCellStateEnum = @event.TestCellStateEnum
                }).ConfigureAwait(false);
        }
        
        /// <summary>
        /// Unlike TestCellCreated, this fills experiment and cell group ids and names,
        /// ExperimentCellId, both electrode weights, electrolyte volume and all seven materials
        /// from the event. The remaining arguments take the same defaults as TestCellCreated,
        /// except that HasPatButton is passed as false instead of coming from the event. No client
        /// message is sent.
        /// </summary>
        private async Task HandleAsync(TestCellInExperimentCreated @event)
        {
            await _testCellWriter.UpsertAsync(new TestCell(
                @event.AggregateId,
                @event.VersionNumber,
                @event.CellTag,
                @event.ExperimentId,
                @event.CellGroupId,
                @event.TestCellStateEnum,
                @event.Capabilities,
                @event.TypeName,
                @event.Electrode1Weight,
                @event.Electrode2Weight, 
                @event.ElectrolyteVolume, 
                @event.ExperimentName, 
                @event.CellGroupName, 
                @event.Electrode1Material,
                @event.Electrode2Material, 
                @event.ElectrolyteMaterial, 
                @event.InsulationSleeveMaterial, 
                @event.LowerPlungerMaterial,  
                @event.SealingRingMaterial,
                @event.UpperPlungerMaterial,
                @event.ExperimentCellId,
                0,
                false,
                AcceptableTestCellTransitionsEnum.Unknown,
                Guid.Empty,
                Guid.Empty,
                Guid.Empty,
                string.Empty,
                false,
                string.Empty,
                string.Empty,
                InsertedStateEnum.Removed,
                Guid.Empty,
                Guid.Empty)).ConfigureAwait(false);
        }
        
        /// <summary>
        /// Reads the stored record first so DeleteAsync receives that instance. A second
        /// TestCellDeleted for the same id finds no record, so Single throws and neither a delete
        /// nor a message happens.
        /// </summary>
        private async Task HandleAsync(TestCellDeleted @event)
        {
            var testCell = _testCellReader
                .Get()
                .Single(item => item.ResponseId == @event.AggregateId);

            await _testCellWriter.DeleteAsync(testCell).ConfigureAwait(false);

            await _context
                .NotifyAsync(new TestCellDeletedMessage{ TestCellId = @event.AggregateId }).ConfigureAwait(false);
        }

        /// <summary>
        /// State and acceptable transitions are both taken from this one event, so they change
        /// together. The message carries the new state but not the transitions.
        /// </summary>
        private async Task HandleAsync(TestCellStateChanged @event)
        {
            var testCell = _testCellReader
                .Get()
                .Single(item => item.ResponseId == @event.AggregateId);
            // VersionNumber is copied before the other fields, as in every handler that updates a
            // record. All of them are then written together by the single upsert.
            testCell.VersionNumber = @event.VersionNumber;
            testCell.TestCellStateEnum = @event.TestCellStateEnum;
            testCell.AcceptableTestCellTransitions = @event.AcceptableTestCellTransitionsEnum;

            await _testCellWriter.UpsertAsync(testCell).ConfigureAwait(false);

            await _context
                .NotifyAsync(new TestCellStateChangedMessage
                {
                    TestCellId = @event.AggregateId
                    ,TestCellState = @event.TestCellStateEnum
                }).ConfigureAwait(false);
        }

        /// <summary>
        /// Not async: the upsert task is returned directly. An exception from Single is therefore
        /// thrown when the method is called, not stored in a returned task. The same holds for
        /// every non-async handler here.
        /// </summary>
        private Task HandleAsync(TestCellTagChanged @event)
        {
            var testCell = _testCellReader
                .Get()
                .Single(item => item.ResponseId == @event.AggregateId);

            testCell.VersionNumber = @event.VersionNumber;
            testCell.CellTag = @event.CellTag;
            return _testCellWriter.UpsertAsync(testCell);
        }
        
        /// <summary>
        /// Copies the channel and device ids and names, HasPatButton and the inserted state from
        /// the event, storing the event's InsertedStateEnum as given. The message includes the
        /// channel id but not the device id or either name.
        /// </summary>
        private async Task HandleAsync(TestCellInserted @event)
        {
            var testCell = _testCellReader.Get().Single(item => item.ResponseId == @event.AggregateId);

            testCell.VersionNumber = @event.VersionNumber;
            testCell.HasPatButton = @event.HasPatButton;
            testCell.ChannelName = @event.ChannelName;
            testCell.DeviceName = @event.DeviceName;
            testCell.ChannelId = @event.ChannelId;
            testCell.DeviceId = @event.DeviceId;
            testCell.InsertedStateEnum = @event.InsertedStateEnum;
            await _testCellWriter.UpsertAsync(testCell).ConfigureAwait(false);

            await _context.NotifyAsync(new TestCellInsertedMessage
            {
                TestCellId = @event.AggregateId
                , HasPatButton = @event.HasPatButton
                , InsertedStateEnum = @event.InsertedStateEnum
                , ChannelId = @event.ChannelId
            }).ConfigureAwait(false);
        }
        
        /// <summary>
        /// HasPatButton is left as stored. The message carries only the id and the new inserted
        /// state, without channel or device data.
        /// </summary>
        private async Task HandleAsync(TestCellRemoved @event)
        {
            var testCell = _testCellReader.Get().Single(item => item.ResponseId == @event.AggregateId);

            testCell.VersionNumber = @event.VersionNumber;
            // Removal from a slot clears the channel and device ids and names. InsertedStateEnum
            // is taken from the event rather than fixed to Removed.
            testCell.ChannelId = Guid.Empty;
            testCell.DeviceId = Guid.Empty;
            testCell.ChannelName = string.Empty;
            testCell.DeviceName = string.Empty;
            testCell.InsertedStateEnum = @event.InsertedStateEnum;
            await _testCellWriter.UpsertAsync(testCell).ConfigureAwait(false);

            await _context.NotifyAsync(new TestCellRemovedMessage
            {
                TestCellId = @event.AggregateId
                , InsertedStateEnum = @event.InsertedStateEnum
            }).ConfigureAwait(false);
        }
        
        /// <summary>
        /// Only DeviceName changes. It is written even when DeviceId is Guid.Empty, since no slot
        /// check is made.
        /// </summary>
        private Task HandleAsync(TestCellDeviceRenamed @event)
        {
            var testCell = _testCellReader.Get().Single(item => item.ResponseId == @event.AggregateId);
            testCell.VersionNumber = @event.VersionNumber;
            testCell.DeviceName = @event.DeviceName;

            return _testCellWriter.UpsertAsync(testCell);
        }
        
        /// <summary>
        /// Only ChannelName changes. ChannelId and the inserted state stay as stored.
        /// </summary>
        private Task HandleAsync(TestCellChannelRenamed @event)
        {
            var testCell = _testCellReader.Get().Single(item => item.ResponseId == @event.AggregateId);
            testCell.VersionNumber = @event.VersionNumber;
            testCell.ChannelName = @event.ChannelName;

            return _testCellWriter.UpsertAsync(testCell);
        }
        
        /// <summary>
        /// Sets the five experiment-membership fields: ExperimentId, CellGroupId, ExperimentCellId,
        /// ExperimentName and CellGroupName. The ReusableTestCellToCellGroupAdded handler sets the
        /// same fields and sends the same message type, so a client cannot tell the two events
        /// apart from the message.
        /// </summary>
        private async Task HandleAsync(TestCellToCellGroupAdded @event)
        {
            var testCell = _testCellReader.Get().Single(item => item.ResponseId == @event.AggregateId);
            testCell.VersionNumber = @event.VersionNumber;
            testCell.ExperimentId = @event.ExperimentId;
            testCell.CellGroupId = @event.CellGroupId;
            testCell.ExperimentCellId = @event.ExperimentCellId;
            testCell.ExperimentName = @event.ExperimentName;
            testCell.CellGroupName = @event.CellGroupName;
            await _testCellWriter.UpsertAsync(testCell).ConfigureAwait(false);

            await _context.NotifyAsync(new TestCellToCellGroupAddedMessage
            {
                TestCellId = @event.AggregateId
                , ExperimentId = @event.ExperimentId
                , CellGroupId = @event.CellGroupId
            }).ConfigureAwait(false);
        }
        
        /// <summary>
        /// Clears exactly the five fields that TestCellToCellGroupAdded sets. RunningExperimentId,
        /// LastExperimentId, LastExperimentName and materials stay as stored, and no message is
        /// sent.
        /// </summary>
        private Task HandleAsync(TestCellFromCellGroupRemoved @event)
        {
            var testCell = _testCellReader.Get().Single(item => item.ResponseId == @event.AggregateId);
            testCell.VersionNumber = @event.VersionNumber;
            testCell.ExperimentId = Guid.Empty;
            testCell.CellGroupId = Guid.Empty;
            testCell.ExperimentCellId = Guid.Empty;
            testCell.ExperimentName = string.Empty;
            testCell.CellGroupName = string.Empty;

            return _testCellWriter.UpsertAsync(testCell);
        }

        /// <summary>
        /// Overwrites all seven materials and the three quantities from the event in one step. A
        /// material that is null in the event becomes null in the store.
        /// </summary>
        private Task HandleAsync(TestCellMaterialsAdded @event)
        {
            var testCell = _testCellReader.Get().Single(item => item.ResponseId == @event.AggregateId);

            testCell.VersionNumber = @event.VersionNumber;
            testCell.Electrode1Material = @event.Electrode1Material;
            testCell.Electrode2Material = @event.Electrode2Material;
            testCell.ElectrolyteMaterial = @event.ElectrolyteMaterial;
            testCell.UpperPlungerMaterial = @event.UpperPlungerMaterial;
            testCell.LowerPlungerMaterial = @event.LowerPlungerMaterial;
            testCell.InsulationSleeveMaterial = @event.InsulationSleeveMaterial;
            testCell.SealingRingMaterial = @event.SealingRingMaterial;
            testCell.ElectrolyteVolume = @event.ElectrolyteVolume;
            testCell.Electrode1Weight = @event.Electrode1Weight;
            testCell.Electrode2Weight = @event.Electrode2Weight;

            return _testCellWriter.UpsertAsync(testCell);
        }

        /// <summary>
        /// Resets materials and quantities through RemoveMaterials, then upserts. Experiment
        /// membership and slot data are not touched.
        /// </summary>
        private Task HandleAsync(TestCellMaterialsRemoved @event)
        {
            var testCell = _testCellReader.Get().Single(item => item.ResponseId == @event.AggregateId);

            testCell.VersionNumber = @event.VersionNumber;
            RemoveMaterials(testCell);

            return _testCellWriter.UpsertAsync(testCell);
        }

        /// <summary>
        /// Ends reuse: IsReusableCell becomes false and CellBuildId is cleared, along with the five
        /// membership fields. RunningExperimentId, BuildNumber, LastExperimentId,
        /// LastExperimentName and materials stay as stored.
        /// </summary>
        private Task HandleAsync(TestCellDisassembled @event)
        {
            var testCell = _testCellReader.Get().Single(item => item.ResponseId == @event.AggregateId);

            testCell.VersionNumber = @event.VersionNumber;
            testCell.IsReusableCell = false;
            testCell.CellBuildId = Guid.Empty;
            testCell.ExperimentId = Guid.Empty;
            testCell.CellGroupId = Guid.Empty;
            testCell.ExperimentCellId = Guid.Empty;
            testCell.ExperimentName = string.Empty;
            testCell.CellGroupName = string.Empty;

            return _testCellWriter.UpsertAsync(testCell);
        }

        /// <summary>
        /// Identical in effect to the TestCellToCellGroupAdded handler, including its
        /// TestCellToCellGroupAddedMessage. It does not change IsReusableCell or CellBuildId.
        /// </summary>
        private async Task HandleAsync(ReusableTestCellToCellGroupAdded @event)
        {
            var testCell = _testCellReader.Get().Single(item => item.ResponseId == @event.AggregateId);
            testCell.VersionNumber = @event.VersionNumber;
            testCell.ExperimentId = @event.ExperimentId;
            testCell.CellGroupId = @event.CellGroupId;
            testCell.ExperimentCellId = @event.ExperimentCellId;
            testCell.ExperimentName = @event.ExperimentName;
            testCell.CellGroupName = @event.CellGroupName;
            await _testCellWriter.UpsertAsync(testCell).ConfigureAwait(false);

            await _context.NotifyAsync(new TestCellToCellGroupAddedMessage
            {
                TestCellId = @event.AggregateId
                , ExperimentId = @event.ExperimentId
                , CellGroupId = @event.CellGroupId
            }).ConfigureAwait(false);
        }
        
        /// <summary>
        /// Changes only the first electrode's weight. Materials and the other weight are kept.
        /// </summary>
        private Task HandleAsync(TestCellElectrode1WeightChanged @event)
        {
            var testCell = _testCellReader.Get().Single(item => item.ResponseId == @event.AggregateId);
            testCell.VersionNumber = @event.VersionNumber;
            testCell.Electrode1Weight = @event.Weight;
            return _testCellWriter.UpsertAsync(testCell);
        }

        /// <summary>
        /// Changes only the second electrode's weight. Materials and the other weight are kept.
        /// </summary>
        private Task HandleAsync(TestCellElectrode2WeightChanged @event)
        {
            var testCell = _testCellReader.Get().Single(item => item.ResponseId == @event.AggregateId);
            testCell.VersionNumber = @event.VersionNumber;
            testCell.Electrode2Weight = @event.Weight;
            return _testCellWriter.UpsertAsync(testCell);
        }

        /// <summary>
        /// Only the display name changes. It is written even if ExperimentId is Guid.Empty.
        /// </summary>
        private Task HandleAsync(TestCellExperimentRenamed @event)
        {
            var testCell = _testCellReader.Get().Single(item => item.ResponseId == @event.AggregateId);
            testCell.VersionNumber = @event.VersionNumber;
            testCell.ExperimentName = @event.ExperimentName;
            return _testCellWriter.UpsertAsync(testCell);
        }

        /// <summary>
        /// Only the display name changes. CellGroupId stays as stored.
        /// </summary>
        private Task HandleAsync(TestCellCellGroupRenamed @event)
        {
            var testCell = _testCellReader.Get().Single(item => item.ResponseId == @event.AggregateId);
            testCell.VersionNumber = @event.VersionNumber;
            testCell.CellGroupName = @event.CellGroupName;
            return _testCellWriter.UpsertAsync(testCell);
        }

        /// <summary>
        /// Records the run in RunningExperimentId rather than ExperimentId, which keeps its
        /// membership value. It also marks the cell reusable and stores the build number and build
        /// id from the event.
        /// </summary>
        private Task HandleAsync(TestCellExperimentStarted @event)
        {
            var testCell = _testCellReader.Get().Single(item => item.ResponseId == @event.AggregateId);
            testCell.VersionNumber = @event.VersionNumber;
            testCell.BuildNumber = @event.BuildNumber;
            testCell.IsReusableCell = true;
            testCell.CellBuildId = @event.CellBuildId;
            testCell.RunningExperimentId = @event.ExperimentId;

            return _testCellWriter.UpsertAsync(testCell);
        }

        /// <summary>
        /// Moves the current experiment into the Last fields, then clears membership and the
        /// running experiment. ExperimentCellId, BuildNumber, CellBuildId and IsReusableCell are
        /// left as stored.
        /// </summary>
        private Task HandleAsync(TestCellExperimentStopped @event)
        {
            var testCell = _testCellReader.Get().Single(item => item.ResponseId == @event.AggregateId);
            testCell.VersionNumber = @event.VersionNumber;
            // These two copies must come before the clearing below, or the Last fields would
            // receive Guid.Empty and an empty string. For example, ExperimentId X with name "A"
            // gives LastExperimentId X and LastExperimentName "A", then ExperimentId becomes
            // Guid.Empty.
            testCell.LastExperimentId = testCell.ExperimentId;
            testCell.LastExperimentName = testCell.ExperimentName;
            testCell.ExperimentId = Guid.Empty;
            testCell.CellGroupId = Guid.Empty;
            testCell.ExperimentName = string.Empty;
            testCell.CellGroupName = string.Empty;
            testCell.RunningExperimentId = Guid.Empty;

            return _testCellWriter.UpsertAsync(testCell);
        }

        /// <summary>
        /// Assigns a slot from the event, but only for cells without a pat button.
        /// </summary>
        private Task HandleAsync(TestCellAssigned @event)
        {
            var testCell = _testCellReader.Get().Single(item => item.ResponseId == @event.AggregateId);
            // Returns before touching VersionNumber, so nothing is written. A record at version 5
            // receiving this event with version 7 stays at 5. For pat-button cells, slot data is
            // changed by the TestCellInserted and TestCellRemoved handlers.
            if (testCell.HasPatButton)
                return Task.CompletedTask;

            testCell.VersionNumber = @event.VersionNumber;
            testCell.ChannelId = @event.ChannelId;
            testCell.DeviceId = @event.DeviceId;
            testCell.DeviceName = @event.DeviceName;
            testCell.ChannelName = @event.ChannelName;
            // The state is fixed to Inserted here, whereas the TestCellInserted handler stores
            // whatever state its event carries. No message is sent.
            testCell.InsertedStateEnum = InsertedStateEnum.Inserted;
            return _testCellWriter.UpsertAsync(testCell);
        }

        /// <summary>
        /// The mirror of TestCellAssigned with the same pat-button skip. It clears the channel and
        /// device ids and names and fixes the state to Removed, without sending a message.
        /// </summary>
        private Task HandleAsync(TestCellAssignmentRemoved @event)
        {
            var testCell = _testCellReader.Get().Single(item => item.ResponseId == @event.AggregateId);
            if (testCell.HasPatButton)
                return Task.CompletedTask;

            testCell.VersionNumber = @event.VersionNumber;
            testCell.ChannelId = Guid.Empty;
            testCell.DeviceId = Guid.Empty;
            testCell.DeviceName = string.Empty;
            testCell.ChannelName = string.Empty;
            testCell.InsertedStateEnum = InsertedStateEnum.Removed;
            return _testCellWriter.UpsertAsync(testCell);
        }

        /// <summary>
        /// Replaces one material and leaves the other six and all quantities unchanged. The
        /// handlers for the electrolyte, insulation sleeve, sealing ring, upper plunger and both
        /// electrode materials follow the same pattern.
        /// </summary>
        private Task HandleAsync(TestCellLowerPlungerChanged @event)
        {
            var testCell = _testCellReader.Get().Single(item => item.ResponseId == @event.AggregateId);
            testCell.VersionNumber = @event.VersionNumber;
            testCell.LowerPlungerMaterial = @event.Material;
            return _testCellWriter.UpsertAsync(testCell);
        }

        private Task HandleAsync(TestCellElectrolyteChanged @event)
        {
            var testCell = _testCellReader.Get().Single(item => item.ResponseId == @event.AggregateId);
            testCell.VersionNumber = @event.VersionNumber;
            testCell.ElectrolyteMaterial = @event.Material;
            return _testCellWriter.UpsertAsync(testCell);
        }

        private Task HandleAsync(TestCellInsulationSleeveChanged @event)
        {
            var testCell = _testCellReader.Get().Single(item => item.ResponseId == @event.AggregateId);
            testCell.VersionNumber = @event.VersionNumber;
            testCell.InsulationSleeveMaterial = @event.Material;
            return _testCellWriter.UpsertAsync(testCell);
        }

        private Task HandleAsync(TestCellSealingRingChanged @event)
        {
            var testCell = _testCellReader.Get().Single(item => item.ResponseId == @event.AggregateId);
            testCell.VersionNumber = @event.VersionNumber;
            testCell.SealingRingMaterial = @event.Material;
            return _testCellWriter.UpsertAsync(testCell);
        }

        private Task HandleAsync(TestCellUpperPlungerChanged @event)
        {
            var testCell = _testCellReader.Get().Single(item => item.ResponseId == @event.AggregateId);
            testCell.VersionNumber = @event.VersionNumber;
            testCell.UpperPlungerMaterial = @event.Material;
            return _testCellWriter.UpsertAsync(testCell);
        }

        /// <summary>
        /// Only the material changes. Electrode1Weight keeps its value from the weight or materials
        /// events.
        /// </summary>
        private Task HandleAsync(TestCellElectrode1Changed @event)
        {
            var testCell = _testCellReader.Get().Single(item => item.ResponseId == @event.AggregateId);
            testCell.VersionNumber = @event.VersionNumber;
            testCell.Electrode1Material = @event.Material;
            return _testCellWriter.UpsertAsync(testCell);
        }

        private Task HandleAsync(TestCellElectrode2Changed @event)
        {
            var testCell = _testCellReader.Get().Single(item => item.ResponseId == @event.AggregateId);
            testCell.VersionNumber = @event.VersionNumber;
            testCell.Electrode2Material = @event.Material;
            return _testCellWriter.UpsertAsync(testCell);
        }

        /// <summary>
        /// Changes only the electrolyte volume. The electrolyte material is kept.
        /// </summary>
        private Task HandleAsync(TestCellElectrolyteVolumeChanged @event)
        {
            var testCell = _testCellReader.Get().Single(item => item.ResponseId == @event.AggregateId);
            testCell.VersionNumber = @event.VersionNumber;
            testCell.ElectrolyteVolume = @event.ElectrolyteVolume;
            return _testCellWriter.UpsertAsync(testCell);
        }

        /// <summary>
        /// Replaces all seven materials and the electrolyte volume. Unlike TestCellMaterialsAdded,
        /// both electrode weights are left as stored.
        /// </summary>
        private Task HandleAsync(TestCellCompositionChanged @event)
        {
            var testCell = _testCellReader.Get().Single(item => item.ResponseId == @event.AggregateId);
            testCell.VersionNumber = @event.VersionNumber;
            testCell.LowerPlungerMaterial = @event.LowerPlungerMaterial;
            testCell.UpperPlungerMaterial = @event.UpperPlungerMaterial;
            testCell.InsulationSleeveMaterial = @event.InsulationSleeveMaterial;
            testCell.SealingRingMaterial = @event.SealingRingMaterial;
            testCell.Electrode1Material = @event.Electrode1Material;
            testCell.Electrode2Material = @event.Electrode2Material;
            testCell.ElectrolyteMaterial = @event.ElectrolyteMaterial;
            testCell.ElectrolyteVolume = @event.ElectrolyteVolume;
            
            return _testCellWriter.UpsertAsync(testCell);
        }

        /// <summary>
        /// Mutates the given instance in place and does not write it, so the caller must upsert
        /// afterwards. For example, weights of 1.25 and 1.30 and a volume of 0.08 all become 0, and
        /// every material becomes null.
        /// </summary>
        private void RemoveMaterials(TestCell testCell)
        {
            testCell.Electrode1Material = null;
            testCell.Electrode2Material = null;
            testCell.ElectrolyteMaterial = null;
            testCell.UpperPlungerMaterial = null;
            testCell.LowerPlungerMaterial = null;
            testCell.InsulationSleeveMaterial = null;
            testCell.SealingRingMaterial = null;
            testCell.ElectrolyteVolume = 0;
            testCell.Electrode1Weight = 0;
            testCell.Electrode2Weight = 0;
        }
    }
}
