/*
 * Declares the repository contract for entities derived from BaseEntity: create, update, delete,
 * and load by id, by id set or by a named field's value. Every operation takes a
 * SharedTransaction, so callers obtain one first and can chain several calls inside it.
 */
using SollaRix.Server.Utils.Common.Domains;
using SollaRix.Server.Utils.Common.Exceptions;

namespace SollaRix.Server.Utils.Server.Database;

public interface IDefaultRepository<T> where T : BaseEntity
{
    Task CreateAsync(T entity, SharedTransaction transaction);
    Task UpdateAsync(T entity, SharedTransaction transaction);
    Task CreateOrUpdateAsync(T entity, SharedTransaction transaction);
    Task DeleteAsync(Guid entityId, SharedTransaction transaction);
    Task<T[]> LoadAllAsync(SharedTransaction transaction);
    /// <summary>
    /// The id here and in LoadExistingOrDefaultAsync is nullable, unlike the Guid taken by
    /// DeleteAsync.
    /// </summary>
    Task<T> LoadAsync(Guid? entityId, SharedTransaction transaction);
    /// <summary>
    /// Returns only a count, not the matching entities.
    /// </summary>
    Task<long> CountByFieldValueAsync(string fieldName, string fieldValue, SharedTransaction transaction);
    Task<T[]> LoadAllByFieldValueAsync(string fieldName, string fieldValue, SharedTransaction transaction);
    Task<T[]> LoadAllByFieldValueAsync(string fieldName, Guid? fieldValue, SharedTransaction transaction);
    Task<T[]> LoadAllByFieldValueAsync(string fieldName, Guid[] ids, SharedTransaction transaction);
    Task<T> LoadExistingOrDefaultAsync(Guid? entityId, SharedTransaction transaction);
    Task<T[]> LoadEntitiesByIdsAsync(Guid[] entityIds, SharedTransaction transaction);
    Task DeleteManyAsync(Guid[] entityIds, SharedTransaction transaction, bool ignoreCountOfItems = false);
    Task<T[]> LoadAllAsync(Guid[] ids, SharedTransaction transaction);
}
