/*
 * Imports in three steps: decode bytes to text, deserialize the text to definitions, then persist
 * each under an aggregate id.
 */
namespace SollaRix.Server.Contract.Infrastructure.Import.AggregateExportImport;

public interface IImportAggregate
{
	Task<string> DecodeAsync(byte[] itemToImport);
	Task<AggregateExportDefinitionList> DeserializeAsync(string itemsToImport);
	Task PersistAsync(Guid aggregateId, AggregateExportDefinition definition);
}
