/*
 * Turns a ResolvedMessage, which holds a raw JSON item and the event type found for it, into an
 * immutable record holding a typed IDeviceEvent. Create picks one of three routes. An invalid
 * message becomes an empty ErrorMessage. A HeaderPayloadMessage<> type goes through
 * GenerateGenericEvent, which reads a Header/Created/EventId/Payload envelope and maps the header
 * text to a payload type. Any other type is deserialized directly. The device id, and for channel
 * events the channel id and type, are then copied onto the event from the message, and every
 * result keeps the source message with its id, start ticks, validity and exception.
 */
using System;
using SollaRix.Server.Contract.Connections;
using SollaRix.Server.Contract.Connections.Query;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages.Payloads;
using RenneTra.Shared.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SollaRix.Server.PatTester.Controller.RenneTra.Messages;

public record EventMessage : IRenneTraMessage
{
    /// <summary>
    /// Messages for the ArgumentException thrown when the matching envelope field is absent from
    /// the JSON item.
    /// </summary>
    private const string NoCreatedFieldFound = "No Created-Field found";
    private const string NoEventIdFieldFound = "No EventId-Field found";
    private const string NoHeaderFieldFound = "No Header-Field found";
    private const string NoPayloadFieldFound = "No Payload-Field found";
    private readonly long _ticksWhenStarted;

    private readonly bool _isValid;

    private readonly Exception? _exception;

    private readonly Guid _deviceId;

    private readonly Guid _channelId;

    private readonly StreamItemId _id;

    private readonly IDeviceEvent? _deviceEvent;

    /// <summary>
    /// The only mutable field: the constructor sets it, and the ResolvedMessage setter can replace
    /// it later; it holds the message this record was built from.
    /// </summary>
    private ResolvedMessage? _resolvedMessage;

