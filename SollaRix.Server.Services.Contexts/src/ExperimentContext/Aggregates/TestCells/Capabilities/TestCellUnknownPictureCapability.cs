/*
 * Implements the picture capability interface with no members, so the type itself is the only
 * signal it gives to code that handles pictures.
 */
using SollaRix.Server.Contract.Connections.Query.TestCellInterface.Capabilities;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Capabilities;

public record TestCellUnknownPictureCapability : ITestCellPictureCapability
{
}
