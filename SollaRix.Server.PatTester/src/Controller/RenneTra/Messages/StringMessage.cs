/*
 * Wraps a received stream item as an immutable message whose payload is decoded from UTF-8 bytes;
 * Create is the only way to build one, and it records a decoding failure in IsValid and Exception
 * instead of throwing.
 */
using System;
using RenneTra.Shared.Data;
using SollaRix.Server.Contract.Connections;

namespace SollaRix.Server.PatTester.Controller.RenneTra.Messages;

public record StringMessage : IRenneTraMessage
{
    public long TicksWhenStarted { get; }

    public Guid DeviceId { get; }

    public Guid ChannelId { get; }

    public StreamItemId Id { get; }

    public bool IsValid { get; }

    public Exception? Exception { get; }

    public string Type { get; }

    public string Item { get; }

    public ChannelType ChannelType { get; }

    private StringMessage(StreamItemId id, string type, string item, long ticksWhenStarted, bool isValid,
        Exception? exception, Guid deviceId, Guid channelId, ChannelType channelType)
    {
        Id = id;
        Type = type;
        Item = item;
        TicksWhenStarted = ticksWhenStarted;
        IsValid = isValid;
        Exception = exception;
        DeviceId = deviceId;
        ChannelId = channelId;
        ChannelType = channelType;
    }

    public static StringMessage Create(StreamItem item, Guid deviceId, Guid channelId, ChannelType channelType)
    {
        // These defaults remain if decoding throws, leaving Item empty and IsValid false.
        var str = string.Empty;
        var isValid = false;
        Exception? ex = null;
        try
        {
            // Encoding.UTF8 replaces malformed byte sequences with U+FFFD rather than throwing, so
            // such payloads still count as valid.
            str = System.Text.Encoding.UTF8.GetString(item.Item);
            isValid = true;
        }
        catch (Exception e)
        {
            ex = e;
        }

        // TicksWhenStarted is stamped here from local DateTime.Now, not taken from the stream
        // item.
        return new StringMessage(item.StreamItemId, item.ItemType, str, DateTime.Now.Ticks, isValid, ex, deviceId,
            channelId, channelType);
    }
}
