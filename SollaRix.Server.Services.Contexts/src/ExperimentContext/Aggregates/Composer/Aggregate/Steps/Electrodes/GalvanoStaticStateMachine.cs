/*
 * Tracks which mode each of three electrodes (Electrode1, Electrode2, ElectrodeR) is in, allowing
 * only the changes listed in an Appccelerate passive state machine. Its states are triples of
 * electrode modes, and its events pair one electrode with one mode. The Set*To methods split a
 * requested mode into one event per flag and return a success flag that the completed and declined
 * handlers write. Each table row's actions set IsComplete and the modes each electrode may take
 * next, and the completed handler copies the new triple into the electrode properties and derives
 * the script connection label. SaveState hands the running machine to a saver, while LoadState
 * builds a new machine and replays the saved modes into it.
 */
using Appccelerate.StateMachine;
using Appccelerate.StateMachine.AsyncMachine;
using Appccelerate.StateMachine.AsyncMachine.Events;
using Appccelerate.StateMachine.Machine;
using Appccelerate.StateMachine.Persistence;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Electrodes;
//https://appccelerate.github.io/statemachine/api/Appccelerate.StateMachine.AsyncMachine.StateMachineDefinitionBuilder-2.html
public class GalvanoStaticStateMachine : IStateMachineElectrodeConnection
{
    /// <summary>
    /// Written only by the completed and declined handlers and read back by the three Set*To
    /// methods; it starts false, and a call that fires no event returns whatever the call before
    /// left here.
    /// </summary>
    bool _lastTransitionSuccessful;
    /// <summary>
    /// Read by the handlers at each event, so a logger passed to SetLogger applies to later events,
    /// including those of a machine rebuilt by LoadState.
    /// </summary>
    private ILogger _logger;

    /// <summary>
    /// Replaced wholesale by every InitStateMachine call. The table refers to the same state
    /// through separately built ElectrodeState values, so ElectrodeState and ElectrodeTransition
    /// have to compare by value for the rows to link up.
    /// </summary>
    AsyncPassiveStateMachine<ElectrodeState, ElectrodeTransition> _stateMachine;

    /// <summary>
    /// Builds and starts the machine in the empty state, with all three electrodes Off and the
    /// acceptable modes set to the empty state's set.
    /// </summary>
    public GalvanoStaticStateMachine(ILogger logger)
    {
        _logger = logger;
        InitStateMachine();
    }
    /// <summary>
    /// Set true only by rows that enter one of the three pairings (Electrode1 working with
    /// Electrode2 counter, Electrode1 counter with ElectrodeR working, Electrode2 counter with
    /// ElectrodeR working), and set false by every other row; assigning it directly does not move
    /// the machine.
    /// </summary>
    public bool IsComplete { get; set; }
    /// <summary>
    /// Set by the completed handler through ResolveScriptString; it stays null until a transition
    /// completes.
    /// </summary>
    public string ScriptConnectionType { get; set; }
    /// <summary>
    /// Electrode1, Electrode2 and ElectrodeR mirror the machine only as of the last completed
    /// transition; writing them does not change the machine's state.
    /// </summary>
    public ElectrodeModeEnum Electrode1 { get; set; }
    public ElectrodeModeEnum Electrode2 { get; set; }
    public ElectrodeModeEnum ElectrodeR { get; set; }
    /// <summary>
    /// Name the modes each electrode may be sent to next, as set by the row last taken. For
    /// example, after Electrode1 turns WorkingElectrodeOn from the empty state they are
    /// WorkingElectrodeOff, CounterElectrodeOn and Off. FireChange does not consult them; the
    /// machine's table alone decides whether an event is taken.
    /// </summary>
    public ElectrodeModeEnum AcceptableTransitionsElectrode1 { get; private set; }
    public ElectrodeModeEnum AcceptableTransitionsElectrode2 { get; private set; }
    public ElectrodeModeEnum AcceptableTransitionsElectrodeR { get; private set; }

