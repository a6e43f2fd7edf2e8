/*
 * Marks the uni adapter capability with a record that has no members, so its type alone tells
 * callers the capability is present.
 */
using SollaRix.Server.Contract.Connections.Query.TestCellInterface.Capabilities;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Capabilities;

public record TestCellUniAdapterCapability : ITestCellGroupAwareCapability
{
}
