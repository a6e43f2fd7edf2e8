// Stand-in for Appccelerate.StateMachine (not served): the fluent builder that defines states, their
// hierarchy, transitions, guards and actions, and builds the definition machines are created from.
using Appccelerate.StateMachine.AsyncMachine;
using Appccelerate.StateMachine.AsyncMachine.States;
using Appccelerate.StateMachine.AsyncMachine.Transitions;
using Appccelerate.StateMachine.Machine.States;

namespace Appccelerate.StateMachine;

public class StateMachineDefinitionBuilder<TState, TEvent>
    where TState : notnull
    where TEvent : notnull
{
    private readonly Dictionary<TState, StateDefinition<TState, TEvent>> _states = new();
    private TState? _initialState;
    private bool _hasInitialState;

    public StateMachineDefinitionBuilder<TState, TEvent> WithInitialState(TState initialState)
    {
        _initialState = initialState;
        _hasInitialState = true;
        return this;
    }

    public StateSyntax<TState, TEvent> In(TState state) => new(this, GetState(state));

    public HierarchySyntax<TState, TEvent> DefineHierarchyOn(TState superState) => new(this, GetState(superState));

    public StateMachineDefinition<TState, TEvent> Build()
    {
        if (!_hasInitialState)
        {
            throw new InvalidOperationException("Initial state is not configured.");
        }

        return new StateMachineDefinition<TState, TEvent>(_states, GetState(_initialState!));
    }

    internal StateDefinition<TState, TEvent> GetState(TState id)
    {
        if (!_states.TryGetValue(id, out var state))
        {
            state = new StateDefinition<TState, TEvent>(id);
            _states[id] = state;
        }

        return state;
    }
}

/// <summary>
/// One syntax for everything after In(state): entry actions, then per event On, If,
/// Otherwise, Goto and Execute in any order the callers chain them.
/// </summary>
public class StateSyntax<TState, TEvent>
    where TState : notnull
    where TEvent : notnull
{
    private readonly StateMachineDefinitionBuilder<TState, TEvent> _builder;
    private readonly StateDefinition<TState, TEvent> _state;
    private TEvent? _event;
    private TransitionDefinition<TState, TEvent>? _transition;

    internal StateSyntax(StateMachineDefinitionBuilder<TState, TEvent> builder, StateDefinition<TState, TEvent> state)
    {
        _builder = builder;
        _state = state;
    }

    public StateSyntax<TState, TEvent> ExecuteOnEntry(Action action) => AddEntry(_ => { action(); return Task.CompletedTask; });

    public StateSyntax<TState, TEvent> ExecuteOnEntry(Func<Task> action) => AddEntry(_ => action());

    public StateSyntax<TState, TEvent> ExecuteOnEntry<T>(Action<T> action) => AddEntry(a => { action((T)a!); return Task.CompletedTask; });

    public StateSyntax<TState, TEvent> ExecuteOnEntry<T>(Func<T, Task> action) => AddEntry(a => action((T)a!));

    public StateSyntax<TState, TEvent> On(TEvent eventId)
    {
        _event = eventId;
        _transition = null;
        return NewTransition(null);
    }

    public StateSyntax<TState, TEvent> If(Func<bool> guard) => NewTransition(_ => Task.FromResult(guard()));

    public StateSyntax<TState, TEvent> If(Func<Task<bool>> guard) => NewTransition(_ => guard());

    public StateSyntax<TState, TEvent> If<T>(Func<T, bool> guard) => NewTransition(a => Task.FromResult(guard((T)a!)));

    public StateSyntax<TState, TEvent> Otherwise() => NewTransition(null);

    public StateSyntax<TState, TEvent> Goto(TState target)
    {
        Current.TargetState = _builder.GetState(target);
        return this;
    }

    public StateSyntax<TState, TEvent> Execute(Action action) => AddAction(_ => { action(); return Task.CompletedTask; });

    public StateSyntax<TState, TEvent> Execute(Func<Task> action) => AddAction(_ => action());

    public StateSyntax<TState, TEvent> Execute<T>(Action<T> action) => AddAction(a => { action((T)a!); return Task.CompletedTask; });

    public StateSyntax<TState, TEvent> Execute<T>(Func<T, Task> action) => AddAction(a => action((T)a!));

    private TransitionDefinition<TState, TEvent> Current =>
        _transition ?? throw new InvalidOperationException("Define an event with On before its transition.");

    /// <summary>
    /// On adds an unguarded transition; a following If or Otherwise replaces it when it has no
    /// target or action yet, so "On(e).If(g).Goto(s)" defines one guarded transition.
    /// </summary>
    private StateSyntax<TState, TEvent> NewTransition(Func<object?, Task<bool>>? guard)
    {
        if (_event is null)
        {
            throw new InvalidOperationException("Define an event with On before its transition.");
        }

        if (!_state.Transitions.TryGetValue(_event, out var transitions))
        {
            transitions = [];
            _state.Transitions[_event] = transitions;
        }

        if (_transition is { TargetState: null, Guard: null } unused && unused.Actions.Count == 0)
        {
            transitions.Remove(unused);
        }

        _transition = new TransitionDefinition<TState, TEvent>(_state) { Guard = guard };
        transitions.Add(_transition);
        return this;
    }

    private StateSyntax<TState, TEvent> AddAction(Func<object?, Task> action)
    {
        Current.Actions.Add(action);
        return this;
    }

    private StateSyntax<TState, TEvent> AddEntry(Func<object?, Task> action)
    {
        _state.EntryActions.Add(action);
        return this;
    }
}

