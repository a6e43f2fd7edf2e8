/*
 * Records what an Appccelerate async state machine hands over when it is saved. The current state
 * and the history states are kept in properties that only the save callbacks set. Events and
 * priority events are dropped, so nothing queued survives a save and load.
 */
using Appccelerate.StateMachine;
using Appccelerate.StateMachine.Infrastructure;
using Appccelerate.StateMachine.Persistence;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Electrodes;

public class AsyncStateMachineSaver<TState, TCommand> : IAsyncStateMachineSaver<TState, TCommand>
    where TState : IComparable
    where TCommand : IComparable
{
    public TState InitializableState { get; private set; }

    public IList<KeyValuePair<TState, TState>> HistoryStates { get; private set; }

    Task IAsyncStateMachineSaver<TState, TCommand>.SaveHistoryStates(IReadOnlyDictionary<TState, TState> historyStates)
    {
        // ToList turns the dictionary into a new list of pairs, the same form the loader's
        // HistoryStates property takes.
        var result = historyStates.ToList();

        HistoryStates = result;

        return Task.CompletedTask;
    }

    Task IAsyncStateMachineSaver<TState, TCommand>.SaveEvents(IReadOnlyCollection<EventInformation<TCommand>> events)
        => Task.CompletedTask;

    public Task SavePriorityEvents(IReadOnlyCollection<EventInformation<TCommand>> priorityEvents)
        => Task.CompletedTask;

    Task IAsyncStateMachineSaver<TState, TCommand>.SaveCurrentState(IInitializable<TState> currentStateId)
    {
        // ExtractOrThrow fails when the machine reports no initialized state.
        InitializableState = currentStateId.ExtractOrThrow();

        return Task.CompletedTask;
    }
}
