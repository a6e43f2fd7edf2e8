/*
 * Captures an Appccelerate state machine's current state and history states into public properties
 * during a save, in the shape the loader reads back. Events are not kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Appccelerate.StateMachine;
using Appccelerate.StateMachine.Infrastructure;
using Appccelerate.StateMachine.Persistence;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.StateMachine
{
    public class StateMachineSaver<TState, TCommand> : IStateMachineSaver<TState, TCommand>
        where TState : IComparable
        where TCommand : IComparable
    {
        public TState InitializableState { get; private set; }

        public IList<KeyValuePair<TState, TState>> HistoryStates { get; private set; }

        public void SaveHistoryStates(IReadOnlyDictionary<TState, TState> historyStates)
        {
            // ToList copies the pairs into a separate list, so later changes to the machine's
            // dictionary don't alter what was saved.
            var states = historyStates.ToList();
            this.HistoryStates = states;
        }

        /// <summary>
        /// Events are dropped, which matches the loader returning no events.
        /// </summary>
        public void SaveEvents(IReadOnlyCollection<EventInformation<TCommand>> events)
        {
        }

        public void SaveCurrentState(IInitializable<TState> currentStateId)
        {
            // ExtractOrThrow throws if the machine holds no initialized state, and in that case
            // the previous value is kept.
            this.InitializableState = currentStateId.ExtractOrThrow();
        }
    }
}
