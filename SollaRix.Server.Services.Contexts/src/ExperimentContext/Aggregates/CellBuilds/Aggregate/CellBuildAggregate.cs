/*
 * Keeps the state of one cell build as an event-sourced aggregate. Registered processors turn
 * commands into events, and registered hydrators apply events to a private CellBuildSnapshot. The
 * private constructor creates the snapshot and does all registration, and both public constructors
 * chain to it first. That way every handler exists before any event is replayed or created. One
 * public constructor rebuilds a build by hydrating it with stored events; the other validates a
 * CreateCellBuild command and, if it is valid, adds a CellBuildCreated event. The state-change
 * processor reads the snapshot's disassembly flag, which only the disassembly hydrator sets.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate.Validators.CellBuild;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Commands.CellBuild;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Events.CellBuild;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate;

public class CellBuildAggregate: AggregateBase
{
    /// <summary>
    /// Only the hydrators below write to this snapshot; processors only read it, as in the
    /// disassembly check.
    /// </summary>
    private CellBuildSnapshot _snapshot;

    public CellBuildAggregate(IEnumerable<IAggregateEvent> events, ILogger logger)
        : this(logger)
    {
        // Runs after the chained constructor has finished, so every hydrator is already registered
        // when the past events are applied.
        HydrateWith(events);
    }

    private CellBuildAggregate(ILogger logger) : base(logger)
    {
        _snapshot = CreateSnapshot<CellBuildSnapshot>();

        RegisterProcessor<DeleteCellBuild>(Process);
        RegisterProcessor<DisassembleCellBuild>(Process);
        RegisterProcessor<ChangeCellBuildState>(Process);
        RegisterProcessor<CellBuildStartExperiment>(Process);
        RegisterProcessor<ChangeCellBuildTag>(Process);

        // Only events with a registered hydrator change the snapshot.
        RegisterHydrator<CellBuildCreated>(Hydrate);
        RegisterHydrator<CellBuildTagChanged>(Hydrate);
        RegisterHydrator<CellBuildStateChanged>(Hydrate);
        RegisterHydrator<CellBuildDisassembled>(Hydrate);
        RegisterHydrator<CellBuildDeleted>(Hydrate);
        RegisterHydrator<CellBuildExperimentStarted>(Hydrate);
    }

   
    public CellBuildAggregate(
        CreateCellBuild command,
        ILogger logger)
        : this(logger)
    {
        AddCommandValidations(command);

        // An invalid command leaves the aggregate with no CellBuildCreated event and no other
        // change from this constructor.
        if (!IsValid)
        {
            return;
        }

        var evt = ToEvent<CellBuildCreated>(command);

        evt.CellGroupId = command.CellGroupId;
        evt.ExperimentId = command.ExperimentId;
        evt.ExperimentCellId = command.ExperimentCellId;
        evt.Electrode1Weight = command.Electrode1Weight;
        evt.Electrode2Weight = command.Electrode2Weight;
        evt.ElectrolyteVolume = command.ElectrolyteVolume;
        evt.ExperimentName = command.ExperimentName;
        evt.CellGroupName = command.CellGroupName;
        evt.CellTag = command.CellTag;

        evt.ElectrolyteMaterial = command.ElectrolyteMaterial;
        evt.Electrode1Material = command.Electrode1Material;
        evt.Electrode2Material = command.Electrode2Material;
        evt.LowerPlungerMaterial = command.LowerPlungerMaterial;
        evt.UpperPlungerMaterial = command.UpperPlungerMaterial;
        evt.InsulationSleeveMaterial  = command.InsulationSleeveMaterial ;
        evt.SealingRingMaterial = command.SealingRingMaterial;

        // A null state becomes the enum's default, its zero value, rather than staying null in the
        // event.
        evt.TestCellStateEnum = command.TestCellStateEnum ?? default;
        evt.Capabilities = command.Capabilities;
        evt.BuildNumber = command.BuildNumber;
        evt.TestCellId = command.TestCellId;
        evt.TypeName = command.TypeName;

        AddEvent(evt);
    }

    private void Process(ChangeCellBuildState command)
    {
        // Once disassembled, a state change adds no event and only sets ForceSuccessful, so the
        // snapshot's state stays as it was.
        if (_snapshot.IsDisassembled)
        {
            ForceSuccessful = true;
            return;
        }

        var evt = ToEvent<CellBuildStateChanged>(command);

        evt.TestCellStateEnum = command.TestCellStateEnum ?? default;

        AddEvent(evt);
    }

    /// <summary>
    /// This processor has no disassembly check, so a tag can still be changed after the build was
    /// disassembled.
    /// </summary>
    private void Process(ChangeCellBuildTag command)
    {
        var evt = ToEvent<CellBuildTagChanged>(command);
        evt.CellTag = command.CellTag;
        AddEvent(evt);
    }

    private void Process(DeleteCellBuild command)
    {
        // The deletion event carries nothing beyond what ToEvent takes from the command.
        var evt = ToEvent<CellBuildDeleted>(command);
        AddEvent(evt);
    }

    private void Process(DisassembleCellBuild command)
    {
        var evt = ToEvent<CellBuildDisassembled>(command);
        // Disassembly always records the Disassembled state, whatever state the build had before.
        evt.TestCellStateEnum = SollaRix.Server.Contract.Notification.SignalR.TestCells.TestCellStateEnum.Disassembled;
        AddEvent(evt);
    }

    private void Process(CellBuildStartExperiment command)
    {
        var evt = ToEvent<CellBuildExperimentStarted>(command);

        evt.CellGroupId = command.CellGroupId;

        evt.ExperimentName = command.ExperimentName;
        evt.CellGroupName = command.CellGroupName;
        evt.ExperimentCellId = command.ExperimentCellId;
        evt.ExperimentId = command.ExperimentId;

        AddEvent(evt);
    }

    /// <summary>
    /// Copies only the tag, capabilities, state, names, IDs and build number. The event's weights,
    /// electrolyte volume, materials and type name are not kept in the snapshot.
    /// </summary>
    private void Hydrate(CellBuildCreated @event)
    {
        _snapshot.CellTag = @event.CellTag;
        _snapshot.Capabilities = @event.Capabilities;
        _snapshot.TestCellStateEnum = @event.TestCellStateEnum;
        _snapshot.ExperimentName = @event.ExperimentName;
        _snapshot.CellGroupName = @event.CellGroupName;
        _snapshot.ExperimentId = @event.ExperimentId;
        _snapshot.CellGroupId = @event.CellGroupId;
        _snapshot.ExperimentCellId = @event.ExperimentCellId;
        _snapshot.BuildNumber = @event.BuildNumber;
        _snapshot.TestCellId = @event.TestCellId;
    }

    private void Hydrate(CellBuildStateChanged @event)
    {
        _snapshot.TestCellStateEnum = @event.TestCellStateEnum;
    }

    private void Hydrate(CellBuildTagChanged @event)
    {
        _snapshot.CellTag = @event.CellTag;
    }
    private void Hydrate(CellBuildDisassembled @event)
    {
        _snapshot.IsDisassembled = true;
    }

    /// <summary>
    /// Deletion sets the base IsDeleted flag instead of a snapshot field.
    /// </summary>
    private void Hydrate(CellBuildDeleted @event)
    {
        IsDeleted = true;
    }

    /// <summary>
    /// Overwrites only the experiment assignment; tag, state, capabilities, build number and test
    /// cell ID stay as they were.
    /// </summary>
    private void Hydrate(CellBuildExperimentStarted @event)
    {
        _snapshot.ExperimentName = @event.ExperimentName;
        _snapshot.CellGroupName = @event.CellGroupName;
        _snapshot.ExperimentId = @event.ExperimentId;
        _snapshot.CellGroupId = @event.CellGroupId;
        _snapshot.ExperimentCellId = @event.ExperimentCellId;
    }
    
    public override ISnapshot Snapshot  
    {
        get => _snapshot;
        // Assigning a snapshot of any other ISnapshot type throws InvalidCastException at this
        // cast.
        protected set => _snapshot = (CellBuildSnapshot)value;
    }
}
