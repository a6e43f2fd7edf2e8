/*
 * Flattens a ChannelInfo from the device context into a SignalR message record that implements
 * IConcurrentSignalRMessage. The constructor reads one ChannelInfo and fills every property from
 * the field of the same name. Init-only setters fix the values once built, though a `with`
 * expression can make a changed copy.
 */
namespace SollaRix.Server.Contract.Notification.SignalR.Device;

using SignalR;
using Contexts.DeviceContext.Saga.ChannelInfos;

public record ChannelInfoUpdatedMessage : IConcurrentSignalRMessage
{
    /// <summary>
    /// Assigns the twenty properties one by one from channelInfo; passing null throws
    /// NullReferenceException on the first read. A property added below stays at its default unless
    /// it is also assigned here.
    /// </summary>
    public ChannelInfoUpdatedMessage(ChannelInfo channelInfo)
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
    /// Records compare by value, so two messages built from equal ChannelInfo values are equal.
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
