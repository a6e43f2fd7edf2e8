using Microsoft.Extensions.Logging;
using MQTTnet.Diagnostics.PacketInspection;

namespace RenneTra.Client.Mqtt;

public class PaketInspector : IMqttPacketInspector
{
    private readonly ILogger _logger;

    public PaketInspector(ILogger logger)
    {
        _logger = logger;
    }

    public void ProcessMqttPacket(ProcessMqttPacketContext context)
    {
        // Buffer is logged in full at Trace level, so every packet payload ends up in the log.
        _logger.LogTrace("Received Packet. Direction:{Direction}, Size:{Size}, Content:{Content}", context.Direction,
            context.Buffer.Length, context.Buffer);
    }
}
