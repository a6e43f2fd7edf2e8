/*
 * Carries a query response that pairs a channel name with a device id and device name, set by the
 * constructor and writable afterward.
 */
namespace SollaRix.Server.Contract.Contexts.DeviceContext.Queries.ChannelsDeviceNames
{
    using System;
    using SollaRix.Server.Contract.Infrastructure.Queries;

    public class ChannelDeviceName : ResponseBase
    {
        /// <summary>
        /// Response id and version number go to ResponseBase; the other arguments are stored as
        /// given, without null checks.
        /// </summary>
        public ChannelDeviceName(Guid responseId, long versionNumber,
        string channelName, Guid deviceId, string deviceName) : base(responseId, versionNumber)
        {
            ChannelName = channelName;
            DeviceId = deviceId;
            DeviceName = deviceName;
        }

        public string ChannelName
        {
            get; set;
        }

        public Guid DeviceId
        {
            get; set;
        }

        public string DeviceName
        {
            get; set;
        }
    }
}
