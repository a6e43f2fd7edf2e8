// Stand-in for Appccelerate.StateMachine (not served): saving and loading a machine's current state,
// the last active sub state of each super state (history) and the events not yet handled.
using Appccelerate.StateMachine.Infrastructure;

namespace Appccelerate.StateMachine.Persistence;

public class EventInformation<TEvent>
{
    public EventInformation(TEvent eventId, object? eventArgument)
    {
        EventId = eventId;
        EventArgument = eventArgument;
    }

    public TEvent EventId { get; }

    public object? EventArgument { get; }
}

public interface IStateMachineSaver<TState, TEvent>
{
    void SaveCurrentState(IInitializable<TState> currentStateId);

    void SaveHistoryStates(IReadOnlyDictionary<TState, TState> historyStates);

    void SaveEvents(IReadOnlyCollection<EventInformation<TEvent>> events);
}

public interface IStateMachineLoader<TState, TEvent>
{
    IInitializable<TState> LoadCurrentState();

    IReadOnlyDictionary<TState, TState> LoadHistoryStates();

    IReadOnlyCollection<EventInformation<TEvent>> LoadEvents();
}

public interface IAsyncStateMachineSaver<TState, TEvent>
{
    Task SaveCurrentState(IInitializable<TState> currentStateId);

    Task SaveHistoryStates(IReadOnlyDictionary<TState, TState> historyStates);

    Task SaveEvents(IReadOnlyCollection<EventInformation<TEvent>> events);

    Task SavePriorityEvents(IReadOnlyCollection<EventInformation<TEvent>> priorityEvents);
}

public interface IAsyncStateMachineLoader<TState, TEvent>
{
    Task<IInitializable<TState>> LoadCurrentState();

    Task<IReadOnlyDictionary<TState, TState>> LoadHistoryStates();

    Task<IReadOnlyCollection<EventInformation<TEvent>>> LoadEvents();

    Task<IReadOnlyCollection<EventInformation<TEvent>>> LoadPriorityEvents();
}
