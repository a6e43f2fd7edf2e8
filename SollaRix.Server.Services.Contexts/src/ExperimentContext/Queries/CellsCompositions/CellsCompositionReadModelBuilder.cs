/*
 * Keeps a read model of cell compositions, one row per cell group of an experiment, up to date
 * from experiment definition aggregate events received through a catch-up subscription. The
 * constructor registers the projection and binds each event type to a HandleAsync overload. Each
 * handler loads the rows whose ExperimentId equals the event's AggregateId and gives them the
 * event's version number. It then creates, changes or deletes only the row whose ResponseId equals
 * the event's CellGroupId. All state lives in the store behind the reader and writer; the builder
 * keeps no copy between events.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Connections.Query.TestCellInterface.Capabilities;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellsCompositions;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellGroup;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsComposition;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.CellsCompositions
{
    /// <summary>
    /// Register and WriteVersionNumberAsync come from CatchupReadModelBuilderBase, which also
    /// receives the subscription, logger and mediator.
    /// </summary>
    public class CellsCompositionReadModelBuilder : CatchupReadModelBuilderBase
    {
        /// <summary>
        /// Source of the composition rows; every handler queries Get() and filters it in memory
        /// with LINQ.
        /// </summary>
        private readonly IReadModelReader<CellsComposition> _reader;
        /// <summary>
        /// Sink for every change; rows are written back with UpsertAsync and removed with
        /// DeleteAsync.
        /// </summary>
        private readonly IReadModelWriter<CellsComposition> _writer;

        public CellsCompositionReadModelBuilder(ILogger<CellsCompositionReadModelBuilder> logger,
            IReadModelReader<CellsComposition> reader,
            IReadModelWriter<CellsComposition> writer,
            ICatchupSubscriptionHandler subscription,
            IAggregatePositionRepository<CellsCompositionReadModelBuilder> position, IMediator mediator)
            : base(subscription, logger, mediator)
        {
            _reader = reader;
            _writer = writer;
            // Binds this projection to events of ExperimentDefinitionAggregate, with the position
            // repository typed on this builder.
            Register(position,
                new ProjectionSettings(typeof(ExperimentDefinitionAggregate), typeof(CellsCompositionReadModelBuilder)));

            // Events handed to this callback still pass through the version-number write, so the
            // experiment's rows keep in step with the aggregate.
            subscription.NotProcessedCallback = HandleNotProcessedAsync;

            #region CellGroup events
            // Each registration routes one event type to the HandleAsync overload whose parameter
            // has that type; the overload is chosen at compile time from the generic argument.
            subscription.RegisterEventHandler<CellGroupCreated>(HandleAsync);
            subscription
                .RegisterEventHandler<CellsCompositionElectrode1Changed>(HandleAsync);
            subscription
                .RegisterEventHandler<CellsCompositionElectrode2Changed>(HandleAsync);
            subscription
                .RegisterEventHandler<CellsCompositionElectrolyteChanged>(HandleAsync);
            subscription
                .RegisterEventHandler<CellsCompositionElectrolyteVolumeChanged>(HandleAsync);
            subscription
                .RegisterEventHandler<CellsCompositionInsulationSleeveChanged>(HandleAsync);
            subscription
                .RegisterEventHandler<CellsCompositionLowerPlungerChanged>(HandleAsync);
            subscription
                .RegisterEventHandler<CellsCompositionSealingRingChanged>(HandleAsync);
            subscription
                .RegisterEventHandler<CellsCompositionUpperPlungerChanged>(HandleAsync);

            // Deletion goes through the same per-experiment loop before the matching row is
            // removed.
            subscription.RegisterEventHandler<CellGroupDeleted>(HandleAsync);
            #endregion
            #region Links
            // These events change counts, capabilities or the whole material set instead of a
            // single material slot.
            subscription
                .RegisterEventHandler<ExperimentAvailableTestCellAdded>(HandleAsync);
            subscription
               .RegisterEventHandler<ExperimentAvailableTestCellRemoved>(HandleAsync);
            subscription
                .RegisterEventHandler<CellsCompositionChanged>(HandleAsync);
            subscription
                .RegisterEventHandler<CellGroupCapabilitiesChanged>(HandleAsync);
            #endregion
        }

        /// <summary>
        /// Replaces the volume and all seven material slots of the matching row at once, unlike the
        /// single-field events further down.
        /// </summary>
        private async Task HandleAsync(CellsCompositionChanged @event)
        {
            var items = _reader.Get().Where(item => item.ExperimentId == @event.AggregateId);
            foreach (var item in items)
            {
                // Every row of the experiment gets the event's version, not just the changed one,
                // so after each event all rows for one experiment carry the same aggregate
                // version.
                item.VersionNumber = @event.VersionNumber;

                if (item.ResponseId == @event.CellGroupId)
                {
                    item.ElectrolyteVolume = @event.ElectrolyteVolume;
                    // Each slot is rebuilt by GetCellsMaterial from the event's item, so the row
                    // holds new CellsMaterial objects rather than the event's items.
                    item.Electrode1 = GetCellsMaterial(@event.Electrode1Material);
                    item.Electrode2 = GetCellsMaterial(@event.Electrode2Material);
                    item.Electrolyte = GetCellsMaterial(@event.ElectrolyteMaterial);
                    item.InsulationSleeve = GetCellsMaterial(@event.InsulationSleeveMaterial);
                    item.UpperPlunger = GetCellsMaterial(@event.UpperPlungerMaterial);
                    item.LowerPlunger = GetCellsMaterial(@event.LowerPlungerMaterial);
                    item.SealingRing = GetCellsMaterial(@event.SealingRingMaterial);
                }

                await _writer.UpsertAsync(item).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// First stamps the version on all rows of the experiment, then writes the new capabilities
        /// to the row of the cell group.
        /// </summary>
        private async Task HandleAsync(CellGroupCapabilitiesChanged @event)
        {

            var items = _reader.Get().Where(item => item.ExperimentId == @event.AggregateId);
            foreach (var item in items)
            {
                item.VersionNumber = @event.VersionNumber;
                await _writer.UpsertAsync(item).ConfigureAwait(false);
            }

            // Matches on ResponseId alone, without the ExperimentId filter; Single throws
            // InvalidOperationException if no row, or more than one row, has this ResponseId.
            var cellsComposition =
                _reader.Get().Single(item => item.ResponseId == @event.CellGroupId);
            // The capability collection from the event replaces the previous one outright; nothing
            // is merged.
            cellsComposition.TestCellCapabilities = @event.TestCellCapabilities;
            await _writer.UpsertAsync(cellsComposition).ConfigureAwait(false);

        }

        /// <summary>
        /// Raises the reusable-cell count of the matching row when the added test cell is reusable.
        /// </summary>
        private async Task HandleAsync(ExperimentAvailableTestCellAdded @event)
        {
            var items = _reader.Get().Where(item => item.ExperimentId == @event.AggregateId);
            foreach (var item in items)
            {
                item.VersionNumber = @event.VersionNumber;
                if (item.ResponseId == @event.CellGroupId)
                {
                    // Only reusable cells count: a count of 2 becomes 3 for a reusable cell and
                    // stays 2 for a non-reusable one.
                    item.NumberOfReusableCells += @event.IsReusable ? 1 : 0;
                }
                await _writer.UpsertAsync(item).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Mirror of the add handler; lowers the reusable-cell count of the matching row.
        /// </summary>
        private async Task HandleAsync(ExperimentAvailableTestCellRemoved @event)
        {
            var items = _reader.Get().Where(item => item.ExperimentId == @event.AggregateId);
            foreach (var item in items)
            {
                item.VersionNumber = @event.VersionNumber;
                if (item.ResponseId == @event.CellGroupId)
                {
                    // A reusable cell takes 3 down to 2; a non-reusable cell leaves the count
                    // unchanged.
                    item.NumberOfReusableCells -= @event.IsReusable ? 1 : 0;
                }

                await _writer.UpsertAsync(item).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Stamps the version on every row of the experiment and deletes only the row of the
        /// removed cell group.
        /// </summary>
        private async Task HandleAsync(CellGroupDeleted @event)
        {
            var items = _reader.Get().Where(item => item.ExperimentId == @event.AggregateId);
            foreach (var cellsComposition in items)
            {
                cellsComposition.VersionNumber = @event.VersionNumber;
                // The matching row is also upserted with the new version just before it is
                // deleted, so every row goes through the same write.
                await _writer.UpsertAsync(cellsComposition).ConfigureAwait(false);
                if (cellsComposition.ResponseId == @event.CellGroupId)
                {
                    await _writer.DeleteAsync(cellsComposition).ConfigureAwait(false);
                }
            }

        }

        /// <summary>
        /// Stamps the experiment's existing rows with the new version, then adds a row for the new
        /// cell group at that same version.
        /// </summary>
        private async Task HandleAsync(CellGroupCreated @event)
        {
            var items = _reader.Get().Where(item => item.ExperimentId == @event.AggregateId);
            foreach (var item in items)
            {
                item.VersionNumber = @event.VersionNumber;
                await _writer.UpsertAsync(item).ConfigureAwait(false);
            }
            // The new row has every material slot null, a decimal zero, an integer zero and an
            // empty capability list; the per-field and link events fill these in later.
            var cellsComposition = new CellsComposition(@event.CellGroupId, @event.VersionNumber,
                    @event.AggregateId, null, null, null, null,
                    null, null, null, decimal.Zero, 0, new List<ITestCellCapability>());
            await _writer.UpsertAsync(cellsComposition).ConfigureAwait(false);
        }

        /// <summary>
        /// The single-material handlers below share one pattern: stamp the version on all rows and
        /// put a new CellsMaterial, built from the event's MaterialId and Name, into one slot of
        /// the matching row.
        /// </summary>
        private async Task HandleAsync(CellsCompositionUpperPlungerChanged @event)
        {
            var items = _reader.Get().Where(item => item.ExperimentId == @event.AggregateId);
            foreach (var item in items)
            {
                item.VersionNumber = @event.VersionNumber;
                if (item.ResponseId == @event.CellGroupId)
                {
                    // A new object replaces the previous material; rows for other cell groups keep
                    // theirs.
                    item.UpperPlunger = new CellsMaterial
                    {
                        MaterialId = @event.MaterialId,
                        Name = @event.Name
                    };
                }
                await _writer.UpsertAsync(item).ConfigureAwait(false);
            }
        }

        private async Task HandleAsync(CellsCompositionSealingRingChanged @event)
        {
            var items = _reader.Get().Where(item => item.ExperimentId == @event.AggregateId);
            foreach (var item in items)
            {
                item.VersionNumber = @event.VersionNumber;
                if (item.ResponseId == @event.CellGroupId)
                {
                    // Same pattern for the sealing ring slot.
                    item.SealingRing = new CellsMaterial
                    {
                        MaterialId = @event.MaterialId,
                        Name = @event.Name
                    };
                }

                await _writer.UpsertAsync(item).ConfigureAwait(false);
            }
        }

        private async Task HandleAsync(CellsCompositionLowerPlungerChanged @event)
        {
            var items = _reader.Get().Where(item => item.ExperimentId == @event.AggregateId);
            foreach (var item in items)
            {
                item.VersionNumber = @event.VersionNumber;
                if (item.ResponseId == @event.CellGroupId)
                {
                    // Same pattern for the lower plunger slot.
                    item.LowerPlunger = new CellsMaterial
                    {
                        MaterialId = @event.MaterialId,
                        Name = @event.Name
                    };
                }

                await _writer.UpsertAsync(item).ConfigureAwait(false);
            }
        }

        private async Task HandleAsync(CellsCompositionInsulationSleeveChanged @event)
        {
            var items = _reader.Get().Where(item => item.ExperimentId == @event.AggregateId);
            foreach (var item in items)
            {
                item.VersionNumber = @event.VersionNumber;
                if (item.ResponseId == @event.CellGroupId)
                {
                    // Same pattern for the insulation sleeve slot.
                    item.InsulationSleeve = new CellsMaterial
                    {
                        MaterialId = @event.MaterialId,
                        Name = @event.Name
                    };
                }

                await _writer.UpsertAsync(item).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Only the volume changes here; no CellsMaterial is built.
        /// </summary>
        private async Task HandleAsync(CellsCompositionElectrolyteVolumeChanged @event)
        {
            var items = _reader.Get().Where(item => item.ExperimentId == @event.AggregateId);
            foreach (var item in items)
            {
                item.VersionNumber = @event.VersionNumber;
                if (item.ResponseId == @event.CellGroupId)
                {
                    // The value is copied as it is, with no range check in this handler.
                    item.ElectrolyteVolume = @event.ElectrolyteVolume;
                }

                await _writer.UpsertAsync(item).ConfigureAwait(false);
            }
        }

        private async Task HandleAsync(CellsCompositionElectrolyteChanged @event)
        {
            var items = _reader.Get().Where(item => item.ExperimentId == @event.AggregateId);
            foreach (var item in items)
            {
                item.VersionNumber = @event.VersionNumber;
                if (item.ResponseId == @event.CellGroupId)
                {
                    // Same pattern for the electrolyte slot.
                    item.Electrolyte = new CellsMaterial
                    {
                        MaterialId = @event.MaterialId,
                        Name = @event.Name
                    };
                }

                await _writer.UpsertAsync(item).ConfigureAwait(false);
            }
        }

        private async Task HandleAsync(CellsCompositionElectrode2Changed @event)
        {
            var items = _reader.Get().Where(item => item.ExperimentId == @event.AggregateId);
            foreach (var item in items)
            {
                item.VersionNumber = @event.VersionNumber;
                if (item.ResponseId == @event.CellGroupId)
                {
                    // Same pattern for the second electrode slot.
                    item.Electrode2 = new CellsMaterial
                    {
                        MaterialId = @event.MaterialId,
                        Name = @event.Name
                    };
                }

                await _writer.UpsertAsync(item).ConfigureAwait(false);
            }
        }

        private async Task HandleAsync(CellsCompositionElectrode1Changed @event)
        {
            var items = _reader.Get().Where(item => item.ExperimentId == @event.AggregateId);
            foreach (var item in items)
            {
                item.VersionNumber = @event.VersionNumber;
                if (item.ResponseId == @event.CellGroupId)
                {
                    // Same pattern for the first electrode slot.
                    item.Electrode1 = new CellsMaterial
                    {
                        MaterialId = @event.MaterialId,
                        Name = @event.Name
                    };
                }

                await _writer.UpsertAsync(item).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Copies MaterialId and Name from a CellsCompositionItem into a new CellsMaterial; a null
        /// item throws NullReferenceException, so CellsCompositionChanged has to carry all seven
        /// materials.
        /// </summary>
        private CellsMaterial GetCellsMaterial(CellsCompositionItem item)
        {
            return new CellsMaterial()
            {
                MaterialId = item.MaterialId,
                Name = item.Name
            };
        }


        #region Private functions
        
        /// <summary>
        /// Passes the event, the reader, the writer and a filter for rows of the event's experiment
        /// to the base class's WriteVersionNumberAsync.
        /// </summary>
        private Task HandleNotProcessedAsync(SollaRix.Server.Contract.Infrastructure.Commands.IAggregateEvent x)
        {
            return WriteVersionNumberAsync(x, _reader,
                _writer, item => item.ExperimentId == x.AggregateId);
        }

        #endregion
    }
}