    /// <summary>
    /// Requests a mode for Electrode1 and returns the flag as the handlers left it. From the empty
    /// state, WorkingElectrodeOn or CounterElectrodeOn is taken; WorkingElectrodeOn is also taken
    /// once Electrode2 is counter, which completes the pairing.
    /// </summary>
    public bool SetElectrode1To(ElectrodeModeEnum electrodeMode)
    {
        FireChange(electrodeMode, ElectrodeTypeEnum.Electrode1);
        return _lastTransitionSuccessful;
    }

    /// <summary>
    /// Same as SetElectrode1To for Electrode2. The table only lets Electrode2 take or drop
    /// CounterElectrodeOn.
    /// </summary>
    public bool SetElectrode2To(ElectrodeModeEnum electrodeMode)
    {
        FireChange(electrodeMode, ElectrodeTypeEnum.Electrode2);
        return _lastTransitionSuccessful;
    }

    /// <summary>
    /// ElectrodeR only takes or drops WorkingElectrodeOn in the table, so events for other modes
    /// find no row and are declined. From (WorkingElectrodeOn, CounterElectrodeOn, Off), even
    /// WorkingElectrodeOn is declined, because no row leaves that state on an ElectrodeR event.
    /// </summary>
    public bool SetElectrodeRTo(ElectrodeModeEnum electrodeMode)
    {
        FireChange(electrodeMode, ElectrodeTypeEnum.ElectrodeR);
        return _lastTransitionSuccessful;
    }

    /// <summary>
    /// Blocks the calling thread until the machine has written its state to the saver.
    /// </summary>
    public void SaveState(IAsyncStateMachineSaver<ElectrodeState, ElectrodeTransition> saver) =>
        _stateMachine.Save(saver).GetAwaiter().GetResult();

    /// <summary>
    /// Builds a fresh machine at the loader's state in place of the current one, with handlers
    /// attached anew.
    /// </summary>
    public void LoadState(
        IAsyncStateMachineLoader<ElectrodeState, ElectrodeTransition> loader) =>
        InitStateMachine(loader);

    public void SetLogger(ILogger logger) => _logger = logger;

