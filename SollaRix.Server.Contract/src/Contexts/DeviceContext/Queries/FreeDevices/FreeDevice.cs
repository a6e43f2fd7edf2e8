/*
 * Summarizes a device that has free channels: its name, current temperature and number of free
 * channels. All three values are stored as given by the constructor.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using MediatR;

namespace SollaRix.Server.Contract.Contexts.DeviceContext.Queries.FreeDevices
{
    public class FreeDevice : ResponseBase
    {
        public FreeDevice(Guid responseId, long versionNumber, string deviceName, decimal actualTemperature, int channelsFree) : base(responseId, versionNumber)
        {
            DeviceName = deviceName;
            ActualTemperature = actualTemperature;
            ChannelsFree = channelsFree;
        }

        public string DeviceName { get; set; }
        public decimal ActualTemperature { get; set; }
        public int ChannelsFree { get; set; }
    }
}
