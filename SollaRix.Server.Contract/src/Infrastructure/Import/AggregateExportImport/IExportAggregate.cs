/*
 * Builds an export definition for one aggregate by type and id, then packs a list of definitions
 * into file bytes.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Contract.Infrastructure.Import.AggregateExportImport;

public interface IExportAggregate
{
	Task<AggregateExportDefinition> GetExportDefinitionAsync<T>(Guid aggregateId) where T : AggregateBase;
	Task<byte[]> CreateExportFileAsync(AggregateExportDefinitionList definitions);

}
