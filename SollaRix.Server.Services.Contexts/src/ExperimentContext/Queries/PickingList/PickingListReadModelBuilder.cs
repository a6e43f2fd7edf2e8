/*
 * Keeps the picking lists in step with the experiment definition event stream: each handler reads
 * the affected model, changes it and upserts it with the event's version. Material events turn a
 * material id into match code, description and picture through the material read models, and
 * Component and Set apply these to the list, keeping one component per type. UpdateAsync is the
 * shared path for cell group changes and recomputes every component's amount after each change.
 * The experiments entry must exist before CellGroupCreated arrives, and a picking list must exist
 * before any later event for its cell group.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.PickingList;

using Contract.Contexts.ExperimentContext.Queries.PickingList;
using Contract.Contexts.ExperimentContext.Queries.PickingList.Components;
using Contract.Infrastructure.Queries;
using Contract.Infrastructure.Subscriptions;
using Aggregates.ExperimentDefinitions.Aggregate;
using Aggregates.ExperimentDefinitions.Events;
using Aggregates.ExperimentDefinitions.Events.CellGroup;
using Aggregates.ExperimentDefinitions.Events.CellsComposition;
using Aggregates.ExperimentDefinitions.Events.Experiment;
using MediatR;
using Microsoft.Extensions.Logging;
using Electrode = MaterialContext.Queries.Electrodes.Electrode;
using Electrolyte = MaterialContext.Queries.Electrolytes.Electrolyte;
using InsulationSleeve = MaterialContext.Queries.InsulationSleeves.InsulationSleeve;
using LowerPlunger = MaterialContext.Queries.LowerPlungers.LowerPlunger;
using SealingRing = MaterialContext.Queries.SealingRings.SealingRing;
using UpperPlunger = MaterialContext.Queries.UpperPlungers.UpperPlunger;

/// <summary>
/// Builds the picking-list read models (what is fetched from stock to build a cell group) from
/// ExperimentDefinitionAggregate events, as AcquisitionListReadModelBuilder builds the acquisition
/// list: one PickingList per cell group (ResponseId = cell group id, read by the PickingList page)
/// and one PickingListExperiments entry per experiment, from which a new cell group copies the
/// experiment's id and name. Each component's amount is the number of cells, the electrolyte's
/// the volume per cell times the number of cells.
/// </summary>
internal class PickingListReadModelBuilder : CatchupReadModelBuilderBase
{
    /// <summary>
    /// Per-experiment entries, read when a cell group is created and kept current by the experiment
    /// created, renamed and deleted events.
    /// </summary>
    private readonly IReadModelReader<PickingListExperiments> _experimentsReader;
    private readonly IReadModelWriter<PickingListExperiments> _experimentsWriter;
    /// <summary>
    /// Picking lists are keyed by cell group id through ResponseId; the same reader is also queried
    /// by ExperimentId on renames and for events without a handler.
    /// </summary>
    private readonly IReadModelReader<PickingList> _pickingListReader;
    private readonly IReadModelWriter<PickingList> _pickingListWriter;
    /// <summary>
    /// Material read models, queried only to copy a material's match code, description and picture
    /// into a component.
    /// </summary>
    private readonly IReadModelReader<Electrode> _electrodeReader;
    private readonly IReadModelReader<Electrolyte> _electrolyteReader;
    private readonly IReadModelReader<InsulationSleeve> _insulationSleeveReader;
    private readonly IReadModelReader<LowerPlunger> _lowerPlungerReader;
    private readonly IReadModelReader<SealingRing> _sealingRingReader;
    private readonly IReadModelReader<UpperPlunger> _upperPlungerReader;

    public PickingListReadModelBuilder(ILogger<PickingListReadModelBuilder> logger,
        IReadModelReader<SealingRing> sealingRingReader,
        IReadModelReader<UpperPlunger> upperPlungerReader,
        IReadModelReader<Electrode> electrodeReader,
        IReadModelReader<InsulationSleeve> insulationSleeveReader,
        IReadModelReader<Electrolyte> electrolyteReader,
        IReadModelReader<LowerPlunger> lowerPlungerReader,
        IReadModelWriter<PickingList> pickingListWriter,
        IReadModelReader<PickingList> pickingListReader,
        IReadModelWriter<PickingListExperiments> experimentsWriter,
        IReadModelReader<PickingListExperiments> experimentsReader,
        ICatchupSubscriptionHandler subscription,
        IAggregatePositionRepository<PickingListReadModelBuilder> position,
        IMediator mediator)
        : base(subscription, logger, mediator)
    {
        this._sealingRingReader = sealingRingReader;
        this._upperPlungerReader = upperPlungerReader;
        this._electrodeReader = electrodeReader;
        this._insulationSleeveReader = insulationSleeveReader;
        this._electrolyteReader = electrolyteReader;
        this._lowerPlungerReader = lowerPlungerReader;
        this._pickingListWriter = pickingListWriter;
        this._pickingListReader = pickingListReader;
        this._experimentsWriter = experimentsWriter;
        this._experimentsReader = experimentsReader;
        // Register receives the position repository and settings that name
        // ExperimentDefinitionAggregate as the source and this builder as the projection.
        this.Register(
            position,
            new ProjectionSettings(typeof(ExperimentDefinitionAggregate), typeof(PickingListReadModelBuilder)));

        // For an event without a handler, the base writes its version number onto the picking
        // lists whose ExperimentId equals the event's AggregateId, which covers every cell group
        // list of that experiment.
        subscription.NotProcessedCallback = async x =>
        {
            await base.WriteVersionNumberAsync<PickingList>(x, this._pickingListReader, this._pickingListWriter,
                    item => item.ExperimentId == x.AggregateId)
                .ConfigureAwait(false);
        };

        // Each event type is bound to the HandleAsync overload whose parameter type matches it.
        subscription.RegisterEventHandler<ExperimentCreated>(this.HandleAsync);
        subscription.RegisterEventHandler<ExperimentRenamed>(this.HandleAsync);
        subscription.RegisterEventHandler<ExperimentDeleted>(this.HandleAsync);
        subscription.RegisterEventHandler<CellGroupCreated>(this.HandleAsync);
        subscription.RegisterEventHandler<CellGroupDeleted>(this.HandleAsync);
        // These handlers run through UpdateAsync, so amounts are recomputed after the change; the
        // cell counts are deltas, e.g. a list of 4 cells with 2 added holds 6, and removing 3 of
        // those leaves 3.
        subscription.RegisterEventHandler<CellGroupRenamed>(@event => this.UpdateAsync(@event, list => list.CellGroupName = @event.Name));
        subscription.RegisterEventHandler<CellGroupNumberOfCellsAdded>(@event => this.UpdateAsync(@event, list => list.NumberOfCells += @event.NumberOfCells));
        subscription.RegisterEventHandler<CellGroupNumberOfCellsRemoved>(@event => this.UpdateAsync(@event, list => list.NumberOfCells -= @event.NumberOfCells));

        subscription.RegisterEventHandler<CellsCompositionChanged>(this.HandleAsync);
        // Only the volume per cell is set; if no electrolyte component exists yet, Component adds
        // one whose match code, description and picture stay unset until Set fills them.
        subscription.RegisterEventHandler<CellsCompositionElectrolyteVolumeChanged>(@event =>
            this.UpdateAsync(@event, list => Component<ElectrolyteComponent>(list).AmountPerUnit = @event.ElectrolyteVolume));
        subscription.RegisterEventHandler<CellsCompositionUpperPlungerChanged>(@event =>
            this.UpdateAsync(@event, list => Set<UpperPlungerComponent>(list, this.UpperPlunger(@event.MaterialId))));
        subscription.RegisterEventHandler<CellsCompositionSealingRingChanged>(@event =>
            this.UpdateAsync(@event, list => Set<SealingRingComponent>(list, this.SealingRing(@event.MaterialId))));
        subscription.RegisterEventHandler<CellsCompositionLowerPlungerChanged>(@event =>
            this.UpdateAsync(@event, list => Set<LowerPlungerComponent>(list, this.LowerPlunger(@event.MaterialId))));
        // Electrode 1 maps to the upper and electrode 2 to the lower electrode component; both
        // read the same electrode read model.
        subscription.RegisterEventHandler<CellsCompositionElectrode1Changed>(@event =>
            this.UpdateAsync(@event, list => Set<UpperElectrodeComponent>(list, this.Electrode(@event.MaterialId))));
        subscription.RegisterEventHandler<CellsCompositionElectrode2Changed>(@event =>
            this.UpdateAsync(@event, list => Set<LowerElectrodeComponent>(list, this.Electrode(@event.MaterialId))));
        subscription.RegisterEventHandler<CellsCompositionElectrolyteChanged>(@event =>
            this.UpdateAsync(@event, list => Set<ElectrolyteComponent>(list, this.Electrolyte(@event.MaterialId))));
        subscription.RegisterEventHandler<CellsCompositionInsulationSleeveChanged>(@event =>
            this.UpdateAsync(@event, list => Set<InsulationSleeveComponent>(list, this.InsulationSleeve(@event.MaterialId))));
    }

    // A material is read from its own read model as match code, description and picture; it must
    // exist there (Single).
    private (string, string, string) Electrode(Guid id)
    {
        var material = this._electrodeReader.Get().Single(item => item.ResponseId == id);
        return (material.Matchcode, material.Description, material.Base64Picture);
    }

    private (string, string, string) Electrolyte(Guid id)
    {
        var material = this._electrolyteReader.Get().Single(item => item.ResponseId == id);
        return (material.Matchcode, material.Description, material.Base64Picture);
    }

    private (string, string, string) InsulationSleeve(Guid id)
    {
        var material = this._insulationSleeveReader.Get().Single(item => item.ResponseId == id);
        return (material.Matchcode, material.Description, material.Base64Picture);
    }

    private (string, string, string) LowerPlunger(Guid id)
    {
        var material = this._lowerPlungerReader.Get().Single(item => item.ResponseId == id);
        return (material.Matchcode, material.Description, material.Base64Picture);
    }

    private (string, string, string) SealingRing(Guid id)
    {
        var material = this._sealingRingReader.Get().Single(item => item.ResponseId == id);
        return (material.Matchcode, material.Description, material.Base64Picture);
    }

    private (string, string, string) UpperPlunger(Guid id)
    {
        var material = this._upperPlungerReader.Get().Single(item => item.ResponseId == id);
        return (material.Matchcode, material.Description, material.Base64Picture);
    }

    /// <summary>
    /// The list's component of that type; the first event for a slot adds it.
    /// </summary>
    private static TComponent Component<TComponent>(PickingList list) where TComponent : IPickingListComponent, new()
    {
        // SingleOrDefault throws if two components of one type exist; in this builder, components
        // other than lid and base are added only here, which keeps each type to one entry.
        var component = list.Components.OfType<TComponent>().SingleOrDefault();
        if (component == null)
        {
            // The new component starts with its type's defaults; the caller sets its values right
            // after.
            component = new TComponent();
            list.Components.Add(component);
        }

        return component;
    }

    /// <summary>
    /// Copies the three material values only; the amount is left to UpdateAsync, which recomputes
    /// it after the change action that calls Set.
    /// </summary>
    private static void Set<TComponent>(PickingList list, (string MatchCode, string Description, string Picture) material)
        where TComponent : IPickingListComponent, new()
    {
        var component = Component<TComponent>(list);
        component.MatchCode = material.MatchCode;
        component.Description = material.Description;
        component.Base64Picture = material.Picture;
    }

    /// <summary>
    /// Changes the cell group's list (which CellGroupCreated wrote, or Single throws) and writes it
    /// with the event's version; the amounts follow the number of cells and the electrolyte volume.
    /// </summary>
    private Task UpdateAsync(ICellGroupId @event, Action<PickingList> change)
    {
        var pickingList = this._pickingListReader.Get().Single(item => item.ResponseId == @event.CellGroupId);
        // The version comes from the event before the change runs, so each write carries the
        // version of the event that caused it.
        pickingList.VersionNumber = @event.VersionNumber;
        change(pickingList);
        // Every component, lid and base included, gets the number of cells; the electrolyte gets
        // volume per cell times cells, e.g. 5 cells at 20 per cell give an electrolyte amount of
        // 100 and 5 for each other component.
        foreach (var component in pickingList.Components)
        {
            component.Amount = component is ElectrolyteComponent electrolyte
                ? electrolyte.AmountPerUnit * pickingList.NumberOfCells
                : pickingList.NumberOfCells;
        }

        return this._pickingListWriter.UpsertAsync(pickingList);
    }

    /// <summary>
    /// All materials are looked up before the list is touched, so a missing one changes nothing.
    /// </summary>
    private Task HandleAsync(CellsCompositionChanged @event)
    {
        var insulationSleeve = this.InsulationSleeve(@event.InsulationSleeveMaterial.MaterialId);
        var upperPlunger = this.UpperPlunger(@event.UpperPlungerMaterial.MaterialId);
        var lowerPlunger = this.LowerPlunger(@event.LowerPlungerMaterial.MaterialId);
        var electrode1 = this.Electrode(@event.Electrode1Material.MaterialId);
        var electrode2 = this.Electrode(@event.Electrode2Material.MaterialId);
        var sealingRing = this.SealingRing(@event.SealingRingMaterial.MaterialId);
        var electrolyte = this.Electrolyte(@event.ElectrolyteMaterial.MaterialId);

        return this.UpdateAsync(@event, list =>
        {
            Set<InsulationSleeveComponent>(list, insulationSleeve);
            Set<UpperPlungerComponent>(list, upperPlunger);
            Set<LowerPlungerComponent>(list, lowerPlunger);
            Set<UpperElectrodeComponent>(list, electrode1);
            Set<LowerElectrodeComponent>(list, electrode2);
            Set<SealingRingComponent>(list, sealingRing);
            Set<ElectrolyteComponent>(list, electrolyte);
            // The volume is set in the same change, so the recomputation in UpdateAsync already
            // multiplies the new volume by the number of cells.
            Component<ElectrolyteComponent>(list).AmountPerUnit = @event.ElectrolyteVolume;
        });
    }

    /// <summary>
    /// A new cell group starts with the fixed lid and base parts of every cell, as its acquisition
    /// list does; the material events set the other components.
    /// </summary>
    private Task HandleAsync(CellGroupCreated @event)
    {
        // The entry written by ExperimentCreated supplies the experiment id and name; Single
        // throws if it is missing, and then nothing is written.
        var experiment = this._experimentsReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        var pickingList = new PickingList(@event.CellGroupId, @event.VersionNumber, experiment.ExperimentId,
            experiment.ExperimentName);
        // Lid and base are fixed parts with constant match code and description and no picture;
        // their Amount is first set when UpdateAsync next runs for this list.
        pickingList.Components.Add(new CellLidComponent
        {
            Description = "Screw cap (PAT), complete",
            MatchCode = "ECC1-00-0236-B",
        });
        pickingList.Components.Add(new CellBaseComponent
        {
            Description = " Cell base (PAT-Cell), assy",
            MatchCode = "ECC1-00-00260-A",
        });

        return this._pickingListWriter.UpsertAsync(pickingList);
    }

    private async Task HandleAsync(ExperimentRenamed @event)
    {
        // ToList takes the matching lists before any upsert, so no write runs while the reader's
        // query is being enumerated; every cell group list of the experiment gets the new name and
        // the event's version.
        foreach (var pickingList in this._pickingListReader.Get().Where(item => item.ExperimentId == @event.AggregateId).ToList())
        {
            pickingList.VersionNumber = @event.VersionNumber;
            pickingList.ExperimentName = @event.Name;
            await this._pickingListWriter.UpsertAsync(pickingList).ConfigureAwait(false);
        }

        // The experiments entry is renamed too, so cell groups created afterwards copy the new
        // name.
        foreach (var experiment in this._experimentsReader.Get().Where(item => item.ResponseId == @event.AggregateId).ToList())
        {
            experiment.VersionNumber = @event.VersionNumber;
            experiment.ExperimentName = @event.Name;
            await this._experimentsWriter.UpsertAsync(experiment).ConfigureAwait(false);
        }
    }

    private Task HandleAsync(ExperimentCreated @event)
    {
        // ResponseId and ExperimentId are both the aggregate id, which lets CellGroupCreated find
        // this entry by its event's AggregateId.
        return this._experimentsWriter.UpsertAsync(new PickingListExperiments(@event.AggregateId,
            @event.VersionNumber, @event.AggregateId, @event.Name));
    }

    private async Task HandleAsync(CellGroupDeleted @event)
    {
        // Every list with that cell group id is deleted; when none matches, nothing is written.
        foreach (var pickingList in this._pickingListReader.Get().Where(item => item.ResponseId == @event.CellGroupId).ToList())
        {
            await this._pickingListWriter.DeleteAsync(pickingList).ConfigureAwait(false);
        }
    }

    private async Task HandleAsync(ExperimentDeleted @event)
    {
        // Only the experiments entry is deleted here; picking lists are deleted per cell group by
        // CellGroupDeleted.
        foreach (var experiment in this._experimentsReader.Get().Where(item => item.ResponseId == @event.AggregateId).ToList())
        {
            await this._experimentsWriter.DeleteAsync(experiment).ConfigureAwait(false);
        }
    }
}
