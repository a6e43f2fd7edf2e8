/*
 * Event carrying only the id of the test cell it concerns, beyond EventBase.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.SyncExperimentTestCell
{
    public class ExperimentTestCellDeleted : EventBase
    {
        public Guid TestCellId { get; set; }
    }
}
