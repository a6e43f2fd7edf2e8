/*
 * Event data that reports a new progress percentage for one cell. It carries the experiment name,
 * device, channel, cell tag, cell group and execution ids so the change can be placed.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Events
{
    public class CellPercentageChanged : EventBase
    {
        public string ExperimentName { get; set; }
        public Guid DeviceId { get; set; }
        public Guid ChannelId { get; set; }
        public string CellTag { get; set; }
        public Guid CellGroupId { get; set; }
        public Guid ExperimentExecutionId { get; set; }
        /// <summary>
        /// Nothing in this class limits the range or scale of this decimal.
        /// </summary>
        public decimal Percentage { get; set; }
    }
}
