/*
 * Event data that reports a new progress percentage for one script. It identifies the cell,
 * composer and script by name and id.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Events
{
    public class ScriptPercentageChanged : EventBase
    {
        public string ExperimentName { get; set; }
        public Guid DeviceId { get; set; }
        public Guid ChannelId { get; set; }
        public string CellTag { get; set; }
        public Guid CellGroupId { get; set; }
        public Guid ExperimentExecutionId { get; set; }
        public string ComposerName { get; set; }
        public Guid ComposerId { get; set; }
        public Guid ScriptId { get; set; }
        /// <summary>
        /// It is reported per script, whereas CellPercentageChanged reports it per cell. Nothing
        /// here limits its range.
        /// </summary>
        public decimal Percentage { get; set; }
    }
}
