/*
 * Response carrying a channel's name together with its device's name and id. The response id and
 * version go to ResponseBase, and the rest are stored as settable properties.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.TestCells;

public class TestCellSagaChannelDeviceName : ResponseBase
{
    public TestCellSagaChannelDeviceName(Guid responseId, long versionNumber, string channelName, string deviceName, Guid deviceId) : base(responseId, versionNumber)
    {
        ChannelName = channelName;
        DeviceName = deviceName;
        DeviceId = deviceId;
    }

    public string ChannelName { get; set; }

    public string DeviceName { get; set; }

    public Guid DeviceId { get; set; }
}
