/*
 * Tracks which role each of three electrodes (1, 2 and R) holds, and lets a role change only along
 * a fixed table of single-step transitions. The table is built on an Appccelerate passive state
 * machine whose states are (Electrode1, Electrode2, ElectrodeR) mode triples and whose events are
 * (electrode, mode) pairs. The three electrode setters hand a requested mode to FireChange, which
 * fires one event per set flag; the machine either runs the matching entry's actions, which set
 * IsComplete and the three acceptable-transition sets, or raises its declined event. The completed
 * and declined handlers write the shared _lastTransitionSuccessful flag that the setters return,
 * and the completed handler copies the new triple into the public properties and derives
 * ScriptConnectionType from it. Saving delegates to the machine, while loading rebuilds the whole
 * machine and replays the saved roles from the empty state before starting it, so the handlers and
 * actions rebuild every derived value.
 */
using Appccelerate.StateMachine;
using Appccelerate.StateMachine.AsyncMachine;
using Appccelerate.StateMachine.Persistence;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Electrodes;

/// <summary>
///     Potentiostator: Statik Electrode connection state machine
/// </summary>
public class PotentioStaticStateMachine : IStateMachineElectrodeConnection
{
    /// <summary>
    /// Written only by the completed and declined handlers. The setter methods read it right after
    /// FireChange, so it describes only the last event fired.
    /// </summary>
    private bool _lastTransitionSuccessful;
    /// <summary>
    /// Set by the constructor and by SetLogger and read only through null-conditional calls in
    /// InitStateMachine and the handlers. The handlers read the field at the moment they log rather
    /// than capturing it, so replacing it takes effect at once, even for the machine that is
    /// already running.
    /// </summary>
    private ILogger? _logger;

    /// <summary>
    /// Replaced as a whole by InitStateMachine. Its states are the three electrode modes, and its
    /// events are single (electrode, mode) pairs.
    /// </summary>
    private AsyncPassiveStateMachine<ElectrodeState, ElectrodeTransition> _stateMachine;

    /// <summary>
    ///     Potentiostator: Statik Electrode connection state machine constructor
    /// </summary>
    public PotentioStaticStateMachine(ILogger? logger)
    {
        // May be null. Every log call is null-conditional, so a null logger silences the
        // declined-event warnings, the error log and the trace on load.
        _logger = logger;
        // Builds a machine at the empty state. LoadState later replaces it with one restored from
        // saved data.
        InitStateMachine(null);
    }

    /// <summary>
    ///     State complete check
    /// </summary>
    public bool IsComplete { get; set; } = false;

    /// <summary>
    ///     Script connection type
    /// </summary>
    public string ScriptConnectionType { get; set; }

    /// <summary>
    ///     Electrode 1 mode
    /// </summary>
    public ElectrodeModeEnum Electrode1 { get; set; } = ElectrodeModeEnum.Off;

    /// <summary>
    ///     Electrode 2 mode
    /// </summary>
    public ElectrodeModeEnum Electrode2 { get; set; } = ElectrodeModeEnum.Off;

    /// <summary>
    ///     Electrode R mode
    /// </summary>
    public ElectrodeModeEnum ElectrodeR { get; set; } = ElectrodeModeEnum.Off;

    /// <summary>
    ///     Acceptable transitions of electrode 1
    /// </summary>
    public ElectrodeModeEnum AcceptableTransitionsElectrode1 { get; private set; } = ElectrodeModeEnum.Off;

    /// <summary>
    ///     Acceptable transitions of electrode 2
    /// </summary>
    public ElectrodeModeEnum AcceptableTransitionsElectrode2 { get; private set; } = ElectrodeModeEnum.Off;

    /// <summary>
    ///     Acceptable transitions of electrode R
    /// </summary>
    public ElectrodeModeEnum AcceptableTransitionsElectrodeR { get; private set; } = ElectrodeModeEnum.Off;


    /// <inheritdoc />
    public void SaveState(IAsyncStateMachineSaver<ElectrodeState, ElectrodeTransition> saver) => _stateMachine.Save(saver).GetAwaiter().GetResult();

    /// <inheritdoc />
    public void LoadState(IAsyncStateMachineLoader<ElectrodeState, ElectrodeTransition> loader) => InitStateMachine(loader);

    /// <summary>
    /// Replaces the logger for all later messages, including those from a machine built by a later
    /// LoadState.
    /// </summary>
    public void SetLogger(ILogger logger)
    {
        // No null check is made here. Assigning null has the same effect as passing null to the
        // constructor: the warning, error and trace calls are all skipped.
        _logger = logger;
    }

    /// <summary>
    ///     Fires state machines for electrode 1.
    /// </summary>
    /// <param name="electrodeMode">Electrode mode to io state machine</param>
    /// <returns>True/false</returns>
    public bool SetElectrode1To(ElectrodeModeEnum electrodeMode)
    {
        // From the empty state, WorkingElectrodeOn moves the machine to (WorkingElectrodeOn, Off,
        // Off). That entry sets the acceptable sets to WorkingElectrodeOff for electrode 1,
        // ReferenceElectrodeOn|CounterElectrodeOn for electrode 2 and CounterElectrodeOn for R,
        // and the completed handler updates Electrode1 before this method reads the flag.
        FireChange(electrodeMode, ElectrodeTypeEnum.Electrode1);

        // The result reflects only the last event FireChange fired. With a combined mode, an
        // earlier bit may have been declined while this still returns true. Asking for a role the
        // electrode already holds has no entry in the table, so it is declined and returns false
        // with the state unchanged. To swap a role, the Reverse mode must be sent first, because
        // no entry replaces one role with another in a single step.
        return _lastTransitionSuccessful;
    }

    /// <summary>
    ///     Fires state machines for electrode 2.
    /// </summary>
    /// <param name="electrodeMode">Electrode mode to io state machine</param>
    /// <returns>True/false</returns>
    public bool SetElectrode2To(ElectrodeModeEnum electrodeMode)
    {
        // From the empty state, ReferenceElectrodeOn gives (Off, ReferenceElectrodeOn, Off). A
        // later CounterElectrodeOn on electrode 2 joins it and stores the combined value
        // ReferenceElectrodeOn|CounterElectrodeOn in Electrode2. Passing both flags in one call
        // fires them as two events that reach the same state.
        FireChange(electrodeMode, ElectrodeTypeEnum.Electrode2);

        // As for electrode 1, only the last fired bit decides the result.
        return _lastTransitionSuccessful;
    }

    /// <summary>
    ///     Fires state machines for electrode R.
    /// </summary>
    /// <param name="electrodeMode">Electrode mode to io state machine</param>
    /// <returns>True/false</returns>
    public bool SetElectrodeRTo(ElectrodeModeEnum electrodeMode)
    {
        // For example, CounterElectrodeOn sent while the state is (WorkingElectrodeOn,
        // ReferenceElectrodeOn, Off) matches a completing entry. IsComplete becomes true,
        // ScriptConnectionType becomes "1vsR", and each electrode is then offered only its own Off
        // mode.
        FireChange(electrodeMode, ElectrodeTypeEnum.ElectrodeR);

        // Only Working and Counter appear for ElectrodeR in the table, so a PotentialSensor
        // request here is always declined. Only the last fired bit decides the result.
        return _lastTransitionSuccessful;
    }


