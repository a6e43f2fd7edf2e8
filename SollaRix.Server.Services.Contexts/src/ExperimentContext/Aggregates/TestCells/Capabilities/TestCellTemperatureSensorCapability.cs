/*
 * Marks the temperature sensor capability; having no members, any two instances of this record
 * compare equal under record value equality.
 */
using SollaRix.Server.Contract.Connections.Query.TestCellInterface.Capabilities;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Capabilities;

public record TestCellTemperatureSensorCapability : ITestCellGroupAwareCapability
{
}
