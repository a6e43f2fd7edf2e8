/*
 * Projects events from the experiment definition aggregate into two read models: an experiment
 * entry per experiment, holding its id and name, and an acquisition list per cell group. Each
 * acquisition list holds the experiment's id and name, the group name, a cell count, cells with
 * electrode weights and tags, and typed components that carry a match code and a description.
 * Experiment events maintain the experiment entries. A new cell group copies its experiment's id
 * and name from that entry, so an experiment's creation must be projected before any of its
 * groups. Cell and composition events find the list by cell group id, change it, stamp it with the
 * event's version number and upsert it, and composition events fill components from the material
 * read models.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.AcquisitionLists;

using System.Reactive.Linq;
using Contract.Contexts.ExperimentContext.Queries.AcquisitionLists;
using Contract.Contexts.ExperimentContext.Queries.AcquisitionLists.Components;
using Contract.Infrastructure.Commands;
using Contract.Infrastructure.Queries;
using Contract.Infrastructure.Subscriptions;
using Aggregates.ExperimentDefinitions;
using Aggregates.ExperimentDefinitions.Aggregate;
using Aggregates.ExperimentDefinitions.Events;
using Aggregates.ExperimentDefinitions.Events.CellGroup;
using Aggregates.ExperimentDefinitions.Events.Experiment;
using MediatR;
using MaterialContext.Queries.Electrodes;
using MaterialContext.Queries.Electrolytes;
using MaterialContext.Queries.InsulationSleeves;
using MaterialContext.Queries.LowerPlungers;
using MaterialContext.Queries.SealingRings;
using MaterialContext.Queries.UpperPlungers;
using Aggregates.ExperimentDefinitions.Events.CellsAssembly;
using Aggregates.ExperimentDefinitions.Events.CellsComposition;
using Microsoft.Extensions.Logging;

/// <summary>
/// Handlers that find their target with Single throw when no entry or more than one entry matches.
/// An event that refers to an unknown cell group, cell, experiment or material therefore fails
/// instead of being skipped.
/// </summary>
internal class AcquisitionListReadModelBuilder : CatchupReadModelBuilderBase
{
    /// <summary>
    /// Experiment entries are matched by ResponseId against the experiment aggregate id. They are
    /// read when a cell group is created and are updated on rename and delete.
    /// </summary>
    private readonly IReadModelReader<AcquisitionListExperiments> _acquisitionListExperimentsReader;
    private readonly IReadModelWriter<AcquisitionListExperiments> _acquisitionListExperimentsWriter;
    /// <summary>
    /// Acquisition lists are found by ResponseId for single cell group events and by ExperimentId
    /// for experiment-wide renames.
    /// </summary>
    private readonly IReadModelReader<AcquisitionList> _acquisitionListReader;
    private readonly IReadModelWriter<AcquisitionList> _acquisitionListWriter;
    /// <summary>
    /// The material read models are only read. Each lookup matches the event's material id against
    /// ResponseId and copies Matchcode and Description into a component.
    /// </summary>
    private readonly IReadModelReader<SollaRix.Server.Services.Contexts.MaterialContext.Queries.Electrodes.Electrode> _electrodeReader;
    private readonly IReadModelReader<SollaRix.Server.Services.Contexts.MaterialContext.Queries.Electrolytes.Electrolyte> _electrolyteReader;
    private readonly IReadModelReader<SollaRix.Server.Services.Contexts.MaterialContext.Queries.InsulationSleeves.InsulationSleeve> _insulationSleeveReader;
    private readonly IReadModelReader<SollaRix.Server.Services.Contexts.MaterialContext.Queries.LowerPlungers.LowerPlunger> _lowerPlungerReader;
    private readonly IReadModelReader<SollaRix.Server.Services.Contexts.MaterialContext.Queries.SealingRings.SealingRing> _sealingRingReader;
    private readonly IReadModelReader<SollaRix.Server.Services.Contexts.MaterialContext.Queries.UpperPlungers.UpperPlunger> _upperPlungerReader;

    public AcquisitionListReadModelBuilder(ILogger<AcquisitionListReadModelBuilder> logger,
        IReadModelReader<SollaRix.Server.Services.Contexts.MaterialContext.Queries.SealingRings.SealingRing> sealingRingReader,
        IReadModelReader<SollaRix.Server.Services.Contexts.MaterialContext.Queries.UpperPlungers.UpperPlunger> upperPlungerReader,
        IReadModelReader<SollaRix.Server.Services.Contexts.MaterialContext.Queries.Electrodes.Electrode> electrodeReader,
        IReadModelReader<SollaRix.Server.Services.Contexts.MaterialContext.Queries.InsulationSleeves.InsulationSleeve> insulationSleeveReader,
        IReadModelReader<SollaRix.Server.Services.Contexts.MaterialContext.Queries.Electrolytes.Electrolyte> electrolyteReader,
        IReadModelReader<SollaRix.Server.Services.Contexts.MaterialContext.Queries.LowerPlungers.LowerPlunger> lowerPlungerReader,
        IReadModelWriter<AcquisitionList> acquisitionListWriter,
        IReadModelReader<AcquisitionList> acquisitionListReader,
        IReadModelWriter<AcquisitionListExperiments> acquisitionListExperimentsWriter,
        IReadModelReader<AcquisitionListExperiments> acquisitionListExperimentsReader,
        ICatchupSubscriptionHandler subscription,
        IAggregatePositionRepository<AcquisitionListReadModelBuilder> position,
        IMediator mediator)
        : base(subscription, logger, mediator)
    {
        this._sealingRingReader = sealingRingReader;
        this._upperPlungerReader = upperPlungerReader;
        this._electrodeReader = electrodeReader;
        this._insulationSleeveReader = insulationSleeveReader;
        this._electrolyteReader = electrolyteReader;
        this._lowerPlungerReader = lowerPlungerReader;
        this._acquisitionListWriter = acquisitionListWriter;
        this._acquisitionListReader = acquisitionListReader;
        this._acquisitionListExperimentsWriter = acquisitionListExperimentsWriter;
        this._acquisitionListExperimentsReader = acquisitionListExperimentsReader;
        // Hands the stored position to the base class, with settings that name
        // ExperimentDefinitionAggregate as the event source and this builder as the projection.
        this.Register(
            position,
            new ProjectionSettings(typeof(ExperimentDefinitionAggregate), typeof(AcquisitionListReadModelBuilder)));

        // The subscription invokes this callback for events with no registered handler. It still
        // advances VersionNumber on the matching AcquisitionList. The match is by aggregate id, so
        // a list is found where its ExperimentId equals that id.
        subscription.NotProcessedCallback = async x =>
        {
            await base.WriteVersionNumberAsync<AcquisitionList>(x,
                    this._acquisitionListReader,
                    this._acquisitionListWriter,
                    item => item.ExperimentId == x.AggregateId)
                .ConfigureAwait(false);
        };

        // Each registration binds the HandleAsync overload whose parameter type matches the type
        // argument. Event types registered here go to these handlers rather than to the
        // not-processed callback above.
        subscription.RegisterEventHandler<ExperimentCreated>(this.HandleAsync);
        subscription.RegisterEventHandler<ExperimentRenamed>(this.HandleAsync);
        subscription.RegisterEventHandler<ExperimentDeleted>(this.HandleAsync);
        subscription.RegisterEventHandler<CellGroupDeleted>(this.HandleAsync);
        subscription.RegisterEventHandler<CellGroupCreated>(this.HandleAsync);
        subscription.RegisterEventHandler<CellGroupRenamed>(this.HandleAsync);
        subscription.RegisterEventHandler<CellGroupNumberOfCellsAdded>(this.HandleAsync);
        subscription.RegisterEventHandler<CellGroupNumberOfCellsRemoved>(this.HandleAsync);

        // Each composition event sets one component, except CellsCompositionChanged, which sets
        // all seven from a single event.
        subscription.RegisterEventHandler<CellsCompositionUpperPlungerChanged>(this.HandleAsync);
        subscription.RegisterEventHandler<CellsCompositionSealingRingChanged>(this.HandleAsync);
        subscription.RegisterEventHandler<CellsCompositionLowerPlungerChanged>(this.HandleAsync);
        subscription.RegisterEventHandler<CellsCompositionElectrode1Changed>(this.HandleAsync);
        subscription.RegisterEventHandler<CellsCompositionElectrode2Changed>(this.HandleAsync);
        subscription.RegisterEventHandler<CellsCompositionElectrolyteChanged>(this.HandleAsync);
        subscription.RegisterEventHandler<CellsCompositionInsulationSleeveChanged>(this.HandleAsync);
        subscription.RegisterEventHandler<CellsCompositionChanged>(this.HandleAsync);

        // These per-cell events change entries in AcquisitionCells, matched by ExperimentCellId
        // within the list of the event's cell group.
        subscription.RegisterEventHandler<CellElectrodeWeightChanged>(this.HandleAsync);
        subscription.RegisterEventHandler<CellAdded>(this.HandleAsync);
        subscription.RegisterEventHandler<CellDeleted>(this.HandleAsync);
        subscription.RegisterEventHandler<ExperimentTestCellToCellGroupAdded>(this.HandleAsync);
    }

    /// <summary>
    /// Shared by all composition handlers: it reads the cell group's list again, stamps it with the
    /// event's version and upserts it. The list holds at most one component of each type, because
    /// SingleOrDefault throws on a second. A missing component is created and appended, while an
    /// existing one has its match code and description overwritten, so replaying a change leaves
    /// one component with the latest values.
    /// </summary>
    private Task SetCellsCompositionAsync<TComponent>(ICellGroupId iCellGroupId, string matchCode, string description)
        where TComponent : IAcquisitionListComponent, new()
    {
        var acquisitionList =
            this._acquisitionListReader.Get().Single(item => item.ResponseId == iCellGroupId.CellGroupId);
        acquisitionList.VersionNumber = iCellGroupId.VersionNumber;
        var component = acquisitionList.Components.OfType<TComponent>().SingleOrDefault();
        if (component == null)
        {
            component = new TComponent();
            acquisitionList.Components.Add(component);
        }
        
        component.MatchCode = matchCode;
        component.Description = description;
        
        return this._acquisitionListWriter.UpsertAsync(acquisitionList);
    }

    /// <summary>
    /// Sets the tag of an existing cell. CellAdded must already have added that cell to the same
    /// group, or Single throws.
    /// </summary>
    private Task HandleAsync(ExperimentTestCellToCellGroupAdded @event)
    {
        var acquisitionList = this._acquisitionListReader.Get().Single(item => item.ResponseId == @event.CellGroupId);
        acquisitionList.VersionNumber = @event.VersionNumber;
        acquisitionList.AcquisitionCells.Single(item => item.ExperimentCellId == @event.ExperimentCellId).CellTag = @event.CellTag;
        return this._acquisitionListWriter.UpsertAsync(acquisitionList);
    }

    /// <summary>
    /// Appends a cell with both weights from the event and no tag. Electrode1Weight becomes the
    /// upper weight and Electrode2Weight the lower, which matches the pairing used by the weight
    /// and component handlers.
    /// </summary>
    private Task HandleAsync(CellAdded @event)
    {
        var acquisitionList = this._acquisitionListReader.Get().Single(item => item.ResponseId == @event.CellGroupId);
        acquisitionList.VersionNumber = @event.VersionNumber;
        acquisitionList.AcquisitionCells.Add(new AcquisitionCell
        {
            ExperimentCellId = @event.ExperimentCellId,
            UpperElectrodeWeight = @event.Electrode1Weight,
            LowerElectrodeWeight = @event.Electrode2Weight
        });

        return this._acquisitionListWriter.UpsertAsync(acquisitionList);
    }

    /// <summary>
    /// Removes exactly one cell. Single throws if the id is absent or appears twice, so a second
    /// delete of the same cell fails before anything is written.
    /// </summary>
    private Task HandleAsync(CellDeleted @event)
    {
        var acquisitionList = this._acquisitionListReader.Get().Single(item => item.ResponseId == @event.CellGroupId);
        acquisitionList.VersionNumber = @event.VersionNumber;
        var acquisitionCell =
            acquisitionList.AcquisitionCells.Single(item => item.ExperimentCellId == @event.ExperimentCellId);
        acquisitionList.AcquisitionCells.Remove(acquisitionCell);
        return this._acquisitionListWriter.UpsertAsync(acquisitionList);
    }

    /// <summary>
    /// Updates one weight of one cell, chosen by the event's Electrode value.
    /// </summary>
    private Task HandleAsync(CellElectrodeWeightChanged @event)
    {
        var acquisitionList = this._acquisitionListReader.Get().Single(item => item.ResponseId == @event.CellGroupId);
        acquisitionList.VersionNumber = @event.VersionNumber;
        var acquisitionCell =
            acquisitionList.AcquisitionCells.Single(item => item.ExperimentCellId == @event.ExperimentCellId);
        // Electrode1 maps to the upper weight and Electrode2 to the lower one.
        switch (@event.Electrode)
        {
            case ElectrodeTypeEnum.Electrode1:
                acquisitionCell.UpperElectrodeWeight = @event.Weight;
                break;
            case ElectrodeTypeEnum.Electrode2:
                acquisitionCell.LowerElectrodeWeight = @event.Weight;
                break;
            // Any other enum value throws before the upsert, so the list is not written for it.
            default:
                throw new ArgumentOutOfRangeException();
        }

        return this._acquisitionListWriter.UpsertAsync(acquisitionList);
    }

    /// <summary>
    /// Applies a full composition from one event. All seven material lookups run before the first
    /// write, so an unknown material id makes Single throw before any component changes. The seven
    /// updates then run one after another, and each reads and upserts the list separately. Both
    /// electrodes come from the same electrode read model: electrode 1 is stored as the upper
    /// electrode component and electrode 2 as the lower.
    /// </summary>
    private async Task HandleAsync(CellsCompositionChanged @event)
    {
        var insulationSleeve = this._insulationSleeveReader.Get()
            .Single(item => item.ResponseId == @event.InsulationSleeveMaterial.MaterialId);
        var upperPlunger =
            this._upperPlungerReader.Get().Single(item => item.ResponseId == @event.UpperPlungerMaterial.MaterialId);
        var lowerPlunger =
            this._lowerPlungerReader.Get().Single(item => item.ResponseId == @event.LowerPlungerMaterial.MaterialId);
        var electrode1 = this._electrodeReader.Get().Single(item => item.ResponseId == @event.Electrode1Material.MaterialId);
        var electrode2 = this._electrodeReader.Get().Single(item => item.ResponseId == @event.Electrode2Material.MaterialId);
        var sealingRing =
            this._sealingRingReader.Get().Single(item => item.ResponseId == @event.SealingRingMaterial.MaterialId);
        var electrolyte =
            this._electrolyteReader.Get().Single(item => item.ResponseId == @event.ElectrolyteMaterial.MaterialId);

        await this.SetCellsCompositionAsync<InsulationSleeveComponent>(@event, insulationSleeve.Matchcode,
                insulationSleeve.Description)
            .ConfigureAwait(false);
        await this.SetCellsCompositionAsync<UpperPlungerComponent>(@event, upperPlunger.Matchcode,
                upperPlunger.Description)
            .ConfigureAwait(false);
        await this.SetCellsCompositionAsync<LowerPlungerComponent>(@event, lowerPlunger.Matchcode,
                lowerPlunger.Description)
            .ConfigureAwait(false);
        await this.SetCellsCompositionAsync<UpperElectrodeComponent>(@event, electrode1.Matchcode,
                electrode1.Description)
            .ConfigureAwait(false);
        await this.SetCellsCompositionAsync<LowerElectrodeComponent>(@event, electrode2.Matchcode,
                electrode2.Description)
            .ConfigureAwait(false);
        await this.SetCellsCompositionAsync<SealingRingComponent>(@event, sealingRing.Matchcode, sealingRing.Description)
            .ConfigureAwait(false);
        await this.SetCellsCompositionAsync<ElectrolyteComponent>(@event, electrolyte.Matchcode, electrolyte.Description)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// The single-component handlers below share one shape. Each looks up the material by the
    /// event's MaterialId, then passes its match code and description to SetCellsCompositionAsync
    /// with the matching component type.
    /// </summary>
    private Task HandleAsync(CellsCompositionInsulationSleeveChanged @event)
    {
        var insulationSleeve =
            this._insulationSleeveReader.Get().Single(item => item.ResponseId == @event.MaterialId);
        return this.SetCellsCompositionAsync<InsulationSleeveComponent>(@event, insulationSleeve.Matchcode,
            insulationSleeve.Description);
    }

    private Task HandleAsync(CellsCompositionElectrolyteChanged @event)
    {
        var electrolyte =
            this._electrolyteReader.Get().Single(item => item.ResponseId == @event.MaterialId);
        return this.SetCellsCompositionAsync<ElectrolyteComponent>(@event, electrolyte.Matchcode,
            electrolyte.Description);
    }

    /// <summary>
    /// Electrode 2 is stored as the lower electrode component.
    /// </summary>
    private Task HandleAsync(CellsCompositionElectrode2Changed @event)
    {
        var electrode =
            this._electrodeReader.Get().Single(item => item.ResponseId == @event.MaterialId);
        return this.SetCellsCompositionAsync<LowerElectrodeComponent>(@event, electrode.Matchcode,
            electrode.Description);
    }

    /// <summary>
    /// Electrode 1 is stored as the upper electrode component.
    /// </summary>
    private Task HandleAsync(CellsCompositionElectrode1Changed @event)
    {
        var electrode = this._electrodeReader.Get().Single(item => item.ResponseId == @event.MaterialId);
        return this.SetCellsCompositionAsync<UpperElectrodeComponent>(@event, electrode.Matchcode, electrode.Description);
    }

    private Task HandleAsync(CellsCompositionLowerPlungerChanged @event)
    {
        var lowerPlunger =
            this._lowerPlungerReader.Get().Single(item => item.ResponseId == @event.MaterialId);
        return this.SetCellsCompositionAsync<LowerPlungerComponent>(@event, lowerPlunger.Matchcode,
            lowerPlunger.Description);
    }

    private Task HandleAsync(CellsCompositionSealingRingChanged @event)
    {
        var sealingRing =
            this._sealingRingReader.Get().Single(item => item.ResponseId == @event.MaterialId);
        return this.SetCellsCompositionAsync<SealingRingComponent>(@event, sealingRing.Matchcode, sealingRing.Description);
    }

    private Task HandleAsync(CellsCompositionUpperPlungerChanged @event)
    {
        var upperPlunger =
            this._upperPlungerReader.Get().Single(item => item.ResponseId == @event.MaterialId);
        return this.SetCellsCompositionAsync<UpperPlungerComponent>(@event, upperPlunger.Matchcode,
            upperPlunger.Description);
    }

    /// <summary>
    /// Subtracts the event's count from NumberOfCells as given; for example, 5 minus 2 gives 3.
    /// This count is kept apart from AcquisitionCells and is not derived from it.
    /// </summary>
    private Task HandleAsync(CellGroupNumberOfCellsRemoved @event)
    {
        var acquisitionList = this._acquisitionListReader.Get().Single(item => item.ResponseId == @event.CellGroupId);
        acquisitionList.VersionNumber = @event.VersionNumber;
        acquisitionList.NumberOfCells -= @event.NumberOfCells;
        return this._acquisitionListWriter.UpsertAsync(acquisitionList);
    }

    /// <summary>
    /// Adds the event's count to NumberOfCells; for example, 4 plus 3 gives 7.
    /// </summary>
    private Task HandleAsync(CellGroupNumberOfCellsAdded @event)
    {
        var acquisitionList = this._acquisitionListReader.Get().Single(item => item.ResponseId == @event.CellGroupId);
        acquisitionList.VersionNumber = @event.VersionNumber;
        acquisitionList.NumberOfCells += @event.NumberOfCells;
        return this._acquisitionListWriter.UpsertAsync(acquisitionList);
    }

    /// <summary>
    /// Replaces only the group name; ExperimentRenamed changes the experiment name.
    /// </summary>
    private Task HandleAsync(CellGroupRenamed @event)
    {
        var acquisitionList = this._acquisitionListReader.Get().Single(item => item.ResponseId == @event.CellGroupId);
        acquisitionList.VersionNumber = @event.VersionNumber;
        acquisitionList.CellGroupName = @event.Name;
        return this._acquisitionListWriter.UpsertAsync(acquisitionList);
    }

    /// <summary>
    /// Creates the list for a new cell group. The experiment entry for the event's aggregate must
    /// exist, which means ExperimentCreated must have been handled first. Its ExperimentId and
    /// ExperimentName are copied into the list, and later handlers find the list by ResponseId
    /// equal to CellGroupId.
    /// </summary>
    private Task HandleAsync(CellGroupCreated @event)
    {
        var experiment =
            this._acquisitionListExperimentsReader.Get()
                .Single(item => item.ResponseId == @event.AggregateId);

        var acquisitionList = new AcquisitionList(@event.CellGroupId, @event.VersionNumber,
            experiment.ExperimentId, experiment.ExperimentName);

        // Every new list starts with these two fixed components, a lid and a base. No handler here
        // changes them, while the composition events add or overwrite the other component types.
        acquisitionList.Components.Add(new CellLidComponent
        {
            Description = "Screw cap (PAT), complete",
            MatchCode = "ECC1-00-0236-B",
        });
        acquisitionList.Components.Add(new CellBaseComponent
        {
            Description = " Cell base (PAT-Cell), assy",
            MatchCode = "ECC1-00-00260-A",
        });

        return this._acquisitionListWriter.UpsertAsync(acquisitionList);
    }

    /// <summary>
    /// Copies the new name to every acquisition list of the experiment and to its experiment
    /// entries. Zero matches in either set is not an error.
    /// </summary>
    private async Task HandleAsync(ExperimentRenamed @event)
    {
        // Where is deferred, so each query runs only when its loop enumerates it.
        var acquisitionLists = this._acquisitionListReader.Get().Where(item => item.ExperimentId == @event.AggregateId);

        var acquisitionListExperiments = this._acquisitionListExperimentsReader.Get()
            .Where(item => item.ResponseId == @event.AggregateId);

        // Each list is written with its own awaited upsert, one after another, and stamped with
        // the rename's version.
        foreach (var acquisitionList in acquisitionLists)
        {
            acquisitionList.VersionNumber = @event.VersionNumber;
            acquisitionList.ExperimentName = @event.Name;
            await this._acquisitionListWriter.UpsertAsync(acquisitionList).ConfigureAwait(false);
        }
        
        foreach (var acquisitionListExperiment in acquisitionListExperiments)
        {
            acquisitionListExperiment.VersionNumber = @event.VersionNumber;
            acquisitionListExperiment.ExperimentName = @event.Name;
            await this._acquisitionListExperimentsWriter.UpsertAsync(acquisitionListExperiment).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Stores the entry that CellGroupCreated later looks up. The aggregate id is passed twice; the
    /// entry is found by ResponseId and supplies ExperimentId to new lists.
    /// </summary>
    private Task HandleAsync(ExperimentCreated @event)
    {
        return this._acquisitionListExperimentsWriter.UpsertAsync(new AcquisitionListExperiments(@event.AggregateId,
            @event.VersionNumber, @event.AggregateId,
            @event.Name));
    }

    /// <summary>
    /// Deletes the cell group's list. Because this uses Where, a missing list does nothing, unlike
    /// the Single lookups in the other cell group handlers.
    /// </summary>
    private async Task HandleAsync(CellGroupDeleted @event)
    {
        var removeAcquisitionLists = this._acquisitionListReader.Get()
            .Where(item => item.ResponseId == @event.CellGroupId);

        foreach (var acquisitionList in removeAcquisitionLists)
        {
            await this._acquisitionListWriter.DeleteAsync(acquisitionList).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Deletes the experiment entries whose ResponseId equals the aggregate id. As with
    /// CellGroupDeleted, no match does nothing.
    /// </summary>
    private async Task HandleAsync(ExperimentDeleted @event)
    {
        var removeAcquisitionListExperiments = this._acquisitionListExperimentsReader.Get()
            .Where(item => item.ResponseId == @event.AggregateId);

        foreach (var acquisitionListExperiment in removeAcquisitionListExperiments)
        {
            await this._acquisitionListExperimentsWriter.DeleteAsync(acquisitionListExperiment).ConfigureAwait(false);
        }
    }
}
