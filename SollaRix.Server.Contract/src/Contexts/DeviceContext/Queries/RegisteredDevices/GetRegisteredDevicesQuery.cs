/*
 * Lists a registered device by name together with its channels, each identified by id and name.
 * The constructor keeps the channel list it is given, so the caller's list is shared and a null
 * list is stored as null.
 */
using System;
using System.Collections.Generic;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using MediatR;

namespace SollaRix.Server.Contract.Contexts.DeviceContext.Queries.RegisteredDevices
{
    public class RegisteredDevice : ResponseBase
    {
        public RegisteredDevice(Guid responseId, long versionNumber, string deviceName, List<RegisteredChannel> channels) : base(responseId, versionNumber)
        {
            DeviceName = deviceName;
            Channels = channels;
        }

        public string DeviceName { get; set; }
        public List<RegisteredChannel> Channels { get; set; }
    }

    public class RegisteredChannel
    {
        public Guid ChannelId { get; set; }
        public string ChannelName { get; set; }
    }
}
