/*
 * Carries a query response that links a device id and a channel serial number to a connection
 * setting string, filled by the constructor.
 */
namespace SollaRix.Server.Contract.Contexts.DeviceContext.Queries.DeviceChannelConnections
{
    using System;
    using SollaRix.Server.Contract.Infrastructure.Queries;

    public class DeviceChannelConnection : ResponseBase
    {
        /// <summary>
        /// Response id and version number go to ResponseBase; the other three arguments are stored
        /// unchanged, so null strings pass through.
        /// </summary>
        public DeviceChannelConnection(Guid responseId, long versionNumber,
        string connectionSetting, Guid deviceId, string channelSerialNumber) : base(responseId, versionNumber)
        {
            ConnectionSetting = connectionSetting;
            DeviceId = deviceId;
            ChannelSerialNumber = channelSerialNumber;
        }

        public string ConnectionSetting
        {
            get; set;
        }

        public Guid DeviceId
        {
            get; set;
        }

        public string ChannelSerialNumber
        {
            get; set;
        }
    }
}
