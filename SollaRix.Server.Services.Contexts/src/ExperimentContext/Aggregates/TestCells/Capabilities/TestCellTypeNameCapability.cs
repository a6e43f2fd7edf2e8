/*
 * Record that carries one value, the test cell type name, set once in an object initializer.
 */
using SollaRix.Server.Contract.Connections.Query.TestCellInterface.Capabilities;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Capabilities;

public record TestCellTypeNameCapability : ITestCellCapability
{
    /// <summary>
    /// Init-only and given no default, so it stays null when an initializer leaves it out.
    /// </summary>
    public string TypeName { get; init; }
}
