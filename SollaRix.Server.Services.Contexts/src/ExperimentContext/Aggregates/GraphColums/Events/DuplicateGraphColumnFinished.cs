/*
 * Event with no data beyond EventBase, marking that a column duplication has finished.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Events
{
    public class DuplicateGraphColumnFinished : EventBase
    {

        public DuplicateGraphColumnFinished()
        {

        }

    }
}
