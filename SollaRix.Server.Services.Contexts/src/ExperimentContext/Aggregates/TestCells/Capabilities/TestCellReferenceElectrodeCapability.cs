/*
 * Marks the reference electrode capability with a record that has no members, so its type is the
 * only information it carries.
 */
using SollaRix.Server.Contract.Connections.Query.TestCellInterface.Capabilities;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Capabilities;

public record TestCellReferenceElectrodeCapability : ITestCellGroupAwareCapability
{
}
