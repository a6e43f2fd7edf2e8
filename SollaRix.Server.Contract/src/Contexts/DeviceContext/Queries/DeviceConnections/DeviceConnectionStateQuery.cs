/*
 * Defines the request for a device's connection state and the shapes of its answers. The query
 * names the device and carries a correlation id. One answer maps Guid keys to channels, each with
 * a serial number and cell id. The other wraps a ControllerConnectionStateResponse.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using MediatR;

namespace SollaRix.Server.Contract.Contexts.DeviceContext.Queries.DeviceConnections
{
    public class DeviceConnectionStateQuery : IQuery
    {
        public Guid DeviceId { get; set; }
        /// <summary>
        /// Init-only, so the correlation id can be set only while the query is being created and
        /// stays fixed afterwards.
        /// </summary>
        public Guid CorrelationId { get; init; }
    }

    public class DeviceConnectionChannel
    {
        public DeviceConnectionChannel(string serialNumber)
        {
            SerialNumber = serialNumber;
        }

        public string SerialNumber { get; set; }
        public Guid CellId { get; set; }
    }
    public class DeviceConnections: ResponseBase
    {
        public DeviceConnections(Guid responseId, long versionNumber) : base(responseId, versionNumber)
        {
            // Channels starts empty rather than null, so callers can add entries straight away.
            Channels = new Dictionary<Guid, DeviceConnectionChannel>();
        }

        public Dictionary<Guid, DeviceConnectionChannel> Channels { get;set; }
    }

    public class DeviceConnectionStateResponse : ResponseBase
    {
        public DeviceConnectionStateResponse(Guid responseId, long versionNumber) : base(responseId, versionNumber)
        {
        }

        public ControllerConnectionStateResponse StateResponseResponse { get; set; }
    }
}
