/*
 * Event data for the start of a channel's execution. It names the experiment, cell group, device,
 * channel and cell, and carries the electrode weights, whether hardware data reduction is on, and
 * the list of scripts that were created for the run.
 */
using System;
using System.Collections.Generic;
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Experiments;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Events
{
    /// <summary>
    /// Describes one script in the started run: its id, its composer's id and name, whether it is
    /// complete, and where it sits in the list.
    /// </summary>
    public class ScriptCreated
    {
        public Guid ScriptId { get; set; }
        public Guid ComposerId { get; set; }
        public int PositionInList { get; set; }
        public bool IsComplete { get; set; }
        public string ComposerName { get; set; }
    }

    public class ExperimentExecutionChannelStarted : EventBase
    {
        public string ExperimentName { get; set; }
        public bool HardwareDataReductionEnabled { get; set; }
        public Guid ExperimentExecutionId { get; set; }
        public Guid CellGroupId { get; set; }
        public string CellGroupName { get; set; }
        public Guid DeviceId { get; set; }
        public Guid ChannelId { get; set; }
        public string ChannelName { get; set; }
        public string DeviceName { get; set; }
        public string CellTag { get; set; }
        /// <summary>
        /// Each electrode has its own decimal weight, and nothing in this class relates the two
        /// weights or limits them.
        /// </summary>
        public decimal Electrode1Weight { get; set; }
        public decimal Electrode2Weight { get; set; }
        /// <summary>
        /// This list has no initializer, unlike the lists in MeasurementPrepared, so it is null
        /// until it is assigned.
        /// </summary>
        public IList<ScriptCreated> Scripts { get; set; }
    }
}
