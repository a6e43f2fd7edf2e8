// Stand-in for a tester of the older protocol: the items its RenneTra streams carry, in the shapes
// the server's controller reads them (SollaRix.Server.PatTester StringMessage -> ResolvedMessage -> EventMessage): the
// item type names a device message class (only its last dot-separated part is looked up), the item
// is that message as JSON; a "HeaderPayloadMessage" carries its header name and its payload as a
// JSON string.
using System.Text;
using System.Text.Json;
using RenneTra.Shared.Data;

namespace PatTester;

public static class StreamItems
{
    /// <summary>
    /// A device message of the given class, with its event id and creation time.
    /// </summary>
    public static StreamItem Message(string type, object message)
    {
        var json = JsonSerializer.SerializeToNode(message)!.AsObject();
        json["EventId"] = Guid.NewGuid();
        json["Created"] = DateTimeOffset.Now;
        return new StreamItem(StreamItemId.None, type, Encoding.UTF8.GetBytes(json.ToJsonString()));
    }

    /// <summary>
    /// A header and its payload (CellInfoGenerated, ScriptExecutionStateChanged, HeaderCreated,
    /// DataCreated, MessageCreated, Resetted, InitCompleted, ...).
    /// </summary>
    public static StreamItem Header(string header, object payload) =>
        Message("HeaderPayloadMessage", new { Header = header, Payload = JsonSerializer.Serialize(payload) });
}
