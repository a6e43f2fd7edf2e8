/*
 * Describes one cell of an experiment for display: its tag, cell group, device and channel with
 * ids and names, progress, execution and running states, and connection matrix data.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;
using System;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentCells
{
    public class ExperimentCell
    {
        /// <summary>
        /// Each argument maps to one property; the parameter named state fills State
        /// (CellExecutionStateEnum), while cellRunningState fills RunningState.
        /// </summary>
        public ExperimentCell(Guid experimentCellId, string cellTag, Guid cellGroupId, string cellGroupName, Guid deviceId, string deviceName, Guid channelId, string channelName, decimal progress, CellExecutionStateEnum state, CellRunningStateEnum cellRunningState, ConnectionMatrixData connectionMatrixData)
        {
            ExperimentCellId = experimentCellId;
            CellTag = cellTag;
            CellGroupId = cellGroupId;
            CellGroupName = cellGroupName;
            DeviceId = deviceId;
            DeviceName = deviceName;
            ChannelId = channelId;
            ChannelName = channelName;
            Progress = progress;
            State = state;
            RunningState = cellRunningState;
            ConnectionMatrixData = connectionMatrixData;
        }

        public Guid ExperimentCellId { get; set; }
        public string CellTag { get; set; }
        public Guid CellGroupId { get; set; }
        public string CellGroupName { get; set; }
        public Guid DeviceId { get; set; }
        public string DeviceName { get; set; }
        public Guid ChannelId { get; set; }
        public string ChannelName { get; set; }
        public decimal Progress { get; set; }
        public CellRunningStateEnum RunningState { get; set; }
        public CellExecutionStateEnum State { get; set; }
        public ConnectionMatrixData ConnectionMatrixData { get; set; }
        /// <summary>
        /// Not a constructor parameter, so it starts false and must be set separately.
        /// </summary>
        public bool LastLogErrorVisible { get; set; }
    }
}
