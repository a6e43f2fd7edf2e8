/*
 * Holds the saved state of one experiment execution channel: its cell group, experiment, device
 * and channel identifiers and names, electrode weights, ordered scripts, progress, error count and
 * deletion flag. Completion is not stored. IsComplete works it out each time from the scripts'
 * statuses. The current script is found by matching CurrentScriptId against each script's
 * ComposerId, not its ScriptId. The snapshot settings report that snapshots are allowed and give
 * 20 as the number of events before a snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate
{
    public class ExperimentExecutionChannelSnapshot : SnapshotBase
    {
        public override bool AllowSnapshots => true;
        
        public override int NumberOfEventsBeforeSnapshot => 20;

        public Guid CellGroupId { get; set; }
        
        public string CellGroupName { get; set; }
        
        public Guid ExperimentExecutionId { get; set; }
        
        public string ExperimentName { get; set; }

        public decimal Electrode1Weight { get; set; }
        
        public decimal Electrode2Weight { get; set; }

        public IList<ScriptEntity> Scripts { get; set; } = new List<ScriptEntity>();

        public string CellTag { get; set; }

        public Guid DeviceId { get; set; }

        public Guid ChannelId { get; set; }

        public string ChannelName { get; set; }

        public string DeviceName { get; set; }
        
        public CellExecutionStateEnum CurrentState { get; set; }

        /// <summary>
        /// All returns true on an empty sequence, so a channel with no scripts reports complete.
        /// One script still running makes it false.
        /// </summary>
        public bool IsComplete => Scripts.All(item => item.CurrentStatus.IsCompletedInAnyWay());

        public decimal Percentage { get; set; }

        public bool IsDeleted { get; set; }

        public bool HardwareDataReductionEnabled { get; set; }
        
        public long NumberOfErrors { get; set; }
        
        public Guid? CurrentScriptId { get; set; }
        
        /// <summary>
        /// Returns null when CurrentScriptId is null, since a Guid never equals a null Guid?, or
        /// when no ComposerId matches. If several scripts share the ComposerId, the first in list
        /// order wins.
        /// </summary>
        public ScriptEntity GetCurrentScript()
        {
            return Scripts.FirstOrDefault(i => i.ComposerId == CurrentScriptId);
        }

    }
}
