/*
 * Writes each inspected MQTT packet to the given logger at trace level, with its direction, its
 * byte size and the raw buffer.
 */
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MQTTnet.Diagnostics.PacketInspection;

namespace RenneTra.Client.Mqtt;

/// <summary>
/// Logs every MQTT packet; attach <see cref="ProcessMqttPacketAsync"/> to a client's
/// InspectPacketAsync event.
/// </summary>
public class PaketInspector
{
    private readonly ILogger _logger;

    public PaketInspector(ILogger logger)
    {
        _logger = logger;
    }

    public void ProcessMqttPacket(InspectMqttPacketEventArgs context)
    {
        _logger.LogTrace("Received Packet. Direction:{Direction}, Size:{Size}, Content:{Content}", context.Direction,
            context.Buffer.Length, context.Buffer);
    }

    /// <summary>
    /// Matches the client's async event signature: it logs synchronously and returns an already
    /// completed task.
    /// </summary>
    public Task ProcessMqttPacketAsync(InspectMqttPacketEventArgs context)
    {
        ProcessMqttPacket(context);
        return Task.CompletedTask;
    }
}
