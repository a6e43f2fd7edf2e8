/*
 * Board message reporting a device's details: daemon version, IP addresses, hostname and instance
 * id, tagged with its channel.
 */
using NorraVio.Hardware.HardwareCommunications;
using System;

namespace NorraVio.Board.Messages;

public sealed record DeviceInfoChanged : IBoardMessage
{
    public Guid EventId { get; set; }
    public DateTimeOffset Created { get; set; }
    /// <summary>
    /// Starts as version 0.0 rather than null until set.
    /// </summary>
    public System.Version MidevioDaemonVersion { get; set; } = new();
    public string[] IpAddresses { get; set; } = [];
    public string Hostname { get; set; } = String.Empty;
    public Guid InstanceId { get; set; }
    public ChannelTag ChannelTag { get; set; }
}
