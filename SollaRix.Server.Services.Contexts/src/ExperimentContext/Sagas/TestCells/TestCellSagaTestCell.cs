/*
 * Response describing one test cell. It records the experiment, cell group and cell it belongs to,
 * whether it is reusable, a RunningExperimentId separate from ExperimentId, and its device and
 * channel ids with their names. It also carries its state as a TestCellStateEnum, its tag and the
 * HasPatButton flag. The constructor copies each argument into the matching settable property and
 * passes the response id and version number to ResponseBase.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.TestCells;

public class TestCellSagaTestCell : ResponseBase
{
    /// <summary>
    /// Twelve values follow responseId and versionNumber. Several of them are Guids in a row, so
    /// positional callers must keep the experiment, cell group and cell ids, and later the running
    /// experiment, device and channel ids, in exactly this order.
    /// </summary>
    public TestCellSagaTestCell(Guid responseId,
                                long versionNumber,
                                Guid experimentId,
                                Guid cellGroupId,
                                Guid experimentCellId,
                                bool isReusableCell,
                                Guid runningExperimentId,
                                Guid deviceId,
                                Guid channelId,
                                TestCellStateEnum testCellStateEnum,
                                string cellTag,
                                string channelName,
                                string deviceName,
                                bool hasPatButton) : base(responseId, versionNumber)
    {
        ExperimentId = experimentId;
        CellGroupId = cellGroupId;
        ExperimentCellId = experimentCellId;
        IsReusableCell = isReusableCell;
        RunningExperimentId = runningExperimentId;
        DeviceId = deviceId;
        ChannelId = channelId;
        TestCellStateEnum = testCellStateEnum;
        CellTag = cellTag;
        ChannelName = channelName;
        DeviceName = deviceName;
        HasPatButton = hasPatButton;
    }

    public Guid ExperimentId { get; set; }

    public Guid CellGroupId { get; set; }

    public Guid ExperimentCellId { get; set; }

    public bool IsReusableCell { get; set; }

    public Guid RunningExperimentId { get; set; }

    public Guid DeviceId { get; set; }

    public Guid ChannelId { get; set; }

    public TestCellStateEnum TestCellStateEnum { get; set; }

    public string CellTag { get; set; }

    public string ChannelName { get; set; }

    public string DeviceName { get; set; }

    public bool HasPatButton { get; set; }
}