    /// <summary>
    ///     State machine definition is here
    /// </summary>
    private void InitStateMachine(IAsyncStateMachineLoader<ElectrodeState, ElectrodeTransition>? loader)
    {
        // Every state and event below is a fresh instance. Matching therefore depends on
        // ElectrodeState and ElectrodeTransition comparing by value; with reference equality no
        // fired event would ever find its entry. The constructor and LoadState both rebuild the
        // whole definition here.
        var builder = new StateMachineDefinitionBuilder<ElectrodeState, ElectrodeTransition>();

        // The table follows these rules. Each entry adds or removes exactly one role on one
        // electrode. Every adding entry has a Reverse entry that leads back to the exact state it
        // came from. Working never shares an electrode with another role. PotentialSensor and
        // Counter may share electrode 1 or electrode 2, and ElectrodeR only ever holds Working or
        // Counter. The three acceptable sets each entry passes are exactly the events its target
        // state has entries for, so every entry leading into the same state passes the same
        // values. These sets are written out by hand: adding or removing an entry means updating
        // the sets passed by every entry that leads into its source state.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.CounterElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.WorkingElectrodeOn,
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOff,
                ElectrodeModeEnum.WorkingElectrodeOn));

        // This is the Reverse entry of the one above. It returns to the empty state and passes the
        // same sets that every return to the empty state uses.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.CounterElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.WorkingElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn,
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.WorkingElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn,
                ElectrodeModeEnum.WorkingElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn));

        // Working on electrode 1 fits 1vs2 and 1vsR. Electrode 2 is therefore offered
        // PotentialSensor or Counter, and R only Counter.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode1, ElectrodeModeEnum.WorkingElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.WorkingElectrodeOff,
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn,
                ElectrodeModeEnum.CounterElectrodeOn));

        // Reverse of the Working-on-electrode-1 entry above. It passes the empty state's sets, so
        // a caller that adds a role and then removes it sees the same acceptable values as after
        // construction.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode1, ElectrodeModeEnum.WorkingElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.WorkingElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn,
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.WorkingElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn,
                ElectrodeModeEnum.WorkingElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn));

        // R as Counter fits only 1vsR and 2vsR, so electrodes 1 and 2 are each offered
        // PotentialSensor or Working.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.ElectrodeR, ElectrodeModeEnum.CounterElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.WorkingElectrodeOn,
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.WorkingElectrodeOn,
                ElectrodeModeEnum.CounterElectrodeOff));

        // Reverse of the R-as-Counter entry. Like every entry that returns to (Off, Off, Off), it
        // repeats the sets that InitStateMachine seeds at the end.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.ElectrodeR, ElectrodeModeEnum.CounterElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.WorkingElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn,
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.WorkingElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn,
                ElectrodeModeEnum.WorkingElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn));

        // Working on electrode 2 fits only 2vsR, so electrode 1 is offered PotentialSensor and R
        // is offered Counter.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.WorkingElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOn,
                ElectrodeModeEnum.WorkingElectrodeOff,
                ElectrodeModeEnum.CounterElectrodeOn));

        // Reverse of the Working-on-electrode-2 entry. It leaves all three electrodes unassigned
        // and reopens every starting role.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.WorkingElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.WorkingElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn,
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.WorkingElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn,
                ElectrodeModeEnum.WorkingElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn));

        // PotentialSensor on electrode 2 fits 1vs2, 1vsR and Rvs2. That is why electrode 2 may
        // still add Counter and R may take Working or Counter.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.ReferenceElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.WorkingElectrodeOn,
                ElectrodeModeEnum.CounterElectrodeOn | ElectrodeModeEnum.ReferenceElectrodeOff,
                ElectrodeModeEnum.WorkingElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn));

        // Reverse of ReferenceElectrodeOn on electrode 2. This entry is keyed on a state where
        // electrode 2 holds ReferenceElectrodeOn alone, so it does not match when Counter shares
        // that electrode; a separate entry below handles that case.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.ReferenceElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.WorkingElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn,
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.WorkingElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn,
                ElectrodeModeEnum.WorkingElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn));

        // PotentialSensor on electrode 1 fits 2vsR and Rvs1. Electrode 1 may add Counter,
        // electrode 2 may take Working, and R may take Working or Counter.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode1, ElectrodeModeEnum.ReferenceElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.CounterElectrodeOn | ElectrodeModeEnum.ReferenceElectrodeOff,
                ElectrodeModeEnum.WorkingElectrodeOn,
                ElectrodeModeEnum.WorkingElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn));

        // Reverse of ReferenceElectrodeOn on electrode 1, accepted only while electrode 1 holds
        // that single role and the other two electrodes are Off.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode1, ElectrodeModeEnum.ReferenceElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.WorkingElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn,
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.WorkingElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn,
                ElectrodeModeEnum.WorkingElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn));

        // Counter on electrode 1 fits only Rvs1, which leaves electrode 2 unused. Electrode 2 is
        // therefore offered nothing (None) until this Counter is removed.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode1, ElectrodeModeEnum.CounterElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOff,
                ElectrodeModeEnum.Off,
                ElectrodeModeEnum.WorkingElectrodeOn));

        // Reverse of CounterElectrodeOn on electrode 1. Electrode 2, which that state offered
        // nothing, is offered all three roles again.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode1, ElectrodeModeEnum.CounterElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.WorkingElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn,
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.WorkingElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn,
                ElectrodeModeEnum.WorkingElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn));

        // R as Working fits Rvs1 and Rvs2, where the other two roles share one electrode. Either
        // electrode may therefore take PotentialSensor or Counter.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.ElectrodeR, ElectrodeModeEnum.WorkingElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, ElectrodeModeEnum.WorkingElectrodeOn))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn,
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn,
                ElectrodeModeEnum.WorkingElectrodeOff));

        // Reverse of Working on R. After it, R is offered WorkingElectrodeOn or CounterElectrodeOn
        // again, as in the empty state.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, ElectrodeModeEnum.WorkingElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.ElectrodeR, ElectrodeModeEnum.WorkingElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.WorkingElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn,
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.WorkingElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn,
                ElectrodeModeEnum.WorkingElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn));

        // PotentialSensor joins an existing Counter on electrode 2 and gives the combined flag
        // value. The Counter-after-PotentialSensor entry further down reaches the same state with
        // the roles added the other way round.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.ReferenceElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.WorkingElectrodeOn,
                ElectrodeModeEnum.ReferenceElectrodeOff | ElectrodeModeEnum.CounterElectrodeOff,
                ElectrodeModeEnum.WorkingElectrodeOn));

        // Removing one role from a shared electrode keeps the other role. PotentialSensor|Counter
        // minus PotentialSensor leaves Counter.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.ReferenceElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.WorkingElectrodeOn,
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOff,
                ElectrodeModeEnum.WorkingElectrodeOn));

        // With Working on electrode 1 and Counter on electrode 2, only 1vs2 can follow, so R is
        // offered nothing.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode1, ElectrodeModeEnum.WorkingElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.WorkingElectrodeOff,
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOff,
                ElectrodeModeEnum.Off));

        // Removing Working from electrode 1 returns to (Off, CounterElectrodeOn, Off). The sets
        // are identical to those of the first entry in the table, which reaches the same state
        // from the empty state, because the sets depend only on the target state.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode1, ElectrodeModeEnum.WorkingElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.WorkingElectrodeOn,
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOff,
                ElectrodeModeEnum.WorkingElectrodeOn));

        // Adds Counter after ReferenceElectrodeOn on electrode 2. This reaches the same combined
        // state as the ReferenceElectrodeOn-after-Counter entry, with the same sets. With both
        // orders present, a combined request on electrode 2 succeeds whichever flag FireChange
        // fires first.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.CounterElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.WorkingElectrodeOn,
                ElectrodeModeEnum.ReferenceElectrodeOff | ElectrodeModeEnum.CounterElectrodeOff,
                ElectrodeModeEnum.WorkingElectrodeOn));

        // Removes Counter from the shared electrode 2 and keeps ReferenceElectrodeOn. The sets
        // match those passed on entering (Off, ReferenceElectrodeOn, Off) from the empty state:
        // Working for 1, Counter or ReferenceElectrodeOff for 2, and Working or Counter for R.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.CounterElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.WorkingElectrodeOn,
                ElectrodeModeEnum.CounterElectrodeOn | ElectrodeModeEnum.ReferenceElectrodeOff,
                ElectrodeModeEnum.WorkingElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn));

        // With ReferenceElectrodeOn on electrode 2 and Counter on R, only 1vsR can still be
        // completed. Electrode 1 is therefore offered Working, and electrodes 2 and R are each
        // offered only the reverse of their current role.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.ElectrodeR, ElectrodeModeEnum.CounterElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.CounterElectrodeOn))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.WorkingElectrodeOn,
                ElectrodeModeEnum.ReferenceElectrodeOff,
                ElectrodeModeEnum.CounterElectrodeOff));

        // Reverse of the entry above. It restores the wider offer of (Off, ReferenceElectrodeOn,
        // Off), where electrode 2 may again add Counter and R may again take Working.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.CounterElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.ElectrodeR, ElectrodeModeEnum.CounterElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.WorkingElectrodeOn,
                ElectrodeModeEnum.CounterElectrodeOn | ElectrodeModeEnum.ReferenceElectrodeOff,
                ElectrodeModeEnum.WorkingElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn));

        // Working on 1 with ReferenceElectrodeOn on 2 still fits two layouts: 1vs2, if electrode 2
        // also takes Counter, and 1vsR, if R takes Counter. Both Counter options are therefore
        // offered.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.ReferenceElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.WorkingElectrodeOff,
                ElectrodeModeEnum.CounterElectrodeOn | ElectrodeModeEnum.ReferenceElectrodeOff,
                ElectrodeModeEnum.CounterElectrodeOn));

        // Reverse of the entry above. It returns to (WorkingElectrodeOn, Off, Off) and passes the
        // same sets as the entry that first reached that state from the empty state.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.ReferenceElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.WorkingElectrodeOff,
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn,
                ElectrodeModeEnum.CounterElectrodeOn));

        // Reaches (WorkingElectrodeOn, ReferenceElectrodeOn, Off) with the roles added in the
        // opposite order to the entry two above, and passes identical sets.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode1, ElectrodeModeEnum.WorkingElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.WorkingElectrodeOff,
                ElectrodeModeEnum.CounterElectrodeOn | ElectrodeModeEnum.ReferenceElectrodeOff,
                ElectrodeModeEnum.CounterElectrodeOn));

        // Removes Working from electrode 1 and keeps ReferenceElectrodeOn on electrode 2.
        // Electrode 1 is offered Working again, and the sets equal those of the empty-to-(Off,
        // ReferenceElectrodeOn, Off) entry.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode1, ElectrodeModeEnum.WorkingElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.WorkingElectrodeOn,
                ElectrodeModeEnum.CounterElectrodeOn | ElectrodeModeEnum.ReferenceElectrodeOff,
                ElectrodeModeEnum.WorkingElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn));

        // Counter on electrode 2 after Working on electrode 1 leaves only 1vs2, so R is offered
        // Off (nothing). The sets match the commented entry that adds Working to an electrode 2
        // already holding Counter.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.CounterElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.WorkingElectrodeOff,
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOff,
                ElectrodeModeEnum.Off));

        // Reverse of the entry above. R is offered CounterElectrodeOn again, because 1vsR becomes
        // possible once electrode 2 is free of Counter.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.CounterElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.WorkingElectrodeOff,
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn,
                ElectrodeModeEnum.CounterElectrodeOn));

        // Working on 1 and Counter on R leave only 1vsR. Electrode 2 is offered just
        // ReferenceElectrodeOn, without Counter, because that would need the 1vs2 layout where R
        // is unused.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.ElectrodeR, ElectrodeModeEnum.CounterElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.WorkingElectrodeOff,
                ElectrodeModeEnum.ReferenceElectrodeOn,
                ElectrodeModeEnum.CounterElectrodeOff));

        // Reverse of the entry above. It goes back to (WorkingElectrodeOn, Off, Off) and reopens
        // Counter on electrode 2.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.ElectrodeR, ElectrodeModeEnum.CounterElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.WorkingElectrodeOff,
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn,
                ElectrodeModeEnum.CounterElectrodeOn));

        // The same target as the entry two above, reached by adding Working to electrode 1 after
        // Counter on R, and with identical sets.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode1, ElectrodeModeEnum.WorkingElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.WorkingElectrodeOff,
                ElectrodeModeEnum.ReferenceElectrodeOn,
                ElectrodeModeEnum.CounterElectrodeOff));

        // Removes Working from electrode 1 while R keeps Counter. Electrodes 1 and 2 are again
        // each offered ReferenceElectrodeOn or Working, as after the R-as-Counter entry from the
        // empty state.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode1, ElectrodeModeEnum.WorkingElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.WorkingElectrodeOn,
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.WorkingElectrodeOn,
                ElectrodeModeEnum.CounterElectrodeOff));

        // ReferenceElectrodeOn on 2 after Counter on R reaches (Off, ReferenceElectrodeOn,
        // CounterElectrodeOn), the state the entry at 404 reaches in the other order. The sets are
        // the same: Working for 1 and each reverse for 2 and R.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.ReferenceElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.CounterElectrodeOn))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.WorkingElectrodeOn,
                ElectrodeModeEnum.ReferenceElectrodeOff,
                ElectrodeModeEnum.CounterElectrodeOff));

        // Removes ReferenceElectrodeOn from electrode 2 while R keeps Counter, and restores the
        // sets of (Off, Off, CounterElectrodeOn).
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.CounterElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.ReferenceElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.WorkingElectrodeOn,
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.WorkingElectrodeOn,
                ElectrodeModeEnum.CounterElectrodeOff));

        // Working on 2 with Counter on R fits only 2vsR, so electrode 1 is offered
        // ReferenceElectrodeOn and the other two only their reverses.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.WorkingElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.CounterElectrodeOn))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOn,
                ElectrodeModeEnum.WorkingElectrodeOff,
                ElectrodeModeEnum.CounterElectrodeOff));

        // Reverse of the entry above. It returns to (Off, Off, CounterElectrodeOn), and electrodes
        // 1 and 2 may again take ReferenceElectrodeOn or Working.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.CounterElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.WorkingElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.WorkingElectrodeOn,
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.WorkingElectrodeOn,
                ElectrodeModeEnum.CounterElectrodeOff));

        // Counter on 1 with Working on R fits only Rvs1. Electrode 2 is offered Off (nothing), and
        // electrode 1 may add ReferenceElectrodeOn to complete the layout or drop Counter.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, ElectrodeModeEnum.WorkingElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode1, ElectrodeModeEnum.CounterElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.WorkingElectrodeOn))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOff,
                ElectrodeModeEnum.Off,
                ElectrodeModeEnum.WorkingElectrodeOff));

        // Reverse of the entry above. It returns to (Off, Off, WorkingElectrodeOn), where either
        // electrode 1 or electrode 2 may again carry the shared ReferenceElectrodeOn and Counter
        // roles.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.WorkingElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode1, ElectrodeModeEnum.CounterElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, ElectrodeModeEnum.WorkingElectrodeOn))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn,
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn,
                ElectrodeModeEnum.WorkingElectrodeOff));

        // ReferenceElectrodeOn on 1 with Counter on R fits only 2vsR. Electrode 2 is offered
        // Working, and electrodes 1 and R only their reverses.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode1, ElectrodeModeEnum.ReferenceElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOff,
                ElectrodeModeEnum.WorkingElectrodeOn,
                ElectrodeModeEnum.CounterElectrodeOff));

        // Reverse of the entry above. It restores the sets of (Off, Off, CounterElectrodeOn).
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode1, ElectrodeModeEnum.ReferenceElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.WorkingElectrodeOn,
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.WorkingElectrodeOn,
                ElectrodeModeEnum.CounterElectrodeOff));

        // Reaches (ReferenceElectrodeOn, Off, CounterElectrodeOn) by adding Counter on R after
        // ReferenceElectrodeOn on 1, the reverse order of the entry two above, with identical
        // sets.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.ElectrodeR, ElectrodeModeEnum.CounterElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOff,
                ElectrodeModeEnum.WorkingElectrodeOn,
                ElectrodeModeEnum.CounterElectrodeOff));

        // Removes Counter from R and returns to (ReferenceElectrodeOn, Off, Off). Electrode 1 may
        // again add Counter, and R may take Working or Counter.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.ElectrodeR, ElectrodeModeEnum.CounterElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.CounterElectrodeOn | ElectrodeModeEnum.ReferenceElectrodeOff,
                ElectrodeModeEnum.WorkingElectrodeOn,
                ElectrodeModeEnum.WorkingElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn));

        // Counter on R after Working on 2 gives the same state as the entry at 544, so the sets
        // are the same and again allow only 2vsR.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.ElectrodeR, ElectrodeModeEnum.CounterElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.CounterElectrodeOn))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOn,
                ElectrodeModeEnum.WorkingElectrodeOff,
                ElectrodeModeEnum.CounterElectrodeOff));

        // Reverse of the entry above. R is offered CounterElectrodeOn again, and the sets equal
        // those of the empty-to-(Off, WorkingElectrodeOn, Off) entry.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.CounterElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.ElectrodeR, ElectrodeModeEnum.CounterElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOn,
                ElectrodeModeEnum.WorkingElectrodeOff,
                ElectrodeModeEnum.CounterElectrodeOn));

        // ReferenceElectrodeOn on 1 with Working on 2 fits only 2vsR. R is therefore offered
        // CounterElectrodeOn, which would complete the layout.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode1, ElectrodeModeEnum.ReferenceElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOff,
                ElectrodeModeEnum.WorkingElectrodeOff,
                ElectrodeModeEnum.CounterElectrodeOn));

        // Reverse of the entry above. It returns to (Off, WorkingElectrodeOn, Off), and electrode
        // 1 may take ReferenceElectrodeOn again.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode1, ElectrodeModeEnum.ReferenceElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOn,
                ElectrodeModeEnum.WorkingElectrodeOff,
                ElectrodeModeEnum.CounterElectrodeOn));

        // Reaches (ReferenceElectrodeOn, WorkingElectrodeOn, Off) by adding Working on 2 after
        // ReferenceElectrodeOn on 1, and passes the same sets as the entry two above.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.WorkingElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOff,
                ElectrodeModeEnum.WorkingElectrodeOff,
                ElectrodeModeEnum.CounterElectrodeOn));

        // Removes Working from electrode 2 and keeps ReferenceElectrodeOn on 1. The sets return to
        // those of (ReferenceElectrodeOn, Off, Off).
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.WorkingElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.CounterElectrodeOn | ElectrodeModeEnum.ReferenceElectrodeOff,
                ElectrodeModeEnum.WorkingElectrodeOn,
                ElectrodeModeEnum.WorkingElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn));

        // Counter joins PotentialSensor on electrode 1. Only Rvs1 fits now, so electrode 2 is
        // closed and R is offered Working.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode1, ElectrodeModeEnum.CounterElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOff | ElectrodeModeEnum.CounterElectrodeOff,
                ElectrodeModeEnum.Off,
                ElectrodeModeEnum.WorkingElectrodeOn));

        // Removes Counter from the shared electrode 1 and keeps ReferenceElectrodeOn. The wider
        // offer of (ReferenceElectrodeOn, Off, Off) returns, including Working on electrode 2.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode1, ElectrodeModeEnum.CounterElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.CounterElectrodeOn | ElectrodeModeEnum.ReferenceElectrodeOff,
                ElectrodeModeEnum.WorkingElectrodeOn,
                ElectrodeModeEnum.WorkingElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn));

        // Adds ReferenceElectrodeOn to an electrode 1 that already holds Counter. This reaches the
        // same combined state as the commented entry above it, so a combined request on electrode
        // 1 succeeds in either firing order.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode1, ElectrodeModeEnum.ReferenceElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOff | ElectrodeModeEnum.CounterElectrodeOff,
                ElectrodeModeEnum.Off,
                ElectrodeModeEnum.WorkingElectrodeOn));

        // Removes ReferenceElectrodeOn from the shared electrode 1 and keeps Counter. The sets
        // match those of the empty-to-(CounterElectrodeOn, Off, Off) entry, so electrode 2 stays
        // closed.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode1, ElectrodeModeEnum.ReferenceElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOff,
                ElectrodeModeEnum.Off,
                ElectrodeModeEnum.WorkingElectrodeOn));

        // Working on R with ReferenceElectrodeOn on 1 fits only Rvs1, so electrode 2 is offered
        // nothing. Electrode 1 may add Counter to complete the layout or drop
        // ReferenceElectrodeOn.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.ElectrodeR, ElectrodeModeEnum.WorkingElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.WorkingElectrodeOn))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.CounterElectrodeOn | ElectrodeModeEnum.ReferenceElectrodeOff,
                ElectrodeModeEnum.Off,
                ElectrodeModeEnum.WorkingElectrodeOff));

        // Reverse of the entry above. It restores the sets of (ReferenceElectrodeOn, Off, Off),
        // where R may take Working or Counter.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.WorkingElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.ElectrodeR, ElectrodeModeEnum.WorkingElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.CounterElectrodeOn | ElectrodeModeEnum.ReferenceElectrodeOff,
                ElectrodeModeEnum.WorkingElectrodeOn,
                ElectrodeModeEnum.WorkingElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn));

        // Reaches (ReferenceElectrodeOn, Off, WorkingElectrodeOn) by adding ReferenceElectrodeOn
        // on 1 after Working on R, with the same sets as the entry two above.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, ElectrodeModeEnum.WorkingElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode1, ElectrodeModeEnum.ReferenceElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.WorkingElectrodeOn))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.CounterElectrodeOn | ElectrodeModeEnum.ReferenceElectrodeOff,
                ElectrodeModeEnum.Off,
                ElectrodeModeEnum.WorkingElectrodeOff));

        // Removes ReferenceElectrodeOn from electrode 1 while R keeps Working. Either electrode
        // may again take ReferenceElectrodeOn or Counter.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.WorkingElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode1, ElectrodeModeEnum.ReferenceElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, ElectrodeModeEnum.WorkingElectrodeOn))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn,
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn,
                ElectrodeModeEnum.WorkingElectrodeOff));

        // Working on R after Counter on 1 gives the same state as the entry at 564, with the same
        // sets, so only Rvs1 can follow.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.ElectrodeR, ElectrodeModeEnum.WorkingElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.WorkingElectrodeOn))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOff,
                ElectrodeModeEnum.Off,
                ElectrodeModeEnum.WorkingElectrodeOff));

        // Reverse of the entry above. It returns to (CounterElectrodeOn, Off, Off), where R is
        // offered Working again.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.WorkingElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.ElectrodeR, ElectrodeModeEnum.WorkingElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOff,
                ElectrodeModeEnum.Off,
                ElectrodeModeEnum.WorkingElectrodeOn));

        // Working on R with Counter on 2 fits only Rvs2. Electrode 1 is offered nothing, and
        // electrode 2 may add ReferenceElectrodeOn or drop Counter.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.ElectrodeR, ElectrodeModeEnum.WorkingElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.WorkingElectrodeOn))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.Off,
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOff,
                ElectrodeModeEnum.WorkingElectrodeOff));

        // Reverse of the entry above. It returns to (Off, CounterElectrodeOn, Off) and passes the
        // same sets as the first entry of the table.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.WorkingElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.ElectrodeR, ElectrodeModeEnum.WorkingElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.WorkingElectrodeOn,
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOff,
                ElectrodeModeEnum.WorkingElectrodeOn));

        // With R as Working and Counter on electrode 2, only Rvs2 can follow, so electrode 1 is
        // offered nothing.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, ElectrodeModeEnum.WorkingElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.CounterElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.WorkingElectrodeOn))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.Off,
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOff,
                ElectrodeModeEnum.WorkingElectrodeOff));

        // Removes Counter from electrode 2 while R keeps Working. Both electrodes 1 and 2 may
        // again take ReferenceElectrodeOn or Counter.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.WorkingElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.CounterElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, ElectrodeModeEnum.WorkingElectrodeOn))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn,
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn,
                ElectrodeModeEnum.WorkingElectrodeOff));

        // Working on R with ReferenceElectrodeOn on 2 fits only Rvs2, so electrode 1 is closed and
        // electrode 2 may add Counter to finish.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.ElectrodeR, ElectrodeModeEnum.WorkingElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.WorkingElectrodeOn))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.Off,
                ElectrodeModeEnum.CounterElectrodeOn | ElectrodeModeEnum.ReferenceElectrodeOff,
                ElectrodeModeEnum.WorkingElectrodeOff));

        // Reverse of the entry above. It restores the sets of (Off, ReferenceElectrodeOn, Off),
        // where electrode 1 may take Working.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.WorkingElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.ElectrodeR, ElectrodeModeEnum.WorkingElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.WorkingElectrodeOn,
                ElectrodeModeEnum.CounterElectrodeOn | ElectrodeModeEnum.ReferenceElectrodeOff,
                ElectrodeModeEnum.WorkingElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn));

        // Reaches (Off, ReferenceElectrodeOn, WorkingElectrodeOn) by adding ReferenceElectrodeOn
        // on 2 after Working on R, with the same sets as the entry two above.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, ElectrodeModeEnum.WorkingElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.ReferenceElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.WorkingElectrodeOn))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.Off,
                ElectrodeModeEnum.CounterElectrodeOn | ElectrodeModeEnum.ReferenceElectrodeOff,
                ElectrodeModeEnum.WorkingElectrodeOff));

        // Removes ReferenceElectrodeOn from electrode 2 while R keeps Working. The sets return to
        // those of (Off, Off, WorkingElectrodeOn).
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.WorkingElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.ReferenceElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, ElectrodeModeEnum.WorkingElectrodeOn))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn,
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn,
                ElectrodeModeEnum.WorkingElectrodeOff));

        // Only five entries call SetToCompleteToTrue, one per complete layout. They are (Working,
        // PotentialSensor|Counter, None) for 1vs2, (Working, PotentialSensor, Counter) for 1vsR,
        // (PotentialSensor, Working, Counter) for 2vsR, (PotentialSensor|Counter, None, Working)
        // for Rvs1, and (None, PotentialSensor|Counter, Working) for Rvs2. Each layout is reached
        // by its three role assignments in any order. From a complete layout only Reverse events
        // are accepted, so moving between layouts always passes through an incomplete state.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode1, ElectrodeModeEnum.WorkingElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToTrue())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.WorkingElectrodeOff,
                ElectrodeModeEnum.ReferenceElectrodeOff | ElectrodeModeEnum.CounterElectrodeOff,
                ElectrodeModeEnum.Off));

        // This leaves a complete layout. IsComplete is cleared, and the acceptable sets fall back
        // to those of the state reached.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode1, ElectrodeModeEnum.WorkingElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.WorkingElectrodeOn,
                ElectrodeModeEnum.ReferenceElectrodeOff | ElectrodeModeEnum.CounterElectrodeOff,
                ElectrodeModeEnum.WorkingElectrodeOn));

        // Completes 1vs2 by adding Counter to electrode 2 last.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.CounterElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToTrue())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.WorkingElectrodeOff,
                ElectrodeModeEnum.ReferenceElectrodeOff | ElectrodeModeEnum.CounterElectrodeOff,
                ElectrodeModeEnum.Off));

        // Leaves 1vs2 by removing Counter from electrode 2. It clears IsComplete and passes the
        // sets of (WorkingElectrodeOn, ReferenceElectrodeOn, Off), so R is offered Counter again.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.CounterElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.WorkingElectrodeOff,
                ElectrodeModeEnum.CounterElectrodeOn | ElectrodeModeEnum.ReferenceElectrodeOff,
                ElectrodeModeEnum.CounterElectrodeOn));

        // Completes 1vsR by adding PotentialSensor to electrode 2 last.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.ReferenceElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.CounterElectrodeOn))
            .Execute(() => SetToCompleteToTrue())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.WorkingElectrodeOff,
                ElectrodeModeEnum.ReferenceElectrodeOff,
                ElectrodeModeEnum.CounterElectrodeOff));

        // Leaves 1vsR by removing ReferenceElectrodeOn from electrode 2. The state reached,
        // (WorkingElectrodeOn, Off, CounterElectrodeOn), offers electrode 2 only
        // ReferenceElectrodeOn.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.CounterElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.ReferenceElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.WorkingElectrodeOff,
                ElectrodeModeEnum.ReferenceElectrodeOn,
                ElectrodeModeEnum.CounterElectrodeOff));

        // Completes 1vs2 by adding PotentialSensor to electrode 2 last.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.ReferenceElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToTrue())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.WorkingElectrodeOff,
                ElectrodeModeEnum.ReferenceElectrodeOff | ElectrodeModeEnum.CounterElectrodeOff,
                ElectrodeModeEnum.Off));

        // Leaves 1vs2 by removing ReferenceElectrodeOn from the shared electrode 2 and keeping
        // Counter. R stays closed because only 1vs2 still fits.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.ReferenceElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.WorkingElectrodeOff,
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOff,
                ElectrodeModeEnum.Off));

        // Completes 1vsR by adding Counter to R last.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.ElectrodeR, ElectrodeModeEnum.CounterElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.CounterElectrodeOn))
            .Execute(() => SetToCompleteToTrue())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.WorkingElectrodeOff,
                ElectrodeModeEnum.ReferenceElectrodeOff,
                ElectrodeModeEnum.CounterElectrodeOff));

        // Leaves 1vsR by removing Counter from R. The state reached offers Counter on electrode 2
        // or on R, as both 1vs2 and 1vsR fit again.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.CounterElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.ElectrodeR, ElectrodeModeEnum.CounterElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.WorkingElectrodeOff,
                ElectrodeModeEnum.CounterElectrodeOn | ElectrodeModeEnum.ReferenceElectrodeOff,
                ElectrodeModeEnum.CounterElectrodeOn));

        // Completes 2vsR by adding Working to electrode 2 last.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.WorkingElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.CounterElectrodeOn))
            .Execute(() => SetToCompleteToTrue())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOff,
                ElectrodeModeEnum.WorkingElectrodeOff,
                ElectrodeModeEnum.CounterElectrodeOff));

        // Leaves 2vsR by removing Working from electrode 2, which returns to
        // (ReferenceElectrodeOn, Off, CounterElectrodeOn) with its sets.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.CounterElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.WorkingElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOff,
                ElectrodeModeEnum.WorkingElectrodeOn,
                ElectrodeModeEnum.CounterElectrodeOff));

        // Completes 2vsR by adding PotentialSensor to electrode 1 last.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.CounterElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode1, ElectrodeModeEnum.ReferenceElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.CounterElectrodeOn))
            .Execute(() => SetToCompleteToTrue())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOff,
                ElectrodeModeEnum.WorkingElectrodeOff,
                ElectrodeModeEnum.CounterElectrodeOff));

        // Leaves 2vsR by removing ReferenceElectrodeOn from electrode 1. The state reached offers
        // electrode 1 only ReferenceElectrodeOn.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.CounterElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode1, ElectrodeModeEnum.ReferenceElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.CounterElectrodeOn))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOn,
                ElectrodeModeEnum.WorkingElectrodeOff,
                ElectrodeModeEnum.CounterElectrodeOff));

        // Completes 2vsR by adding Counter to R last.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.ElectrodeR, ElectrodeModeEnum.CounterElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.CounterElectrodeOn))
            .Execute(() => SetToCompleteToTrue())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOff,
                ElectrodeModeEnum.WorkingElectrodeOff,
                ElectrodeModeEnum.CounterElectrodeOff));

        // Leaves 2vsR by removing Counter from R. The state reached, (ReferenceElectrodeOn,
        // WorkingElectrodeOn, Off), offers R only CounterElectrodeOn.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.CounterElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.ElectrodeR, ElectrodeModeEnum.CounterElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOff,
                ElectrodeModeEnum.WorkingElectrodeOff,
                ElectrodeModeEnum.CounterElectrodeOn));

        // Completes Rvs1 by adding Working to R last.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.ElectrodeR, ElectrodeModeEnum.WorkingElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.WorkingElectrodeOn))
            .Execute(() => SetToCompleteToTrue())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOff | ElectrodeModeEnum.CounterElectrodeOff,
                ElectrodeModeEnum.Off,
                ElectrodeModeEnum.WorkingElectrodeOff));

        // Leaves Rvs1 by removing Working from R. Electrode 1 keeps both roles, so electrode 2
        // stays closed.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.WorkingElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.ElectrodeR, ElectrodeModeEnum.WorkingElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOff | ElectrodeModeEnum.CounterElectrodeOff,
                ElectrodeModeEnum.Off,
                ElectrodeModeEnum.WorkingElectrodeOn));

        // Completes Rvs1 by adding Counter to electrode 1 last.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.WorkingElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode1, ElectrodeModeEnum.CounterElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.WorkingElectrodeOn))
            .Execute(() => SetToCompleteToTrue())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOff | ElectrodeModeEnum.CounterElectrodeOff,
                ElectrodeModeEnum.Off,
                ElectrodeModeEnum.WorkingElectrodeOff));

        // Leaves Rvs1 by removing Counter from the shared electrode 1. The result keeps
        // ReferenceElectrodeOn on 1 and Working on R, a state that fits only Rvs1.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.WorkingElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode1, ElectrodeModeEnum.CounterElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.WorkingElectrodeOn))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.CounterElectrodeOn | ElectrodeModeEnum.ReferenceElectrodeOff,
                ElectrodeModeEnum.Off,
                ElectrodeModeEnum.WorkingElectrodeOff));

        // Completes Rvs1 by adding PotentialSensor to electrode 1 last.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.WorkingElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode1, ElectrodeModeEnum.ReferenceElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.WorkingElectrodeOn))
            .Execute(() => SetToCompleteToTrue())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOff | ElectrodeModeEnum.CounterElectrodeOff,
                ElectrodeModeEnum.Off,
                ElectrodeModeEnum.WorkingElectrodeOff));

        // Leaves Rvs1 by removing ReferenceElectrodeOn from electrode 1, which returns to
        // (CounterElectrodeOn, Off, WorkingElectrodeOn) with electrode 2 still closed.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.WorkingElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode1, ElectrodeModeEnum.ReferenceElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.WorkingElectrodeOn))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOff,
                ElectrodeModeEnum.Off,
                ElectrodeModeEnum.WorkingElectrodeOff));

        // Completes Rvs2 by adding Counter to electrode 2 last.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.WorkingElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.CounterElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.WorkingElectrodeOn))
            .Execute(() => SetToCompleteToTrue())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.Off,
                ElectrodeModeEnum.ReferenceElectrodeOff | ElectrodeModeEnum.CounterElectrodeOff,
                ElectrodeModeEnum.WorkingElectrodeOff));

        // Leaves Rvs2 by removing Counter from the shared electrode 2. Electrode 1 stays closed,
        // because Working on R with ReferenceElectrodeOn on 2 still fits only Rvs2.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.WorkingElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.CounterElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.WorkingElectrodeOn))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.Off,
                ElectrodeModeEnum.CounterElectrodeOn | ElectrodeModeEnum.ReferenceElectrodeOff,
                ElectrodeModeEnum.WorkingElectrodeOff));

        // Completes 1vsR by adding Working to electrode 1 last.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.CounterElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode1, ElectrodeModeEnum.WorkingElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.CounterElectrodeOn))
            .Execute(() => SetToCompleteToTrue())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.WorkingElectrodeOff,
                ElectrodeModeEnum.ReferenceElectrodeOff,
                ElectrodeModeEnum.CounterElectrodeOff));

        // Leaves 1vsR by removing Working from electrode 1, which returns to (Off,
        // ReferenceElectrodeOn, CounterElectrodeOn) with its narrow offer.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.CounterElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode1, ElectrodeModeEnum.WorkingElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.ReferenceElectrodeOn, ElectrodeModeEnum.CounterElectrodeOn))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.WorkingElectrodeOn,
                ElectrodeModeEnum.ReferenceElectrodeOff,
                ElectrodeModeEnum.CounterElectrodeOff));

        // Completes Rvs2 by adding PotentialSensor to electrode 2 last.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.WorkingElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.ReferenceElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.WorkingElectrodeOn))
            .Execute(() => SetToCompleteToTrue())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.Off,
                ElectrodeModeEnum.ReferenceElectrodeOff | ElectrodeModeEnum.CounterElectrodeOff,
                ElectrodeModeEnum.WorkingElectrodeOff));

        // Leaves Rvs2 by removing ReferenceElectrodeOn from electrode 2 and keeping Counter. The
        // sets are those of (Off, CounterElectrodeOn, WorkingElectrodeOn).
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.WorkingElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.ReferenceElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.WorkingElectrodeOn))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.Off,
                ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOff,
                ElectrodeModeEnum.WorkingElectrodeOff));

        // Completes Rvs2 by adding Working to R last.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.ElectrodeR, ElectrodeModeEnum.WorkingElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.WorkingElectrodeOn))
            .Execute(() => SetToCompleteToTrue())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.Off,
                ElectrodeModeEnum.ReferenceElectrodeOff | ElectrodeModeEnum.CounterElectrodeOff,
                ElectrodeModeEnum.WorkingElectrodeOff));

        // Leaves Rvs2 by removing Working from R. Electrode 2 keeps both roles, which now fit 1vs2
        // or Rvs2, so Working is offered on electrode 1 and on R.
        builder
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.WorkingElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.ElectrodeR, ElectrodeModeEnum.WorkingElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off))
            .Execute(() => SetToCompleteToFalse())
            .Execute(() => SetAcceptableTrasitions(
                ElectrodeModeEnum.WorkingElectrodeOn,
                ElectrodeModeEnum.ReferenceElectrodeOff | ElectrodeModeEnum.CounterElectrodeOff,
                ElectrodeModeEnum.WorkingElectrodeOn));


        // Transition actions keep the three sets in step after this point. This call seeds them
        // with the sets of the empty initial state, the same values every Reverse entry back to
        // the empty state passes. It runs on every InitStateMachine call, LoadState included, and
        // transition actions only run on a transition.
        SetAcceptableTrasitions(
            ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.WorkingElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn,
            ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.WorkingElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn,
            ElectrodeModeEnum.WorkingElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn);


        // This must be a state the table defines. A machine built without a loader starts with all
        // three electrodes unassigned.
        builder.WithInitialState(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off));

        // Each call builds a new machine and replaces the field, so LoadState discards the
        // previous machine along with its current state.
        _stateMachine = builder.Build().CreatePassiveStateMachine();

        // The roles of the saved state are fired from the empty state, those of electrode 1,
        // electrode 2 and electrode R in turn (the table reaches every state in this order). The
        // events wait for Start, so the transitions set IsComplete, the properties, the script
        // string and the acceptable sets of the loaded state.
        if (loader is not null)
        {
            // Blocks on the loader's task and unwraps the saved current state. ExtractOrThrow
            // throws when the loader holds no state, and this happens before any event is fired,
            // so the machine just built stays at the empty state.
            var state = loader.LoadCurrentState().GetAwaiter().GetResult().ExtractOrThrow();
            // Replays electrode 1 first. For a saved (ReferenceElectrodeOn|CounterElectrodeOn,
            // Off, WorkingElectrodeOn), this fires both electrode-1 flags, reaching the combined
            // state in either order. Electrode 2 then fires nothing, and R fires
            // WorkingElectrodeOn, which completes Rvs1.
            FireChange(state.Electrode1, ElectrodeTypeEnum.Electrode1);
            // Replays electrode 2 from whatever state electrode 1 left. A saved Off fires no event
            // here. A combined ReferenceElectrodeOn|CounterElectrodeOn fires two events, and the
            // table holds both intermediate states for them.
            FireChange(state.Electrode2, ElectrodeTypeEnum.Electrode2);
            // Replays R last. In every complete layout R's role can be the last one added, so a
            // saved complete layout ends with IsComplete true and its script string set.
            FireChange(state.ElectrodeR, ElectrodeTypeEnum.ElectrodeR);
            // The arguments are evaluated only when a logger is set. In that case the cast
            // requires loader to be an AsyncStateMachineLoader, and any other
            // IAsyncStateMachineLoader implementation throws InvalidCastException after the saved
            // roles have already been fired.
            _logger?.LogTrace(
                "{This}: loaded state: {@State}",
                nameof(PotentioStaticStateMachine),
                ((AsyncStateMachineLoader<ElectrodeState, ElectrodeTransition>)loader).InitializableState);
        }

        // Handlers are attached to each newly built machine. Without them, Fire would change the
        // state but leave the properties and the success flag untouched.
        _stateMachine.TransitionCompleted += BuilderOnTransitionCompleted;
        // Any fired pair with no entry for the current state goes here. Without this subscription
        // the setters would keep returning the outcome of an earlier event.
        _stateMachine.TransitionDeclined += BuilderOnTransitionDeclined;
        // This handler only logs. It does not write _lastTransitionSuccessful, so the flag still
        // holds whatever the last completed or declined event left in it.
        _stateMachine.TransitionExceptionThrown += BuilderTransitionExceptionThrown;

        // The machine is started here, so SetElectrode1To, SetElectrode2To and SetElectrodeRTo act
        // on it as soon as the object is built or loaded.
        _stateMachine.Start();
    }

     /// <summary>
     /// Runs for each accepted event. It is the only place that moves the state into Electrode1,
     /// Electrode2, ElectrodeR and ScriptConnectionType; IsComplete and the acceptable sets are
     /// written by the entry's own actions instead.
     /// </summary>
     private void BuilderOnTransitionCompleted(
        object? sender, Appccelerate.StateMachine.AsyncMachine.Events.TransitionCompletedEventArgs<ElectrodeState, ElectrodeTransition> e)
    {
        // Only this handler and the declined handler write the flag, so it gives the outcome of
        // the most recent event that reached one of them.
        _lastTransitionSuccessful = true;

        // The public setters do not move the machine. Any value written from outside is replaced
        // here on the next accepted transition. A declined event leaves all three as they were.
        Electrode1 = e.NewStateId.Electrode1;
        // A shared electrode receives the combined value, for example
        // ReferenceElectrodeOn|CounterElectrodeOn. An equality test against a single mode fails on
        // it, which is why ResolveScriptString uses HasFlag.
        Electrode2 = e.NewStateId.Electrode2;
        // Across the table's target states, R only ever holds Off, WorkingElectrodeOn or
        // CounterElectrodeOn, so this property takes no other value after an accepted transition.
        ElectrodeR = e.NewStateId.ElectrodeR;

        // This is computed from the properties just assigned, so those three assignments must stay
        // before it.
        ScriptConnectionType = ResolveScriptString(Electrode1, Electrode2, ElectrodeR);
    }

    /// <summary>
    /// Every entry except the five that finish a layout calls this, so leaving a complete layout
    /// always clears the flag.
    /// </summary>
    private void SetToCompleteToFalse()
    {
        // Runs as the first Execute action of its entry, before SetAcceptableTrasitions. Every
        // entry that does not call SetToCompleteToTrue calls this, including each entry that
        // leaves one of the five complete layouts.
        IsComplete = false;
    }

    /// <summary>
    /// Fifteen entries call this: three for each of the five complete layouts, one for each role
    /// that can be the last one added. Each of them also restricts every electrode to the reverse
    /// of its current role.
    /// </summary>
    private void SetToCompleteToTrue()
    {
        // The completed handler sets ScriptConnectionType from the same target triple during the
        // same accepted event, so after any of these entries both values describe the same
        // finished layout.
        IsComplete = true;
    }

    /// <summary>
    /// Raised when the current state has no entry for the fired (electrode, mode) pair. Examples
    /// are a role the electrode already holds, or a role that another layout needs freed first. The
    /// state, the properties, IsComplete and the acceptable sets all stay as they were, because no
    /// transition action runs.
    /// </summary>
    private void BuilderOnTransitionDeclined(
        object? sender, Appccelerate.StateMachine.AsyncMachine.Events.TransitionEventArgs<ElectrodeState, ElectrodeTransition> e)
    {
        // The setter that fired this event returns false. A declined event runs no entry actions,
        // so Electrode1, Electrode2, ElectrodeR, IsComplete and the acceptable sets keep their
        // previous values.
        _lastTransitionSuccessful = false;

        // The message carries the current state triple and the declined (electrode, mode) pair, so
        // repeated warnings show which requests the table does not accept from that state.
        _logger?.LogWarning(
            "{This}: Transition failed: state: {@State}, event: {@Event}", nameof(PotentioStaticStateMachine), e.StateId, e.EventId);
    }

    /// <summary>
    /// Logs the state and event involved. Unlike the declined handler, this message carries no
    /// class-name prefix.
    /// </summary>
    private void BuilderTransitionExceptionThrown(
        object? sender, Appccelerate.StateMachine.AsyncMachine.Events.TransitionExceptionEventArgs<ElectrodeState, ElectrodeTransition> e)
    {
        // The exception object is passed first, so providers record its details alongside the
        // state and event.
        _logger?.LogError(
            e.Exception, "Exception thrown state: {@State}, event: {@Event}", e.StateId, e.EventId);
    }

    /// <summary>
    /// Turns one setter call into one or more single-role events for the given electrode.
    /// </summary>
    private void FireChange(
        ElectrodeModeEnum electrodeMode, 
        ElectrodeTypeEnum electrodeTypeEnum)
    {
        // Each set bit of the requested mode is fired as its own event. Bits fire in the ascending
        // numeric order that Enum.GetValues returns, not in the order the caller combined them. A
        // combined request such as PotentialSensor | Counter therefore passes through an
        // intermediate state. The table defines both intermediate states for every electrode that
        // can carry both roles, so the request ends in the same state whichever bit fires first.
        // If a bit is declined, the state stays as it was and the next bit is still fired from
        // there.
        foreach (ElectrodeModeEnum flag in Enum.GetValues(typeof(ElectrodeModeEnum)).Cast<ElectrodeModeEnum>())
        {
            // None is skipped because no entry in the table is keyed on a None mode, so firing it
            // could only be declined and logged as a warning. A request of None alone fires
            // nothing and leaves _lastTransitionSuccessful as the previous call left it.
            if (electrodeMode.HasFlag(flag) && flag != ElectrodeModeEnum.Off)
            {
                // Each call creates a new ElectrodeTransition for one electrode and one flag. One
                // setter call can therefore produce one event per set flag, and each of them is
                // accepted or declined on its own.
                _stateMachine.Fire(new ElectrodeTransition(electrodeTypeEnum, flag));
            }
        }
    }

    /// <summary>
    /// The five patterns match exactly the five layouts where the table sets IsComplete, and no
    /// other state in the table satisfies any of them. After an accepted transition, the string is
    /// therefore empty exactly when IsComplete is false. For example, (Working, PotentialSensor,
    /// Counter) fails the first test because electrode 2 lacks Counter, and it yields "1vsR".
    /// </summary>
    private string ResolveScriptString(ElectrodeModeEnum electrode1, ElectrodeModeEnum electrode2, ElectrodeModeEnum electrodeR)
    {
        // Electrode 2 must hold both PotentialSensor and Counter. (Working, PotentialSensor,
        // Counter) misses this and falls through to the next test.
        if (electrode1.HasFlag(ElectrodeModeEnum.WorkingElectrodeOn) && electrode2.HasFlag(ElectrodeModeEnum.CounterElectrodeOn) && electrode2.HasFlag(ElectrodeModeEnum.ReferenceElectrodeOn))
        {
            // Working on 1 and both roles on 2, with R unused. Completing entries only set Working
            // on electrode 1 in this layout and the 1vsR layout, and this test is checked first.
            return "1vs2";
        }
        // Working on 1, ReferenceElectrodeOn on 2 and Counter on R. The (Working,
        // ReferenceElectrodeOn|CounterElectrodeOn, Off) layout already returned above, so it never
        // reaches this test.
        if (electrode1.HasFlag(ElectrodeModeEnum.WorkingElectrodeOn) && electrode2.HasFlag(ElectrodeModeEnum.ReferenceElectrodeOn) && electrodeR.HasFlag(ElectrodeModeEnum.CounterElectrodeOn))
        {
            // This is the only complete layout where all three electrodes hold a role and
            // electrode 1 holds Working.
            return "1vsR";
        }
        // The roles of electrodes 1 and 2 are swapped compared with 1vsR: ReferenceElectrodeOn on
        // 1, Working on 2 and Counter on R.
        if (electrode1.HasFlag(ElectrodeModeEnum.ReferenceElectrodeOn) && electrode2.HasFlag(ElectrodeModeEnum.WorkingElectrodeOn) && electrodeR.HasFlag(ElectrodeModeEnum.CounterElectrodeOn))
        {
            // Reached from the table only through the three completing entries that add
            // ReferenceElectrodeOn on 1, Working on 2 or Counter on R last.
            return "2vsR";
        }
        // Both shared roles on electrode 1 and Working on R, with electrode 2 unused. Its
        // completing entries offer electrode 2 nothing.
        if (electrode1.HasFlag(ElectrodeModeEnum.ReferenceElectrodeOn) && electrode1.HasFlag(ElectrodeModeEnum.CounterElectrodeOn) && electrodeR.HasFlag(ElectrodeModeEnum.WorkingElectrodeOn))
        {
            // Electrode 1 holds the combined ReferenceElectrodeOn|CounterElectrodeOn value here,
            // which HasFlag matches for each role separately.
            return "Rvs1";
        }
        // This is the mirror of the Rvs1 test, with both shared roles on electrode 2 and Working
        // on R.
        if (electrode2.HasFlag(ElectrodeModeEnum.ReferenceElectrodeOn) && electrode2.HasFlag(ElectrodeModeEnum.CounterElectrodeOn) && electrodeR.HasFlag(ElectrodeModeEnum.WorkingElectrodeOn))
        {
            // This is the last pattern tried. A triple that matches none of the five tests falls
            // through to the empty string below.
            return "Rvs2";
        }

        // Returned for every incomplete layout, including the empty start state.
        return string.Empty;
    }

    /// <summary>
    /// These sets tell callers which events each electrode's current state accepts next. FireChange
    /// never consults them; only the table decides whether an event is accepted.
    /// </summary>
    private void SetAcceptableTrasitions(ElectrodeModeEnum electrode1, ElectrodeModeEnum electrode2, ElectrodeModeEnum electrodeR)
    {
        // The three sets are always replaced together, so they describe a single state. A combined
        // value such as ReferenceElectrodeOn|CounterElectrodeOff means that electrode may either
        // add ReferenceElectrodeOn or remove Counter.
        AcceptableTransitionsElectrode1 = electrode1;
        // Off here means electrode 2 is offered no event at all. Off is the value passed for the
        // electrode a one-electrode-sharing layout leaves unused, for example electrode 2 in Rvs1.
        AcceptableTransitionsElectrode2 = electrode2;
        // Only WorkingElectrodeOn, CounterElectrodeOn, their Off modes, combinations of these, or
        // Off are ever passed for R, matching the roles R can hold.
        AcceptableTransitionsElectrodeR = electrodeR;
    }
}
