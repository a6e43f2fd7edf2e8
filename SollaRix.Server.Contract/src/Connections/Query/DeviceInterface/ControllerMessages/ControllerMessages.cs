/*
 * Records for controller messages: a header with a typed payload, a server-connection notice with
 * its connection Guid and URI, and decimal CPU, RAM, disk and temperature readings.
 */
namespace SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages
{
    using System;

    public record HeaderPayloadMessage<T> : DeviceChannelEventBase
        where T : Payloads.IPayload
    {
        /// <summary>
        /// The null! and default! initialisers only silence nullable warnings. Both properties stay
        /// null or default until assigned.
        /// </summary>
        public string Header { get; set; } = null!;
        public T Payload { get; set; } = default!;
    }

    public record ServerConnected : DeviceEventBase
    {
        public Guid UniqueServerConnectionId { get; set; }
        public string ServerUri { get; set; } = string.Empty;
    }

    public record SystemStatisticsMessage : DeviceEventBase
    {
        public decimal CpuUtilisation { get; set; }
        public decimal RamUtilisation { get; set; }
        public decimal HddUtilisation { get; set; }
        public decimal CpuTemperature { get; set; }
    }
}
