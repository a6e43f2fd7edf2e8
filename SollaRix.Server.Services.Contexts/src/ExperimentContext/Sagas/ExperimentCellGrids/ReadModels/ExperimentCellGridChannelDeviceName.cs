/*
 * A read-model response that links a channel name to a device's id and name, and passes the
 * response id and version number to ResponseBase.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;
using System;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentCellGrids.ReadModels
{
    public class ExperimentCellGridChannelDeviceName : ResponseBase
    {
        /// <summary>
        /// Stores the arguments as given; the public setters still allow later changes.
        /// </summary>
        public   ExperimentCellGridChannelDeviceName(Guid responseId, long versionNumber, String channelName, Guid deviceId, string deviceName) : base(
            responseId, versionNumber)
        {
            this.ChannelName = channelName;
            this.DeviceId = deviceId;
            this.DeviceName = deviceName;
        }

                

        public string ChannelName { get; set; }
        public Guid DeviceId { get; set; }
        public string DeviceName { get; set; }
    }
}
