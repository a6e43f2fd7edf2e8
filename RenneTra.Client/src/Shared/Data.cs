using System;
using System.Text;
using MessagePack;
using Newtonsoft.Json;

namespace RenneTra.Shared.Data;

/// <summary>
/// Fill level of a stream's queue as the server reports it. The client starts from
/// <see cref="UnderLoad"/> until the first response tells otherwise.
/// </summary>
public enum BufferState
{
    Ok = 0,
    Warning = 1,
    Full = 2,
    UnderLoad = 3
}

/// <summary>
/// Name of a stream. Prints as the bare name, so it can be put straight into a topic.
/// </summary>
[MessagePackObject]
public readonly record struct StreamName([property: Key(0)] string Name)
{
    public override string ToString() => Name ?? string.Empty;

    public static implicit operator StreamName(string name) => new(name);
}

/// <summary>
/// Sequence number of an item within its stream; 0 means "not yet numbered".
/// </summary>
[MessagePackObject]
public record StreamItemId([property: Key(0)] ulong Id)
{
    public static StreamItemId None { get; } = new(0);

    [IgnoreMember]
    public bool IdValid => Id > 0;

    public override string ToString() => Id.ToString();
}

/// <summary>
/// One item of a stream: its id, the name of the type it was made from and that object as UTF-8
/// JSON text.
/// </summary>
[MessagePackObject]
public record StreamItem(
    [property: Key(0)] StreamItemId StreamItemId,
    [property: Key(1)] string ItemType,
    [property: Key(2)] byte[] Item)
{
    private static readonly JsonSerializerSettings JsonSettings = new()
    {
        ReferenceLoopHandling = ReferenceLoopHandling.Ignore
    };

    /// <summary>
    /// Wraps an object as a not yet numbered item (the stream numbers it when it is added). The
    /// type name is the object's run-time type, namespace included and without assembly details,
    /// so a reader can look it up by its last dot-separated segment.
    /// </summary>
    public static StreamItem Create<T>(T item)
    {
        var type = item?.GetType() ?? typeof(T);
        var json = JsonConvert.SerializeObject(item, type, JsonSettings);
        return new StreamItem(StreamItemId.None, TypeName(type), Encoding.UTF8.GetBytes(json));
    }

    private static string TypeName(Type type)
    {
        // FullName of a generic type carries assembly-qualified arguments; namespace plus name keep
        // the last segment readable ("HeaderPayloadMessage`1").
        if (type.IsGenericType || type.FullName is null)
            return string.IsNullOrEmpty(type.Namespace) ? type.Name : $"{type.Namespace}.{type.Name}";
        return type.FullName.Replace('+', '.');
    }
}

/// <summary>
/// Queue figures of the server-side stream at the time an item was sent.
/// </summary>
[MessagePackObject]
public record StreamState(
    [property: Key(0)] ulong ItemsInQueue,
    [property: Key(1)] BufferState BufferState,
    [property: Key(2)] int Rate);
