/*
 * Event data for a change in a measurement's execution. It identifies the measurement by file
 * name, cell group, execution, composer, script, device, channel and measurement id, and uses a
 * single stopped flag.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Events
{
    public class StateChangedMeasurementExecution : EventBase
    {
        public string FileName { get; set; }
        public Guid CellGroupId { get; set; }
        public Guid ExperimentExecutionId { get; set; }
        public Guid ComposerId { get; set; }
        public Guid ScriptId { get; set; }
        public Guid DeviceId { get; set; }
        public Guid ChannelId { get; set; }
        public Guid MeasurementId { get; set; }
        /// <summary>
        /// This is the only state it carries; there is no richer enum here, unlike the cell and
        /// script events.
        /// </summary>
        public bool IsStopped { get; set; }
    }
}
