/*
 * Event with no fields beyond those of EventBase; the event type itself is the signal.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCellInExperiment;

public class TestCellAssignmentRemoved : EventBase
{
}
