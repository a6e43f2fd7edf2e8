/*
 * Event that adds no properties to EventBase, so only its type records that the materials were
 * removed.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCellInExperiment;

public class TestCellMaterialsRemoved : EventBase
{
}
