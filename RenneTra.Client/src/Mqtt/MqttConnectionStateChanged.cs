using System;

namespace RenneTra.Client.Mqtt;

/// <summary>
/// One change of the broker connection: connected or not, when, and why (the connect result or
/// the disconnect reason).
/// </summary>
public record MqttConnectionStateChanged
{
    public bool IsConnected { get; init; }
    public DateTime TimeStamp { get; init; } = DateTime.Now;
    public string Message { get; init; } = string.Empty;
}
