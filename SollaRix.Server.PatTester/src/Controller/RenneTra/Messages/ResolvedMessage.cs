/*
 * Pairs a raw string message with the .NET event type named by its type string, so that
 * EventMessage can later deserialize the item. Create takes the segment after the last dot of
 * StringMessage.Type and asks the IEventResolver for a matching type. Two private constructors set
 * validity: the typed one marks the record valid, and the other marks it invalid with NullEvent as
 * the Type. The type string, item text, ids, channel type, start ticks and any exception are
 * carried over unchanged.
 */
using System;
using System.Linq;
using SollaRix.Server.Contract.Connections;
using SollaRix.Server.Contract.Infrastructure.Commands;
using RenneTra.Shared.Data;

namespace SollaRix.Server.PatTester.Controller.RenneTra.Messages;

public record ResolvedMessage : IRenneTraMessage
{
    private readonly long _ticksWhenStarted;

    private readonly Guid _deviceId;

    private readonly Guid _channelId;

    private readonly StreamItemId _id;

    private readonly Type _type;

    private readonly string _typeName;

    private readonly string _item;

    private readonly bool _isValid;

    private readonly Exception? _exception;

    private readonly ChannelType _channelType;

    public long TicksWhenStarted
    {
        get
        {
            return this._ticksWhenStarted;
        }
    }

    public Guid DeviceId
    {
        get
        {
            return this._deviceId;
        }
    }

    public Guid ChannelId
    {
        get
        {
            return this._channelId;
        }
    }

    public StreamItemId Id
    {
        get
        {
            return this._id;
        }
    }

    public Type Type
    {
        get
        {
            return this._type;
        }
    }

    public string TypeName
    {
        get
        {
            return this._typeName;
        }
    }

    public string Item
    {
        get
        {
            return this._item;
        }
    }

    public bool IsValid
    {
        get
        {
            return this._isValid;
        }
    }

    public Exception? Exception
    {
        get
        {
            return this._exception;
        }
    }

    public ChannelType ChannelType
    {
        get
        {
            return this._channelType;
        }
    }

    /// <summary>
    /// Valid form, used only when the resolver returned a type; Create always passes a null
    /// exception here.
    /// </summary>
    private ResolvedMessage(
        StreamItemId id,
        string item,
        Type type,
        string typeName,
        long ticksWhenStarted,
        Exception? exception,
        Guid deviceId,
        Guid channelId,
        ChannelType channelType)
    {
        _id = id;
        _type = type;
        _item = item;
        _typeName = typeName;
        _isValid = true;
        _ticksWhenStarted = ticksWhenStarted;
        _exception = exception;
        _deviceId = deviceId;
        _channelId = channelId;
        _channelType = channelType;
    }

    /// <summary>
    /// Invalid form: Type is set to NullEvent so it is never null.
    /// </summary>
    private ResolvedMessage(
        StreamItemId id,
        string item,
        string typeName,
        long ticksWhenStarted,
        Exception? exception,
        Guid deviceId,
        Guid channelId,
        ChannelType channelType)
    {
        _id = id;
        _item = item;
        _typeName = typeName;
        _type = typeof(NullEvent);
        _isValid = false;
        _ticksWhenStarted = ticksWhenStarted;
        _exception = exception;
        _deviceId = deviceId;
        _channelId = channelId;
        _channelType = channelType;
    }

    /// <summary>
    /// Outcomes: an invalid input stays invalid with its own exception. An unknown or empty name
    /// gives an invalid record with a null Exception. A thrown exception gives an invalid record
    /// that carries it.
    /// </summary>
    public static ResolvedMessage Create(StringMessage message, IEventResolver resolver)
    {
        Exception? exception = null;

        if (!message.IsValid)
        {
            return new ResolvedMessage(message.Id, message.Item, message.Type, message.TicksWhenStarted, message.Exception, message.DeviceId, message.ChannelId, message.ChannelType);
        }

        try
        {
            // Example: "Events.Cell.CellInfoGenerated" gives "CellInfoGenerated", and a type
            // string with no dot is used whole. Split returns at least one element, so the segment
            // is empty only when the string is empty or ends in a dot.
            string? lastSegment = message.Type.Split('.').LastOrDefault();

            if (string.IsNullOrEmpty(lastSegment))
            {
                return new ResolvedMessage(message.Id, message.Item, message.Type, message.TicksWhenStarted, exception, message.DeviceId, message.ChannelId, message.ChannelType);
            }

            // The bool result is ignored; only whether type comes back non-null decides the
            // outcome.
            resolver.TryGetEventType(lastSegment, out Type? type);
            return type != null ? new ResolvedMessage(message.Id, message.Item, type, message.Type, message.TicksWhenStarted, exception, message.DeviceId, message.ChannelId, message.ChannelType) : new ResolvedMessage(message.Id, message.Item, message.Type, message.TicksWhenStarted, exception, message.DeviceId, message.ChannelId, message.ChannelType);
        }
        catch (Exception exception2)
        {
            return new ResolvedMessage(message.Id, message.Item, message.Type, message.TicksWhenStarted, exception2, message.DeviceId, message.ChannelId, message.ChannelType);
        }
    }
}
