/*
 * Marks the upper plunger capability; with no members, all instances of this record are equal and
 * only its type matters.
 */
using SollaRix.Server.Contract.Connections.Query.TestCellInterface.Capabilities;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Capabilities;

public record TestCellUpperPlungerCapability : ITestCellGroupAwareCapability
{
}
