/*
 * Event data for a change in a cell's execution state. It gives the detailed state, the ids and
 * cell tag that identify the cell, whether waiting scripts remain, and a simpler overall state.
 */
using System;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Events
{
    public class StateChangedCellExecution : EventBase
    {
        public CellExecutionStateEnum State { get; set; }
        public Guid CellGroupId { get; set; }
        public Guid ExperimentExecutionId { get; set; }
        public Guid DeviceId { get; set; }
        public Guid ChannelId { get; set; }
        public Guid ComposerId { get; set; }
        public string CellTag { get; set; }
        /// <summary>
        /// This flag is set separately from State, so a consumer must read both.
        /// </summary>
        public bool WaitingScriptsAvailable { get; set; }
        public ExperimentExecutionSimpleState SimpleState { get; set; }

        /// <summary>
        /// This is computed rather than stored. For example, SimpleState Stopped gives true, and
        /// any other SimpleState value gives false whatever State holds.
        /// </summary>
        public bool IsComplete => SimpleState == ExperimentExecutionSimpleState.Stopped;
    }
}
