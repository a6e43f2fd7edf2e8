/*
 * Defines the log record types written to streams. All of them derive from StreamLogBase, which
 * adds nothing to StreamBase and serves as the type constraint for StreamLogHandler<T>.
 */
using System;
using SollaRix.Server.Contract.Connections;
using SollaRix.Server.Contract.Infrastructure.Streams.Events;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Streams.Logs
{
    public class StreamLogBase : StreamBase
    {
    }

    /// <summary>
    /// Carries the same experiment, cell, composer, cell group, device and channel context as the
    /// start record, but with no measurement id. It adds the Script text, and its FileName has no
    /// default.
    /// </summary>
    public class StreamScriptLogEntry : StreamLogBase
    {
        public Guid ExperimentId { get; set; }
        public string ExperimentName { get; set; }
        public Guid ExperimentCellId { get; set; }
        public string CellTag { get; set; }
        public Guid ComposerId { get; set; }
        public string ComposerName { get; set; }
        public Guid CellGroupId { get; set; }
        public string CellGroupName { get; set; }
        public Guid DeviceId { get; set; }
        public Guid ChannelId { get; set; }
        public string FileName { get; set; }
        public string Script { get; set; }
    }

    /// <summary>
    /// Severity is free text. StreamLogDeviceHandler writes WARNING, ERROR, PGSTAT or whatever the
    /// device sent. MessageCount is 0 when the device count is absent or unparsable, and Time holds
    /// the device's time text or an empty string.
    /// </summary>
    public class StreamLogEntry : StreamLogBase
    {
        public string Severity { get; set; }
        public string Message { get; set; }
        public int MessageCount { get; set; }
        public string Time { get; set; }
    }


    /// <summary>
    /// Records a run starting on a channel and includes the measurement id alongside the experiment
    /// context ids.
    /// </summary>
    public class StreamExperimentStarted : StreamLogBase
    {
        public Guid ExperimentId { get; set; }
        public string ExperimentName { get; set; }
        public Guid ExperimentCellId { get; set; }
        public string CellTag { get; set; }
        public Guid ComposerId { get; set; }
        public string ComposerName { get; set; }
        public Guid CellGroupId { get; set; }
        public string CellGroupName { get; set; }
        public Guid DeviceId { get; set; }
        public Guid ChannelId { get; set; }
        public Guid MeasurementId { get; set; }

        /// <summary>
        /// Defaults to Log.txt unless whoever creates the record sets another name.
        /// </summary>
        public string FileName { get; set; } = "Log.txt";
    }

    /// <summary>
    /// Has the same fields as the start record plus ChannelType, and FileName has the same Log.txt
    /// default.
    /// </summary>
    public class StreamExperimentFinished : StreamLogBase
    {
        public Guid ExperimentId { get; set; }
        public string ExperimentName { get; set; }
        public Guid ExperimentCellId { get; set; }
        public string CellTag { get; set; }
        public Guid ComposerId { get; set; }
        public string ComposerName { get; set; }
        public Guid CellGroupId { get; set; }
        public string CellGroupName { get; set; }
        public Guid DeviceId { get; set; }
        public Guid ChannelId { get; set; }
        public Guid MeasurementId { get; set; }
        public ChannelType ChannelType { get; set; }
        public string FileName { get; set; } = "Log.txt";
    }
}
