/*
 * Event data for a change in one script's execution state. It carries identifiers, display names
 * for the channel and device, the cell tag, the script's position in its list and a
 * ScriptExecutionStatusEnum state.
 */
using System;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Events
{
    public class StateChangedScriptExecution : EventBase
    {
        public Guid CellGroupId { get; set; }
        public Guid ExperimentExecutionId { get; set; }
        public Guid ComposerId { get; set; }
        public Guid ScriptId { get; set; }
        public Guid DeviceId { get; set; }
        public string ChannelName { get; set; }
        public string DeviceName { get; set; }
        public Guid ChannelId { get; set; }
        public string CellTag { get; set; }
        /// <summary>
        /// This corresponds to PositionInList in ScriptCreated, which lets a consumer match the
        /// state change to the created script's place in the list.
        /// </summary>
        public int PositionInList { get; set; }
        public ScriptExecutionStatusEnum State { get; set; }
    }
}
