/*
 * Event recording that a cell group's test cell capabilities changed; it carries the group id and
 * the new capability list.
 */
using SollaRix.Server.Contract.Connections.Query.TestCellInterface.Capabilities;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellGroup
{
    public class CellGroupCapabilitiesChanged : EventBase
    {
        public Guid CellGroupId { get; set; }
        public IList<ITestCellCapability> TestCellCapabilities { get; set; }
    }
}