    /// <summary>
    /// Builds the transition table, presets the acceptable modes, creates the machine, replays a
    /// loaded state when a loader is given, then attaches the handlers and starts the machine. A
    /// null loader leaves the machine in the empty state.
    /// </summary>
    private void InitStateMachine(IAsyncStateMachineLoader<ElectrodeState, ElectrodeTransition> loader = null)
    {
        // Each block below is one row: from a state, on one electrode/mode event, go to the target
        // state, then run the two actions in order (the IsComplete setter, then the acceptable
        // modes for the target). Every row changes exactly one electrode, and every row that turns
        // a mode on has a matching row that turns it off and leads back to the state it came from.
        var lStateConfiguration = new StateMachineDefinitionBuilder<ElectrodeState, ElectrodeTransition>();
        lStateConfiguration
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode1, ElectrodeModeEnum.WorkingElectrodeOn)).Goto(
                new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .Execute(SetToCompleteToFalse)
            .Execute(() => SetAcceptableTransitions(ElectrodeModeEnum.WorkingElectrodeOff,
                ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off));

        lStateConfiguration
            .In(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.Off
                , ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode1, ElectrodeModeEnum.WorkingElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, 
                ElectrodeModeEnum.Off, ElectrodeModeEnum.Off))
            .Execute(SetToCompleteToFalse)
            .Execute(() => SetAcceptableTransitions(
                ElectrodeModeEnum.CounterElectrodeOn | ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.CounterElectrodeOn,
                ElectrodeModeEnum.WorkingElectrodeOn));

        lStateConfiguration
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off,
                ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.CounterElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn,
                ElectrodeModeEnum.Off))
            .Execute(SetToCompleteToFalse)
            .Execute(() => SetAcceptableTransitions(ElectrodeModeEnum.WorkingElectrodeOn, 
                ElectrodeModeEnum.CounterElectrodeOff,ElectrodeModeEnum.WorkingElectrodeOn));
        
        lStateConfiguration
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn,
                ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.CounterElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off,
                ElectrodeModeEnum.Off))
            .Execute(SetToCompleteToFalse)
            .Execute(() => SetAcceptableTransitions(ElectrodeModeEnum.CounterElectrodeOn | ElectrodeModeEnum.WorkingElectrodeOn, 
                ElectrodeModeEnum.CounterElectrodeOn,ElectrodeModeEnum.WorkingElectrodeOn));

        lStateConfiguration
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off,
                ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode1, ElectrodeModeEnum.CounterElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off,
                ElectrodeModeEnum.Off))
            .Execute(SetToCompleteToFalse)
            .Execute(() => SetAcceptableTransitions(ElectrodeModeEnum.CounterElectrodeOff, 
                ElectrodeModeEnum.Off,ElectrodeModeEnum.WorkingElectrodeOn));

        lStateConfiguration
            .In(new ElectrodeState(ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off,
                ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode1, ElectrodeModeEnum.CounterElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off,
                ElectrodeModeEnum.Off))
            .Execute(SetToCompleteToFalse)
            .Execute(() => SetAcceptableTransitions(ElectrodeModeEnum.CounterElectrodeOn | ElectrodeModeEnum.WorkingElectrodeOn, 
                ElectrodeModeEnum.CounterElectrodeOn,ElectrodeModeEnum.WorkingElectrodeOn));

        lStateConfiguration
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off,
                ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.ElectrodeR, ElectrodeModeEnum.WorkingElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off,
                ElectrodeModeEnum.WorkingElectrodeOn))
            .Execute(SetToCompleteToFalse)
            .Execute(() => SetAcceptableTransitions(ElectrodeModeEnum.CounterElectrodeOn, 
                ElectrodeModeEnum.CounterElectrodeOn,ElectrodeModeEnum.WorkingElectrodeOff));

        lStateConfiguration
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off,
                ElectrodeModeEnum.WorkingElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.ElectrodeR, ElectrodeModeEnum.WorkingElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off,
                ElectrodeModeEnum.Off))
            .Execute(SetToCompleteToFalse)
            .Execute(() => SetAcceptableTransitions(ElectrodeModeEnum.CounterElectrodeOn | ElectrodeModeEnum.WorkingElectrodeOn, 
                ElectrodeModeEnum.CounterElectrodeOn,ElectrodeModeEnum.WorkingElectrodeOn));

        // Completes the pairing of Electrode1 as working and Electrode2 as counter. The next row
        // undoes it, and the row after that reaches the same pairing by adding Electrode1 second.
        // In the complete state, only removals are accepted and ElectrodeR is held at Off.
        lStateConfiguration
            .In(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.Off,
                ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.CounterElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.CounterElectrodeOn,
                ElectrodeModeEnum.Off))
            .Execute(SetToCompleteToTrue)
            .Execute(() => SetAcceptableTransitions(
                ElectrodeModeEnum.WorkingElectrodeOff, ElectrodeModeEnum.CounterElectrodeOff,
                ElectrodeModeEnum.Off));

        lStateConfiguration
            .In(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn,ElectrodeModeEnum.CounterElectrodeOn,
                ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.CounterElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.Off,
                ElectrodeModeEnum.Off))
            .Execute(SetToCompleteToFalse)
            .Execute(() => SetAcceptableTransitions(
                ElectrodeModeEnum.WorkingElectrodeOff, ElectrodeModeEnum.CounterElectrodeOn,
                ElectrodeModeEnum.Off));

        lStateConfiguration
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn,
                ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode1, ElectrodeModeEnum.WorkingElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn,ElectrodeModeEnum.CounterElectrodeOn,
                ElectrodeModeEnum.Off))
            .Execute(SetToCompleteToTrue)
            .Execute(() => SetAcceptableTransitions(
                ElectrodeModeEnum.WorkingElectrodeOff, ElectrodeModeEnum.CounterElectrodeOff,
                ElectrodeModeEnum.Off));

        lStateConfiguration
            .In(new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.CounterElectrodeOn,
                ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode1, ElectrodeModeEnum.WorkingElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn,
                ElectrodeModeEnum.Off))
            .Execute(SetToCompleteToFalse)
            .Execute(() =>
                SetAcceptableTransitions(ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.CounterElectrodeOff,
                    ElectrodeModeEnum.WorkingElectrodeOn));

        // Completes the pairing of Electrode1 as counter and ElectrodeR as working, here by adding
        // ElectrodeR second; a later row reaches it by adding Electrode1 second. Electrode2 is
        // held at Off.
        lStateConfiguration
            .In(new ElectrodeState(ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off,
                ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.ElectrodeR, ElectrodeModeEnum.WorkingElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off,
                ElectrodeModeEnum.WorkingElectrodeOn))
            .Execute(SetToCompleteToTrue)
            .Execute(() =>
                SetAcceptableTransitions(ElectrodeModeEnum.CounterElectrodeOff, ElectrodeModeEnum.Off,
                    ElectrodeModeEnum.WorkingElectrodeOff));

        lStateConfiguration
            .In(new ElectrodeState(ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off, 
                ElectrodeModeEnum.WorkingElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.ElectrodeR, ElectrodeModeEnum.WorkingElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off, 
                ElectrodeModeEnum.Off))
            .Execute(SetToCompleteToFalse)
            .Execute(() => SetAcceptableTransitions(
                ElectrodeModeEnum.CounterElectrodeOff, ElectrodeModeEnum.Off,
                ElectrodeModeEnum.WorkingElectrodeOn));

        lStateConfiguration
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, 
                ElectrodeModeEnum.WorkingElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode1, ElectrodeModeEnum.CounterElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off, 
                ElectrodeModeEnum.WorkingElectrodeOn))
            .Execute(SetToCompleteToTrue)
            .Execute(() => SetAcceptableTransitions(
                ElectrodeModeEnum.CounterElectrodeOff, ElectrodeModeEnum.Off,
                ElectrodeModeEnum.WorkingElectrodeOff));

        lStateConfiguration
            .In(new ElectrodeState(ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.Off,
                ElectrodeModeEnum.WorkingElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode1, ElectrodeModeEnum.CounterElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, 
                ElectrodeModeEnum.WorkingElectrodeOn))
            .Execute(SetToCompleteToFalse)
            .Execute(() => SetAcceptableTransitions(
                ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.WorkingElectrodeOff));

        // Completes the pairing of Electrode2 as counter and ElectrodeR as working. With this
        // pairing, the table has no state where all three electrodes are on, and none where two
        // electrodes hold the same mode.
        lStateConfiguration
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn, 
                ElectrodeModeEnum.Off))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.ElectrodeR, ElectrodeModeEnum.WorkingElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn, 
                ElectrodeModeEnum.WorkingElectrodeOn))
            .Execute(SetToCompleteToTrue)
            .Execute(() => SetAcceptableTransitions(
                ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOff,
                ElectrodeModeEnum.WorkingElectrodeOff));

        lStateConfiguration
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn, 
                 ElectrodeModeEnum.WorkingElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.ElectrodeR, ElectrodeModeEnum.WorkingElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn, 
                ElectrodeModeEnum.Off))
            .Execute(SetToCompleteToFalse)
            .Execute(() => SetAcceptableTransitions(
                ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.CounterElectrodeOff,
                ElectrodeModeEnum.WorkingElectrodeOn));

        lStateConfiguration
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, 
                 ElectrodeModeEnum.WorkingElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.CounterElectrodeOn))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn, 
                ElectrodeModeEnum.WorkingElectrodeOn))
            .Execute(SetToCompleteToTrue)
            .Execute(() => SetAcceptableTransitions(
                ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOff,
                ElectrodeModeEnum.WorkingElectrodeOff));

        lStateConfiguration
            .In(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.CounterElectrodeOn, 
                 ElectrodeModeEnum.WorkingElectrodeOn))
            .On(new ElectrodeTransition(ElectrodeTypeEnum.Electrode2, ElectrodeModeEnum.CounterElectrodeOff))
            .Goto(new ElectrodeState(ElectrodeModeEnum.Off, ElectrodeModeEnum.Off, 
                ElectrodeModeEnum.WorkingElectrodeOn))
            .Execute(SetToCompleteToFalse)
            .Execute(() => SetAcceptableTransitions(
                ElectrodeModeEnum.CounterElectrodeOn, ElectrodeModeEnum.CounterElectrodeOn,
                ElectrodeModeEnum.WorkingElectrodeOff));


        // Acceptable modes of the empty state, matching the initial state below. Electrode1 gets
        // both flags because the empty state has a row for each of them on Electrode1. On
        // LoadState this also resets the sets before the replay, and the replayed rows then
        // overwrite them.
        SetAcceptableTransitions(ElectrodeModeEnum.CounterElectrodeOn | ElectrodeModeEnum.WorkingElectrodeOn, ElectrodeModeEnum.CounterElectrodeOn, 
            ElectrodeModeEnum.WorkingElectrodeOn);

        lStateConfiguration.WithInitialState(new ElectrodeState(ElectrodeModeEnum.Off,
            ElectrodeModeEnum.Off, ElectrodeModeEnum.Off));

        _stateMachine = lStateConfiguration.Build().CreatePassiveStateMachine();

        // LoadState rebuilds the whole machine and fires the roles of the saved state into it from
        // the empty state, those of Electrode1, Electrode2 and ElectrodeR in turn (the table reaches
        // every state in this order). The events wait for Start, so the transitions set IsComplete,
        // the electrodes, the script label and the acceptable roles of the loaded state.
        if(loader!=null)
        {
            // Blocks on the loader and keeps only the current state's three modes. The replay goes
            // through the same FireChange path as the Set*To calls, so a loaded state is only
            // reproduced if single-electrode steps from the empty state reach it.
            var state = loader.LoadCurrentState().GetAwaiter().GetResult().ExtractOrThrow();
            // If none of the three saved modes holds a flag besides Off, nothing fires. The
            // electrode properties, IsComplete and ScriptConnectionType then keep the values they
            // had before the load, while the acceptable modes are back at the empty state's set.
            FireChange(state.Electrode1, ElectrodeTypeEnum.Electrode1);
            FireChange(state.Electrode2, ElectrodeTypeEnum.Electrode2);
            FireChange(state.ElectrodeR, ElectrodeTypeEnum.ElectrodeR);
        }

        // The handlers must be attached before Start. If Start came first, the queued replay would
        // run without the completed handler, and the electrode properties and script label would
        // not follow the loaded state.
        _stateMachine.TransitionCompleted += StateMachineOnTransitionCompleted;

        // Attach a logger to transition declined event.
        _stateMachine.TransitionDeclined += StateMachineOnTransitionDeclined;

        // Attach a logger to transition exception thrown event.
        _stateMachine.TransitionExceptionThrown += StateMachineTransitionExceptionThrown;

        // Start the state machine.
        _stateMachine.Start();
    }

    /// <summary>
    /// Logs an exception raised while handling an event, together with the state and event
    /// involved; it does not touch _lastTransitionSuccessful.
    /// </summary>
    private void StateMachineTransitionExceptionThrown(object sender, TransitionExceptionEventArgs<ElectrodeState, ElectrodeTransition> e)
    {
        _logger.LogError(e.Exception, "{This}: Exception thrown:  state: {@State}, event: {@Event}",
            $"{nameof(GalvanoStaticStateMachine)}", e.StateId,e.EventId);
    }

    /// <summary>
    /// Marks the last event successful and copies the target triple into the public electrode
    /// properties before deriving the label, so ResolveScriptString sees the new modes.
    /// </summary>
    private void StateMachineOnTransitionCompleted(object sender, TransitionCompletedEventArgs<ElectrodeState, ElectrodeTransition> e)
    {
        _lastTransitionSuccessful = true;
        Electrode1 = e.NewStateId.Electrode1;
        Electrode2 = e.NewStateId.Electrode2;
        ElectrodeR = e.NewStateId.ElectrodeR;
        ScriptConnectionType = ResolveScriptString(Electrode1, Electrode2, ElectrodeR);
    }

    /// <summary>
    /// Runs when the current state has no row for the fired event. The state and the public
    /// properties stay as they were, and only the flag and a warning record the refusal.
    /// </summary>
    private void StateMachineOnTransitionDeclined(object? sender, TransitionEventArgs<ElectrodeState, ElectrodeTransition> e)
    {
        _lastTransitionSuccessful = false;
        _logger.LogWarning("Transition failed: state: {@State}, event: {@Event}", e.StateId, e.EventId);
    }

    /// <summary>
    /// One of these two setters runs as the first action of every row, before the acceptable modes
    /// are set.
    /// </summary>
    private void SetToCompleteToFalse()
    {
        IsComplete = false;
    }

    private void SetToCompleteToTrue()
    {
        IsComplete = true;
    }

    /// <summary>
    /// Splits electrodeMode into enum members: each member other than Off whose bits are all set in
    /// electrodeMode is fired as its own event, in the order Enum.GetValues returns them. Each
    /// event runs against the state left by the one before. So asking Electrode1 for
    /// CounterElectrodeOn | WorkingElectrodeOn from the empty state takes one row, then has the
    /// other declined, leaving the flag false.
    /// </summary>
    private void FireChange(ElectrodeModeEnum electrodeMode, ElectrodeTypeEnum electrodeTypeEnum)
    {
        foreach (ElectrodeModeEnum element in Enum.GetValues(typeof(ElectrodeModeEnum)).Cast<ElectrodeModeEnum>())
        {
            if (electrodeMode.HasFlag(element) && element!=ElectrodeModeEnum.Off)
            {
                _stateMachine.Fire(new ElectrodeTransition(electrodeTypeEnum, element));
            }
        }
    }

    /// <summary>
    /// Tests the checks in order and returns the first match, or an empty string when none matches.
    /// For example, (WorkingElectrodeOn, CounterElectrodeOn, Off) gives "1vs2" at the first check.
    /// </summary>
    private string ResolveScriptString(ElectrodeModeEnum electrode1, ElectrodeModeEnum electrode2,
        ElectrodeModeEnum electrodeR)
    {
        if(electrode1.HasFlag(ElectrodeModeEnum.WorkingElectrodeOn) && electrode2.HasFlag(ElectrodeModeEnum.CounterElectrodeOn))
            return "1vs2";

        if (electrode1.HasFlag(ElectrodeModeEnum.WorkingElectrodeOn) && electrode2.HasFlag(ElectrodeModeEnum.CounterElectrodeOn) && 
            electrodeR.HasFlag(ElectrodeModeEnum.ReferenceElectrodeOn))
            return "1vsR";

        if (electrode1.HasFlag(ElectrodeModeEnum.CounterElectrodeOn) && electrode2.HasFlag(ElectrodeModeEnum.WorkingElectrodeOn) &&
            electrodeR.HasFlag(ElectrodeModeEnum.ReferenceElectrodeOn))
            return "2vsR";

        // Matches the pairing of Electrode1 as counter and ElectrodeR as working, which two rows
        // mark complete; the next check does the same for Electrode2 as counter.
        if (electrode1.HasFlag(ElectrodeModeEnum.CounterElectrodeOn) && electrodeR.HasFlag(ElectrodeModeEnum.WorkingElectrodeOn))
            return "Rvs1";

        if (electrode2.HasFlag(ElectrodeModeEnum.CounterElectrodeOn) && electrodeR.HasFlag(ElectrodeModeEnum.WorkingElectrodeOn))
            return "Rvs2";

        return string.Empty;
    }

    /// <summary>
    /// Called only from row actions and from the preset in InitStateMachine. It overwrites all
    /// three sets at once, so each row lists a mode for every electrode and uses Off where the
    /// table accepts nothing for that electrode.
    /// </summary>
    private void SetAcceptableTransitions(ElectrodeModeEnum electrode1, ElectrodeModeEnum electrode2,
        ElectrodeModeEnum electrodeR)
    {
        AcceptableTransitionsElectrode1 = electrode1;
        AcceptableTransitionsElectrode2 = electrode2;
        AcceptableTransitionsElectrodeR = electrodeR;
    }
}
