/*
 * Gives an Appccelerate async state machine its stored state when it loads. The current state
 * comes from InitializableState and the history states from HistoryStates, while the event queue
 * and the priority-event queue always load empty. Both properties have the same shape as those
 * AsyncStateMachineSaver fills.
 */
using System.Collections.ObjectModel;
using Appccelerate.StateMachine;
using Appccelerate.StateMachine.Infrastructure;
using Appccelerate.StateMachine.Persistence;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Electrodes;

public class AsyncStateMachineLoader<TState, TCommand> : IAsyncStateMachineLoader<TState, TCommand>
    where TState : IComparable
    where TCommand : IComparable
{
    public TState InitializableState { get; set; }

    public IList<KeyValuePair<TState, TState>> HistoryStates { get; set; }

    /// <summary>
    /// Copies each pair into a new dictionary and returns it read-only. A duplicate source state
    /// makes Dictionary.Add throw, and a null HistoryStates fails in the foreach.
    /// </summary>
    public Task<IReadOnlyDictionary<TState, TState>> LoadHistoryStates()
    {
        IDictionary<TState, TState> historyStates = new Dictionary<TState, TState>();

        foreach (var state in HistoryStates)
        {
            historyStates.Add(state);
        }

        return Task.FromResult((IReadOnlyDictionary<TState, TState>)new ReadOnlyDictionary<TState, TState>(historyStates));
    }

    Task<IReadOnlyCollection<EventInformation<TCommand>>> IAsyncStateMachineLoader<TState, TCommand>.LoadEvents()
        => Task.FromResult((IReadOnlyCollection<EventInformation<TCommand>>)new ReadOnlyCollection<EventInformation<TCommand>>(new List<EventInformation<TCommand>>()));

    public Task<IReadOnlyCollection<EventInformation<TCommand>>> LoadPriorityEvents()
        => Task.FromResult((IReadOnlyCollection<EventInformation<TCommand>>)new ReadOnlyCollection<EventInformation<TCommand>>(new List<EventInformation<TCommand>>()));

    /// <summary>
    /// Wraps InitializableState as already initialized, so the machine resumes in that state
    /// instead of entering its initial state.
    /// </summary>
    Task<IInitializable<TState>> IAsyncStateMachineLoader<TState, TCommand>.LoadCurrentState()
        => Task.FromResult(Initializable<TState>.Initialized(InitializableState));
}
