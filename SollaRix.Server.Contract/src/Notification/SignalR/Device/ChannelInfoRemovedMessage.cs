/*
 * Builds a notification record that carries a removed channel's details, copied field by field
 * from a ChannelInfo when the message is constructed. It implements IConcurrentSignalRMessage, and
 * its one declared constructor requires a ChannelInfo, so every instance starts from one.
 */
using System;
using SollaRix.Server.Contract.Contexts.DeviceContext.Saga.ChannelInfos;

namespace SollaRix.Server.Contract.Notification.SignalR.Device;

public record ChannelInfoRemovedMessage : IConcurrentSignalRMessage
{
    /// <summary>
    /// Each of the twenty properties is assigned from the same-named ChannelInfo property; a
    /// property added to the record but not assigned here stays at its default value.
    /// </summary>
    public ChannelInfoRemovedMessage(ChannelInfo channelInfo)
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

    /// <summary>
    /// Init-only setters let callers change values only in object initializers or with expressions,
    /// which create a new record; record equality compares all these properties.
    /// </summary>
    public Guid ResponseId { get; init; }

    public long VersionNumber { get; init; }

    public Guid DeviceId { get; init; }

    public string DeviceName { get; init; }

    public int ChannelNumber { get; init; }

    public string ChannelName { get; init; }

    public string SerialNumber { get; init; }

    public string ChannelBoardId { get; init; }

    public string ChannelBoardRevision { get; init; }

    public string FirmwareVersion { get; init; }

    public string FirmwareDate { get; init; }

    public string ChannelInfoState { get; init; }

    public bool IsOccupied { get; init; }

    public bool IsTesting { get; init; }

    public Guid ExperimentId { get; init; }

    public Guid CellId { get; init; }

    public Guid ExperimentCellId { get; init; }

    public string CellTag { get; init; }

    public ChannelTestState TestState { get; init; }

    public ChannelInfoType Type { get; init; }
}
