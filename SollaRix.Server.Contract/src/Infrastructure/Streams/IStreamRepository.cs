/*
 * Stores stream records: persist, read the first record of a stream or null, delete, check
 * existence, and set a maximum record count.
 */
using SollaRix.Server.Contract.Infrastructure.Streams.Events;

namespace SollaRix.Server.Contract.Infrastructure.Streams;

public interface IStreamRepository 
{
	Task<PersistanceResult> PersistAsync<T>(T data) where T: StreamBase;

	Task<T?> GetFirstRecordAsync<T>(Guid streamId) where T: StreamBase;

	Task DeleteAsync(Guid streamId);

	Task<bool> ExistsAsync(Guid streamId);

	Task SetLimitAsync(Guid streamId, long maxRecords);
}
