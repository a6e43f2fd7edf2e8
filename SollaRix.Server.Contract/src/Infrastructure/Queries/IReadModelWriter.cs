/*
 * Writes read model documents: bulk insert, upsert, delete one or all, and create an index.
 */
namespace SollaRix.Server.Contract.Infrastructure.Queries;

public interface IReadModelWriter<T> : IReadmodelDatabase where T: IResponse
{
	Task InsertManyAsync(IEnumerable<T> dtos);
	Task UpsertAsync(T dto);
	Task DeleteAsync(T dto);
	Task DeleteAllAsync();
	void CreateIndex(IndexOptions<T> options);
}
