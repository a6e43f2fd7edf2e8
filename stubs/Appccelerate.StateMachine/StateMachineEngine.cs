// Stand-in for Appccelerate.StateMachine (not served): the engine behind every machine kind. It
// handles one event at a time: finds the first transition of the current state or its super states
// whose guard passes, exits states up to the common super state, runs the actions, enters states
// down to the target (its initial or history sub states included) and reports each step to the
// extensions and the machine's events.
using Appccelerate.StateMachine.AsyncMachine;
using Appccelerate.StateMachine.AsyncMachine.States;
using Appccelerate.StateMachine.AsyncMachine.Transitions;
using Appccelerate.StateMachine.Infrastructure;
using Appccelerate.StateMachine.Machine.States;
using Appccelerate.StateMachine.Persistence;

namespace Appccelerate.StateMachine;

internal sealed class StateMachineEngine<TState, TEvent> : IStateMachineInformation<TState, TEvent>
    where TState : notnull
    where TEvent : notnull
{
    private readonly StateMachineDefinition<TState, TEvent> _definition;
    private readonly List<IExtension<TState, TEvent>> _extensions = [];
    private readonly Dictionary<TState, StateDefinition<TState, TEvent>> _history = new();
    private readonly LinkedList<EventInformation<TEvent>> _queue = new();
    private readonly object _queueLock = new();

    public StateMachineEngine(StateMachineDefinition<TState, TEvent> definition, string name)
    {
        _definition = definition;
        Name = name;
    }

    public string Name { get; }

    public StateDefinition<TState, TEvent>? Current { get; private set; }

    public IInitializable<TState> CurrentStateId =>
        Current is null ? Initializable<TState>.UnInitialized() : Initializable<TState>.Initialized(Current.Id);

    public event Action<TState, TEvent, object?>? TransitionBegin;
    public event Action<TState, TEvent, object?>? TransitionDeclined;
    public event Action<TState, TState, TEvent, object?>? TransitionCompleted;
    public event Action<TState, TEvent, object?, Exception>? TransitionExceptionThrown;

    /// <summary>
    /// Set by the machine: whether anyone listens to TransitionExceptionThrown. Without a listener an
    /// exception from an action or guard is thrown to the caller that handles the event.
    /// </summary>
    public Func<bool> HasExceptionListener { get; set; } = () => false;

    public void AddExtension(IExtension<TState, TEvent> extension) => _extensions.Add(extension);

    public void Enqueue(TEvent eventId, object? argument, bool priority = false)
    {
        lock (_queueLock)
        {
            var information = new EventInformation<TEvent>(eventId, argument);
            if (priority)
            {
                _queue.AddFirst(information);
            }
            else
            {
                _queue.AddLast(information);
            }
        }
    }

    public bool TryDequeue(out EventInformation<TEvent> information)
    {
        lock (_queueLock)
        {
            if (_queue.First is null)
            {
                information = null!;
                return false;
            }

            information = _queue.First.Value;
            _queue.RemoveFirst();
            return true;
        }
    }

    /// <summary>
    /// Enters the initial state, unless a loaded state is current already.
    /// </summary>
    public async Task EnterInitialStateAsync()
    {
        if (Current is not null)
        {
            return;
        }

        var context = new TransitionContext<TState, TEvent>(null, Missable<TEvent>.Missing, null);
        var path = new List<StateDefinition<TState, TEvent>>();
        for (var state = _definition.InitialState; state is not null; state = state.Super)
        {
            path.Insert(0, state);
        }

        StateDefinition<TState, TEvent>? leaf = null;
        foreach (var state in path)
        {
            await EnterAsync(state, context).ConfigureAwait(false);
            leaf = state;
        }

        leaf = await EnterSubStatesAsync(leaf!, context).ConfigureAwait(false);
        await SwitchStateAsync(leaf, context).ConfigureAwait(false);
    }

    public async Task HandleAsync(EventInformation<TEvent> information)
    {
        var eventId = information.EventId;
        var argument = information.EventArgument;
        foreach (var extension in _extensions)
        {
            await extension.FiringEvent(this, ref eventId, ref argument).ConfigureAwait(false);
        }

        var current = Current ?? throw new InvalidOperationException("The state machine has no current state.");
        TransitionBegin?.Invoke(current.Id, eventId, argument);
        var context = new TransitionContext<TState, TEvent>(current, new Missable<TEvent>(eventId), argument);

        for (var state = current; state is not null; state = state.Super)
        {
            if (!state.Transitions.TryGetValue(eventId, out var transitions))
            {
                continue;
            }

            foreach (var transition in transitions)
            {
                bool guardPassed;
                try
                {
                    guardPassed = transition.Guard is null || await transition.Guard(argument).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    var exception = e;
                    foreach (var extension in _extensions)
                    {
                        await extension.HandlingGuardException(this, transition, context, ref exception).ConfigureAwait(false);
                    }

                    ReportException(current.Id, eventId, argument, exception);
                    return;
                }

                if (!guardPassed)
                {
                    foreach (var extension in _extensions)
                    {
                        await extension.SkippedTransition(this, transition, context).ConfigureAwait(false);
                    }

                    continue;
                }

                await ExecuteAsync(transition, context, eventId, argument).ConfigureAwait(false);
                return;
            }
        }

        TransitionDeclined?.Invoke(current.Id, eventId, argument);
    }

    private async Task ExecuteAsync(TransitionDefinition<TState, TEvent> transition, TransitionContext<TState, TEvent> context, TEvent eventId, object? argument)
    {
        var source = Current!;
        foreach (var extension in _extensions)
        {
            await extension.ExecutingTransition(this, transition, context).ConfigureAwait(false);
        }

        var target = transition.TargetState;
        if (target is null)
        {
            await RunActionsAsync(transition.Actions, source, eventId, argument).ConfigureAwait(false);
        }
        else
        {
            // The common super state is left neither for a self transition nor for one between
            // siblings: everything below it is exited and entered again.
            var commonSuper = CommonSuperState(transition.SourceState, target);
            for (var state = source; state is not null && state != commonSuper; state = state.Super)
            {
                Exit(state);
            }

            await RunActionsAsync(transition.Actions, source, eventId, argument).ConfigureAwait(false);

            var path = new List<StateDefinition<TState, TEvent>>();
            for (var state = target; state is not null && state != commonSuper; state = state.Super)
            {
                path.Insert(0, state);
            }

            foreach (var state in path)
            {
                await EnterAsync(state, context).ConfigureAwait(false);
            }

            var leaf = await EnterSubStatesAsync(target, context).ConfigureAwait(false);
            await SwitchStateAsync(leaf, context).ConfigureAwait(false);
        }

        foreach (var extension in _extensions)
        {
            await extension.ExecutedTransition(this, transition, context).ConfigureAwait(false);
        }

        TransitionCompleted?.Invoke(Current!.Id, source.Id, eventId, argument);
    }

    private static StateDefinition<TState, TEvent>? CommonSuperState(StateDefinition<TState, TEvent> source, StateDefinition<TState, TEvent> target)
    {
        for (var candidate = source.Super; candidate is not null; candidate = candidate.Super)
        {
            for (var state = target.Super; state is not null; state = state.Super)
            {
                if (state == candidate)
                {
                    return candidate;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Below an entered super state: its deep history goes straight to the last active innermost
    /// state, shallow history to the last active sub state, otherwise the initial sub state.
    /// </summary>
    private async Task<StateDefinition<TState, TEvent>> EnterSubStatesAsync(StateDefinition<TState, TEvent> state, TransitionContext<TState, TEvent> context)
    {
        while (state.InitialSubState is not null)
        {
            if (state.HistoryType != HistoryType.None && _history.TryGetValue(state.Id, out var last))
            {
                var path = new List<StateDefinition<TState, TEvent>>();
                for (var s = last; s is not null && s != state; s = s.Super)
                {
                    path.Insert(0, s);
                }

                foreach (var s in path)
                {
                    await EnterAsync(s, context).ConfigureAwait(false);
                }

                state = last;
            }
            else
            {
                state = state.InitialSubState;
                await EnterAsync(state, context).ConfigureAwait(false);
            }
        }

        return state;
    }

    private async Task EnterAsync(StateDefinition<TState, TEvent> state, TransitionContext<TState, TEvent> context)
    {
        foreach (var extension in _extensions)
        {
            await extension.EnteringState(this, state, context).ConfigureAwait(false);
        }

        foreach (var action in state.EntryActions)
        {
            try
            {
                await action(context.EventArgument).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                var exception = e;
                foreach (var extension in _extensions)
                {
                    await extension.HandlingEntryActionException(this, state, context, ref exception).ConfigureAwait(false);
                }

                ReportException(state.Id, context, exception);
            }
        }
    }

    /// <summary>
    /// Leaving a state here only records history: no exit actions run and no extension hears of it,
    /// unlike Appccelerate, which runs the exit actions of each state it leaves.
    /// </summary>
    private void Exit(StateDefinition<TState, TEvent> state)
    {
        // Each super state remembers what was active below it: the direct sub state for shallow
        // history, the innermost state for deep history.
        if (state.Super is { HistoryType: not HistoryType.None } super)
        {
            _history[super.Id] = super.HistoryType == HistoryType.Deep ? Current! : state;
        }
    }

    /// <summary>
    /// An exception from a transition action is reported without first going to the extensions,
    /// unlike Appccelerate, which hands it to their HandlingTransitionException first.
    /// </summary>
    private async Task RunActionsAsync(List<Func<object?, Task>> actions, StateDefinition<TState, TEvent> state, TEvent eventId, object? argument)
    {
        foreach (var action in actions)
        {
            try
            {
                await action(argument).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                ReportException(state.Id, eventId, argument, e);
            }
        }
    }

    private async Task SwitchStateAsync(StateDefinition<TState, TEvent> newState, TransitionContext<TState, TEvent> context)
    {
        var oldState = Current;
        Current = newState;
        foreach (var extension in _extensions)
        {
            try
            {
                await extension.SwitchedState(this, oldState, newState).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                ReportException(newState.Id, context, e);
            }
        }
    }

    private void ReportException(TState stateId, TransitionContext<TState, TEvent> context, Exception exception) =>
        ReportException(stateId, context.EventId.IsMissing ? default! : context.EventId.Value, context.EventArgument, exception);

    private void ReportException(TState stateId, TEvent eventId, object? argument, Exception exception)
    {
        if (!HasExceptionListener())
        {
            throw exception;
        }

        TransitionExceptionThrown?.Invoke(stateId, eventId, argument, exception);
    }

    public IReadOnlyDictionary<TState, TState> HistoryStates =>
        _history.ToDictionary(i => i.Key, i => i.Value.Id);

    public IReadOnlyCollection<EventInformation<TEvent>> QueuedEvents
    {
        get
        {
            lock (_queueLock)
            {
                return _queue.ToList();
            }
        }
    }

    /// <summary>
    /// Sets the saved state as current without running entry actions, as the machine was when it
    /// was saved.
    /// </summary>
    public void Load(IInitializable<TState> currentState, IReadOnlyDictionary<TState, TState> history, IEnumerable<EventInformation<TEvent>> events, IEnumerable<EventInformation<TEvent>> priorityEvents)
    {
        if (currentState.IsInitialized)
        {
            Current = State(currentState.ExtractOrThrow());
        }

        _history.Clear();
        foreach (var (super, last) in history)
        {
            _history[super] = State(last);
        }

        foreach (var information in events)
        {
            Enqueue(information.EventId, information.EventArgument);
        }

        foreach (var information in priorityEvents.Reverse())
        {
            Enqueue(information.EventId, information.EventArgument, priority: true);
        }
    }

    private StateDefinition<TState, TEvent> State(TState id) =>
        _definition.States.TryGetValue(id, out var state)
            ? state
            : throw new InvalidOperationException($"State {id} is not defined.");
}
