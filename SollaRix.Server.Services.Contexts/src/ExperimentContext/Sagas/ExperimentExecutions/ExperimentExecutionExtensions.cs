using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;
using System;
using System.Linq;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentExecutions
{
    /// <summary>
    /// Consider this a read model (Query Model) this should probably be done with different models to increase performance.
    /// Right now we have single models for all states of an experiment... I guess that is ok...
    /// </summary>
    public static class ExperimentExecutionExtensions
    {
        /// <summary>
        /// Single throws unless exactly one cell on this device and channel has a script in
        /// PrepareForStart or Started state.
        /// </summary>
        public static Cell GetLaunchedCellFromExecution(this ExperimentExecution execution, Guid deviceId, Guid channelId) =>
            execution.CellGroups.SelectMany(item => item.Cells).Single(item =>
                        item.DeviceId == deviceId &&
                        item.ChannelId == channelId &&
                        item.Scripts.Any(cell => cell.State == ScriptExecutionStatusEnum.PrepareForStart || cell.State == ScriptExecutionStatusEnum.Started));
        /// <summary>
        /// Throws unless exactly one cell on the device and channel is in ScriptRunning.
        /// </summary>
        public static Cell GetRunningCellFromExecution(this ExperimentExecution execution, Guid deviceId, Guid channelId) =>
            execution.CellGroups.SelectMany(item => item.Cells).Single(item =>
                item.DeviceId == deviceId &&
                item.ChannelId == channelId &&
                item.State == CellExecutionStateEnum.ScriptRunning);

        public static Script GetLaunchedScriptFromCell(this Cell cell)
        {
            return cell.Scripts.Single(item => item.State == ScriptExecutionStatusEnum.Started || item.State == ScriptExecutionStatusEnum.PrepareForStart);
        }

        public static Measurement? GetRunningMeasurementFromCell(this Cell cell, string fileName)
        {
            // Only Started scripts are searched, and names are compared without regard to case.
            // Returns null when nothing matches and throws on duplicates. A null fileName or
            // FileName throws.
            return cell.Scripts.Where(item => item.State == ScriptExecutionStatusEnum.Started).SelectMany(item => item.Measurements).SingleOrDefault(item => item.FileName.ToLowerInvariant() == fileName.ToLowerInvariant());
        }
        public static Measurement GetLaunchedMeasurementFromCell(this Cell cell, string fileName)
        {
            // PrepareForStart scripts are searched too. Unlike the method above, this one throws when no
            // measurement matches.
            return cell.Scripts.Where(item => item.State == ScriptExecutionStatusEnum.Started || item.State == ScriptExecutionStatusEnum.PrepareForStart).SelectMany(item => item.Measurements).Single(item => item.FileName.ToLowerInvariant() == fileName.ToLowerInvariant());
        }
    }
}
