/*
 * Reverses the export in three steps, each taking the previous step's output. DecodeAsync inflates
 * raw Deflate bytes into UTF-8 JSON. DeserializeAsync checks every $type name against an allow
 * rule before Newtonsoft builds the definition list. PersistAsync passes one definition's events
 * and stored type to the repository.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Import.AggregateExportImport;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Text;

namespace SollaRix.Server.Eventstore.AggregateExportImport;

public class ImportAggregate : IImportAggregate
{
    private readonly IAggregateRepository _repository;

    public ImportAggregate(IAggregateRepository repository)
    {
        _repository = repository;
    }

    public async Task<string> DecodeAsync(byte[] itemToImport)
    {
        var decompressedStream = new MemoryStream();
        var uncompressedStream = new MemoryStream(itemToImport);
        await using (var decompressorStream = new System.IO.Compression.DeflateStream(uncompressedStream, System.IO.Compression.CompressionMode.Decompress))
        {
            await decompressorStream.CopyToAsync(decompressedStream).ConfigureAwait(false);
        }

        return Encoding.UTF8.GetString(decompressedStream.ToArray());
    }

    public Task<AggregateExportDefinitionList?> DeserializeAsync(string itemsToImport)
    {
        // Empty or whitespace input skips the type check and goes straight to the deserializer.
        if (!string.IsNullOrWhiteSpace(itemsToImport))
            EnsureKnownTypes(JToken.Parse(itemsToImport));

        var result = JsonConvert.DeserializeObject<AggregateExportDefinitionList>(itemsToImport,
            new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Auto
            });
        return Task.FromResult(result);
    }

    public Task PersistAsync(Guid aggregateId, AggregateExportDefinition definition)
    {
        // The type recorded at export travels with the events into the repository.
        return _repository.ImportEventsAsync(aggregateId, definition.Events, definition.Type);
    }

    private static void EnsureKnownTypes(JToken token)
    {
        // Only containers can hold properties; a bare value has no $type to check.
        if (token is not JContainer container)
            return;

        // Descendants walks the whole tree, so $type entries nested deep inside events are checked
        // too.
        foreach (var property in container.Descendants().OfType<JProperty>())
        {
            if (property.Name != "$type")
                continue;

            // A $type that is not a string, or names a type that cannot be loaded, yields null and
            // is rejected like a disallowed type.
            var type = property.Value.Type == JTokenType.String ? Type.GetType((string)property.Value!, false) : null;
            if (type == null || !IsKnownType(type))
                throw new JsonSerializationException($"Type '{property.Value}' is not allowed in an aggregate import.");
        }
    }

    private static bool IsKnownType(Type type)
    {
        // Arrays are judged by their element type, so X[] passes exactly when X does.
        if (type.IsArray)
            return IsKnownType(type.GetElementType()!);

        // Allowed types share the first namespace segment of this class, for example "SollaRix.";
        // the trailing dot stops a longer name with the same start from matching.
        string ownPrefix = typeof(ImportAggregate).Namespace!.Split('.')[0] + ".";
        bool isOwnType = type.Namespace?.StartsWith(ownPrefix, StringComparison.Ordinal) == true;

        // A generic type needs its own or a System.Collections namespace, and every type argument
        // must also be known. For example, List<X> with X under the own prefix passes, while
        // Dictionary<string, X> fails because string lies in System.
        if (type.IsGenericType)
            return (isOwnType || type.Namespace?.StartsWith("System.Collections", StringComparison.Ordinal) == true)
                   && type.GetGenericArguments().All(IsKnownType);

        return isOwnType;
    }
}