public class HierarchySyntax<TState, TEvent>
    where TState : notnull
    where TEvent : notnull
{
    private readonly StateMachineDefinitionBuilder<TState, TEvent> _builder;
    private readonly StateDefinition<TState, TEvent> _superState;

    internal HierarchySyntax(StateMachineDefinitionBuilder<TState, TEvent> builder, StateDefinition<TState, TEvent> superState)
    {
        _builder = builder;
        _superState = superState;
    }

    /// <summary>
    /// In this stub the hierarchy calls may come in any order, and WithInitialSubState may be left
    /// out. Appccelerate's fluent syntax takes the history type first, then the initial sub state,
    /// then further sub states.
    /// </summary>
    public HierarchySyntax<TState, TEvent> WithHistoryType(HistoryType historyType)
    {
        _superState.HistoryType = historyType;
        return this;
    }

    public HierarchySyntax<TState, TEvent> WithInitialSubState(TState subState)
    {
        _superState.InitialSubState = AddSubState(subState);
        return this;
    }

    public HierarchySyntax<TState, TEvent> WithSubState(TState subState)
    {
        AddSubState(subState);
        return this;
    }

    private StateDefinition<TState, TEvent> AddSubState(TState subState)
    {
        // This silently replaces a super state set by an earlier hierarchy, whereas Appccelerate
        // throws when a state already has a super state.
        var state = _builder.GetState(subState);
        state.Super = _superState;
        return state;
    }
}

/// <summary>
/// The built states; each machine created from it keeps its own current state, history and queue.
/// </summary>
public class StateMachineDefinition<TState, TEvent>
    where TState : notnull
    where TEvent : notnull
{
    internal StateMachineDefinition(IReadOnlyDictionary<TState, StateDefinition<TState, TEvent>> states, StateDefinition<TState, TEvent> initialState)
    {
        States = states;
        InitialState = initialState;
    }

    internal IReadOnlyDictionary<TState, StateDefinition<TState, TEvent>> States { get; }

    internal StateDefinition<TState, TEvent> InitialState { get; }

    public AsyncPassiveStateMachine<TState, TEvent> CreatePassiveStateMachine(string? name = null) =>
        new(new StateMachineEngine<TState, TEvent>(this, name ?? nameof(AsyncPassiveStateMachine<TState, TEvent>)));

    public AsyncActiveStateMachine<TState, TEvent> CreateActiveStateMachine(string? name = null) =>
        new(new StateMachineEngine<TState, TEvent>(this, name ?? nameof(AsyncActiveStateMachine<TState, TEvent>)));
}
