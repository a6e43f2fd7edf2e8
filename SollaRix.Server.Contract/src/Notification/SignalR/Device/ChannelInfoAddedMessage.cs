/*
 * Carries a snapshot of a newly added channel's information as a SignalR notification. The
 * constructor copies twenty values one to one from a ChannelInfo, so the message keeps the state
 * the source had at construction time. All properties are init-only, so after construction they
 * can be changed only through object initializers or with-expressions, which produce a new record.
 */
using SollaRix.Server.Contract.Contexts.DeviceContext.Saga.ChannelInfos;
using System;

namespace SollaRix.Server.Contract.Notification.SignalR.Device
{
    public record ChannelInfoAddedMessage : IConcurrentSignalRMessage
    {
        /// <summary>
        /// Each property is read from channelInfo in turn. A null argument therefore throws a
        /// NullReferenceException at the first read, before any property is set.
        /// </summary>
        public ChannelInfoAddedMessage(ChannelInfo channelInfo)
        {
            ResponseId = channelInfo.ResponseId;
            VersionNumber = channelInfo.VersionNumber;
            DeviceId = channelInfo.DeviceId;
            DeviceName = channelInfo.DeviceName;
            ChannelNumber = channelInfo.ChannelNumber;
            ChannelName = channelInfo.ChannelName;
            SerialNumber = channelInfo.SerialNumber;
            ChannelBoardId = channelInfo.ChannelBoardId;
            ChannelBoardRevision = channelInfo.ChannelBoardRevision;
            FirmwareVersion = channelInfo.FirmwareVersion;
            FirmwareDate = channelInfo.FirmwareDate;
            ChannelInfoState = channelInfo.ChannelInfoState;
            IsOccupied = channelInfo.IsOccupied;
            IsTesting = channelInfo.IsTesting;
            ExperimentId = channelInfo.ExperimentId;
            CellId = channelInfo.CellId;
            ExperimentCellId = channelInfo.ExperimentCellId;
            CellTag = channelInfo.CellTag;
            TestState = channelInfo.TestState;
            Type = channelInfo.Type;
        }

        public Guid ResponseId { get; init; }

        public Int64 VersionNumber { get; init; }

        public Guid DeviceId { get; init; }

        public String DeviceName { get; init; }

        public Int32 ChannelNumber { get; init; }

        public String ChannelName { get; init; }

        public String SerialNumber { get; init; }

        public String ChannelBoardId { get; init; }

        public String ChannelBoardRevision { get; init; }

        public String FirmwareVersion { get; init; }

        public String FirmwareDate { get; init; }

        /// <summary>
        /// ChannelInfoState is kept as a string, while TestState and Type below keep their enum
        /// types from ChannelInfo.
        /// </summary>
        public String ChannelInfoState { get; init; }

        public Boolean IsOccupied { get; init; }

        public Boolean IsTesting { get; init; }

        public Guid ExperimentId { get; init; }

        public Guid CellId { get; init; }

        public Guid ExperimentCellId { get; init; }

        public String CellTag { get; init; }

        public ChannelTestState TestState { get; init; }

        public ChannelInfoType Type { get; init; }
    }
}
