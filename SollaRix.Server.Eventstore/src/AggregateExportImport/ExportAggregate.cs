/*
 * Builds a portable export of aggregates. It reads each aggregate's events from the repository and
 * wraps them in a definition. It then serializes a list of definitions to JSON with type names and
 * Deflate-compresses the result into a byte array that the import side can reverse.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Import.AggregateExportImport;
using Newtonsoft.Json;
using System.Text;

namespace SollaRix.Server.Eventstore.AggregateExportImport;

public class ExportAggregate : IExportAggregate
{
    private readonly IAggregateRepository _repository;

    public ExportAggregate(IAggregateRepository repository)
    {
        _repository = repository;
    }

    public async Task<AggregateExportDefinition> GetExportDefinitionAsync<T>(Guid aggregateId) where T: AggregateBase
    {
        var events = await _repository.GetAllEventsAsync<T>(aggregateId).ConfigureAwait(false);
        // An empty event list is treated as a missing aggregate, so an export never holds a
        // definition without events.
        if (!events.Any())
            throw new ArgumentException($"No Aggregate with ID {aggregateId} found.");
        
        return new AggregateExportDefinition
        {
            Events = events, 
            Type = typeof(T), 
            AggregateId = aggregateId
        };
    }

    public async Task<byte[]> CreateExportFileAsync(AggregateExportDefinitionList definitions)
    {
        // Auto writes a $type entry only where a value's runtime type differs from its declared
        // type, so derived event types come back as themselves on import.
        string jsonSerializedExport = JsonConvert.SerializeObject(definitions, 
            new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Auto
            });

        await using var compressedStream = new MemoryStream();
        await using var uncompressedStream = new MemoryStream(Encoding.UTF8.GetBytes(jsonSerializedExport));
        // leaveOpen keeps compressedStream usable after this block, and disposing the compressor
        // here flushes its last block, so ToArray must come after it.
        await using (var compressorStream = new System.IO.Compression.DeflateStream(compressedStream, System.IO.Compression.CompressionMode.Compress, leaveOpen: true))
        {
            await uncompressedStream.CopyToAsync(compressorStream).ConfigureAwait(false);
        }

        return compressedStream.ToArray();
    }
}
