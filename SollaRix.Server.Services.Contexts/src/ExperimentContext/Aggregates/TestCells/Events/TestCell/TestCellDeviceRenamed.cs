/*
 * Event data carrying only the new device name of a test cell.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCell
{
    public class TestCellDeviceRenamed : EventBase
    {
        public string DeviceName { get; set; }
    }
}
