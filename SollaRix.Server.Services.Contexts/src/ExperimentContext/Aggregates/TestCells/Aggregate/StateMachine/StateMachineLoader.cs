/*
 * Supplies a stored current state and history-state pairs to an Appccelerate state machine when it
 * loads from persistence. The caller fills InitializableState and HistoryStates first, for
 * instance from a saver. No events are restored.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Appccelerate.StateMachine;
using Appccelerate.StateMachine.Infrastructure;
using Appccelerate.StateMachine.Persistence;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.StateMachine
{
    public class StateMachineLoader<TState, TCommand> : IStateMachineLoader<TState, TCommand>
        where TState : IComparable
        where TCommand : IComparable
    {
        public TState InitializableState { get; set; }
        public IList<KeyValuePair<TState, TState>> HistoryStates { get; set; }

        public IReadOnlyDictionary<TState, TState> LoadHistoryStates()
        {
            IDictionary<TState, TState> historyStates = new Dictionary<TState, TState>();
            // HistoryStates must be set before loading, since a null list fails here.
            foreach (var item in HistoryStates)
            {
                // Adding a pair throws ArgumentException if two pairs share the same key.
                historyStates.Add(item);
            }

            return new ReadOnlyDictionary<TState, TState>(historyStates);
        }

        public IReadOnlyCollection<EventInformation<TCommand>> LoadEvents()
        {
            return new ReadOnlyCollection<EventInformation<TCommand>>(new List<EventInformation<TCommand>>());
        }

        public IInitializable<TState> LoadCurrentState()
        {
            // Marks the stored state as already initialized, so the machine takes it as its
            // current state.
            return Initializable<TState>.Initialized(this.InitializableState);
        }
    }
}