    public long TicksWhenStarted
    {
        get
        {
            return this._ticksWhenStarted;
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

    public IDeviceEvent? DeviceEvent
    {
        get
        {
            return this._deviceEvent;
        }
    }
    public ResolvedMessage? ResolvedMessage
    {
        get
        {
            return this._resolvedMessage;
        }
        set
        {
            this._resolvedMessage = value;
        }
    }

    /// <summary>
    /// Private, so records are built only through Create; deviceEvent is stored as given.
    /// </summary>
    private EventMessage(
        StreamItemId id,
        IDeviceEvent deviceEvent,
        long ticksWhenStarted,
        bool isValid,
        Exception? exception,
        Guid deviceId,
        Guid channelId,
        ResolvedMessage? resolvedMessage)
    {
        _id = id;
        _deviceEvent = deviceEvent;
        _ticksWhenStarted = ticksWhenStarted;
        _isValid = isValid;
        _exception = exception;
        _deviceId = deviceId;
        _channelId = channelId;
        ResolvedMessage = resolvedMessage;
    }

    /// <summary>
    /// Example: a valid message whose Type is a plain event class and whose Item deserializes to an
    /// IDeviceChannelEvent takes the third route, with DeviceId, ChannelId and ChannelType
    /// overwritten from the message. JSON parse errors are not caught here and reach the caller.
    /// </summary>
    public static EventMessage Create(ResolvedMessage message)
    {
        // An invalid message has no usable item, so a bare ErrorMessage stands in and the
        // message's own Exception carries the failure.
        if (!message.IsValid)
        {
            return new EventMessage(
                message.Id,
                new ErrorMessage(),
                message.TicksWhenStarted,
                message.IsValid,
                message.Exception,
                message.DeviceId,
                message.ChannelId,
                message);
        }

        // Matches any closed HeaderPayloadMessage<T>; the resolved T is not used, because
        // GenerateGenericEvent picks the payload type from the Header text.
        if (message.Type.IsGenericType &&
            message.Type.GetGenericTypeDefinition() == typeof(HeaderPayloadMessage<>))
        {
            IDeviceEvent genericDeviceEvent = GenerateGenericEvent(message.Item);
            // GenerateGenericEvent sets only Created, EventId, Header and Payload, so the device
            // identity has to come from the message.
            genericDeviceEvent.DeviceId = message.DeviceId;
            if (genericDeviceEvent is IDeviceChannelEvent channelGenericMessageEvent)
            {
                channelGenericMessageEvent.ChannelId = message.ChannelId;
                channelGenericMessageEvent.ChannelType = message.ChannelType;
                return new EventMessage(
                    message.Id,
                    channelGenericMessageEvent,
                    message.TicksWhenStarted,
                    message.IsValid,
                    message.Exception,
                    message.DeviceId,
                    message.ChannelId,
                    message);
            }

            return new EventMessage(
                message.Id,
                genericDeviceEvent,
                message.TicksWhenStarted,
                message.IsValid,
                message.Exception,
                message.DeviceId,
                message.ChannelId,
                message);
        }

        object? obj = JsonConvert.DeserializeObject(message.Item, message.Type);
        // Tested before IDeviceEvent because a channel event also satisfies IDeviceEvent, and the
        // later test would skip ChannelId and ChannelType.
        if (obj is IDeviceChannelEvent channelMessageEvent)
        {
            channelMessageEvent.DeviceId = message.DeviceId;
            channelMessageEvent.ChannelId = message.ChannelId;
            channelMessageEvent.ChannelType = message.ChannelType;
            return new EventMessage(
                message.Id,
                channelMessageEvent,
                message.TicksWhenStarted,
                message.IsValid,
                message.Exception,
                message.DeviceId,
                message.ChannelId,
                message);
        }

        if (obj is IDeviceEvent deviceEvent)
        {
            deviceEvent.DeviceId = message.DeviceId;
            return new EventMessage(
                message.Id,
                deviceEvent,
                message.TicksWhenStarted,
                message.IsValid,
                message.Exception,
                message.DeviceId,
                message.ChannelId,
                message);
        }

        // Reached when deserialization gives null or an object that is not a device event. IsValid
        // still copies the message's true value, so the failure shows only through the
        // ErrorMessage, whose exception message is "Item".
        return new EventMessage(message.Id, new ErrorMessage { Exception = new ArgumentException(nameof(message.Item)), Created = DateTimeOffset.Now }, message.TicksWhenStarted, message.IsValid, message.Exception, message.DeviceId, message.ChannelId, message);
    }

    /// <summary>
    /// Parses data as a JSON object and dispatches on its Header string. Text that is not a JSON
    /// object, or a missing Header, throws before the try and leaves the method.
    /// </summary>
    private static IDeviceEvent GenerateGenericEvent(string data)
    {
        JObject item = JObject.Parse(data);

        string? header = (item["Header"] ?? throw new ArgumentException(NoHeaderFieldFound)).Value<string>();

        try
        {
            // Headers not listed here, and ScriptStarted, keep their payload as raw text in an
            // UnknownPayload. An exception from a typed Create, such as payload JSON that does not
            // fit the type, becomes an InvalidPayload event.
            return header switch
            {
                "CellInfoGenerated" => Create<CellInfoGeneratedPayload>(item),
                "HardwareInfoGenerated" => Create<HardwareInfoGeneratedPayload>(item),
                "CellInsertionStateChanged" => Create<CellInsertionStateChangedPayload>(item),
                "MessageCreated" => Create<MessageCreatedPayload>(item),
                "ScriptExecutionStateChanged" => Create<ScriptExecutionStateChangedPayload>(item),
                "PGStatChanged" => Create<PgStatChangedPayload>(item),
                "ScriptProgressGenerated" => Create<ScriptProgressGeneratedPayload>(item),
                "DataCreated" => Create<DataCreatedPayload>(item),
                "HeaderCreated" => Create<HeaderCreatedPayload>(item),
                "ScriptMemoryAllocated" => Create<ScriptMemoryAllocatedPayload>(item),
                "ScriptReceived" => Create<ScriptReceivedPayload>(item),
                "ScriptStarted" => CreateUnknown(item),
                "StatusChanged" => Create<StatusChangedPayload>(item),
                "Resetted" => Create<ResettedPayload>(item),
                "InitCompleted" => Create<InitCompletePayload>(item),
                "QueueLengthChanged" => Create<QueueLengthChanged>(item),
                "TemperatureUpdated" => Create<TemperatureUpdated>(item),
                _ => CreateUnknown(item)
            };
        }
        catch (Exception exception)
        {
            // CreateInvalid rereads the same envelope fields, so a missing or malformed Created,
            // EventId, Header or Payload field throws again here and escapes; only payload
            // failures end as InvalidPayload.
            return CreateInvalid(item, exception);
        }
    }

    /// <summary>
    /// Copies the envelope, storing the Payload token's string value unparsed; a null EventId
    /// becomes an empty string, which Guid.Parse rejects with a FormatException.
    /// </summary>
    private static HeaderPayloadMessage<UnknownPayload> CreateUnknown(JObject item)
    {
        return new HeaderPayloadMessage<UnknownPayload>
        {
            Created = (item["Created"] ?? throw new ArgumentException(NoCreatedFieldFound)).Value<DateTime>(),
            EventId = Guid.Parse((item["EventId"] ?? throw new ArgumentException(NoEventIdFieldFound)).Value<string>() ?? string.Empty),
            Header = (item["Header"] ?? throw new ArgumentException(NoHeaderFieldFound)).Value<string>(),
            Payload = new UnknownPayload { Content = (item["Payload"] ?? throw new ArgumentException(NoPayloadFieldFound)).Value<string>() }
        };
    }

    /// <summary>
    /// Same envelope copy as CreateUnknown, plus the exception and its message, so the caller gets
    /// an event rather than a thrown error.
    /// </summary>
    private static HeaderPayloadMessage<InvalidPayload> CreateInvalid(JObject item, Exception exception)
    {
        return new HeaderPayloadMessage<InvalidPayload>
        {
            Created = (item["Created"] ?? throw new ArgumentException(NoCreatedFieldFound)).Value<DateTime>(),
            EventId = Guid.Parse((item["EventId"] ?? throw new ArgumentException(NoEventIdFieldFound)).Value<string>() ?? string.Empty),
            Header = (item["Header"] ?? throw new ArgumentException(NoHeaderFieldFound)).Value<string>(),
            Payload = new InvalidPayload
            {
                Content = (item["Payload"] ?? throw new ArgumentException(NoPayloadFieldFound)).Value<string>(), Error = exception.Message,
                Exception = exception
            }
        };
    }

    /// <summary>
    /// Reads Created, EventId, Header and Payload in that order and throws on the first one
    /// missing. Payload must be a JSON string whose text is itself JSON for T; the literal null
    /// deserializes to null and raises InvalidOperationException, which GenerateGenericEvent
    /// catches.
    /// </summary>
    private static HeaderPayloadMessage<T> Create<T>(JObject item) where T : IPayload, new()
    {
        DateTime created = (item["Created"] ?? throw new ArgumentException(NoCreatedFieldFound)).Value<DateTime>();

        Guid eventId = Guid.Parse((item["EventId"] ?? throw new ArgumentException(NoEventIdFieldFound)).Value<string>() ?? string.Empty);

        string? header = (item["Header"] ?? throw new ArgumentException(NoHeaderFieldFound)).Value<string>();

        T? instance = JsonConvert.DeserializeObject<T>(
                         (item["Payload"] ?? throw new ArgumentException(NoPayloadFieldFound)).Value<string>() ?? string.Empty);
        if (instance == null)
        {
            throw new InvalidOperationException("Payload is null");
        }

        return new HeaderPayloadMessage<T>()
        {
            Created = created,
            EventId = eventId,
            Header = header,
            Payload = instance != null ? instance : new T()
        };
    }
}
