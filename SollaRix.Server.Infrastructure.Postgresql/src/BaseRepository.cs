/*
 * Generic base for Postgres repositories whose tables hold an id, a version and a JSON value
 * column. Most methods pass the subclass's TableName to RepositoryHelpers. Every write (create,
 * update, upsert, the three delete forms) then awaits OnInsertOrUpdateAsync on the same
 * SharedTransaction. LoadAllAsync by ids and the two Guid lookups by JSON field build their own
 * SQL.
 */
using SollaRix.Server.Utils.Common.Domains;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Infrastructure.Postgresql;

public abstract class BaseRepository<T> : IDefaultRepository<T> where T : BaseEntity
{
	/// <summary>
	/// Built on first use and kept for the instance's life, so TableName must not change after that
	/// first call.
	/// </summary>
	private string _loadAllSql;

	protected abstract string TableName { get; }
	/// <summary>
	/// unnest turns the ids array into rows joined to the table. Ids with no row are dropped, a
	/// duplicate id returns its row twice, and without ORDER BY the result order is unspecified.
	/// </summary>
	private string LoadAllSql => _loadAllSql ??= $@"SELECT t.id, t.version, t.value
					FROM unnest(@ids::uuid[]) AS u(id)
					JOIN {TableName} AS t ON t.id = u.id;";

	public async Task CreateAsync(T entity, SharedTransaction transaction)
	{
		await RepositoryHelpers.CreateAsync(entity, transaction, TableName).ConfigureAwait(false);
		// The hook runs only after the helper completes; if the helper throws, the hook is
		// skipped.
		await OnInsertOrUpdateAsync(transaction).ConfigureAwait(false);
	}

	public async Task UpdateAsync(T entity, SharedTransaction transaction)
	{
		await RepositoryHelpers.UpdateAsync(entity, transaction, TableName).ConfigureAwait(false);
		// Every write runs the hook afterwards in the same transaction, so
		// overrides see the change before commit.
		await OnInsertOrUpdateAsync(transaction).ConfigureAwait(false);
	}

	public async Task CreateOrUpdateAsync(T entity, SharedTransaction transaction)
	{
		await RepositoryHelpers.CreateOrUpdateAsync(entity, transaction, TableName).ConfigureAwait(false);
		await OnInsertOrUpdateAsync(transaction).ConfigureAwait(false);
	}

	public async Task DeleteAsync(Guid entityId, SharedTransaction transaction)
	{
		await RepositoryHelpers.DeleteAsync(entityId, transaction, TableName).ConfigureAwait(false);
		// Deletes also trigger the insert-or-update hook, so overrides must handle removals too.
		await OnInsertOrUpdateAsync(transaction).ConfigureAwait(false);
	}

	public async Task DeleteManyAsync(Guid[] entityIds, SharedTransaction transaction, bool ignoreCountOfItems = false)
	{
		await RepositoryHelpers.DeleteManyAsync(entityIds, transaction, TableName, ignoreCountOfItems).ConfigureAwait(false);
		await OnInsertOrUpdateAsync(transaction).ConfigureAwait(false);
	}

	public async Task DeleteManyByFieldIdsAsync(string fieldName, Guid[] entityIds, SharedTransaction transaction)
	{
		await RepositoryHelpers.DeleteManyByFieldIdsAsync(fieldName, entityIds, transaction, TableName).ConfigureAwait(false);
		await OnInsertOrUpdateAsync(transaction).ConfigureAwait(false);
	}

	public async Task<T[]> LoadAllAsync(SharedTransaction transaction)
	{
		return await RepositoryHelpers.LoadAllEntitiesAsync<T>(transaction, TableName).ConfigureAwait(false);
	}

	public async Task<T[]> LoadAllAsync(Guid[] ids, SharedTransaction transaction)
	{
		// The anonymous object's ids property binds to @ids, which the SQL casts to uuid[].
		return await RepositoryHelpers.LoadEntitiesWithCustomQueryAsync<T>(LoadAllSql, new { ids }, transaction).ConfigureAwait(false);
	}

	public async Task<T> LoadAsync(Guid? entityId, SharedTransaction transaction)
	{
		return await RepositoryHelpers.LoadEntityAsync<T>(entityId, transaction, TableName).ConfigureAwait(false);
	}

	/// <inheritdoc />
	public async Task<long> CountByFieldValueAsync(string fieldName, string fieldValue, SharedTransaction transaction)
	{
		return await RepositoryHelpers.CountByFieldValueAsync(fieldName, fieldValue, transaction, TableName).ConfigureAwait(false);
	}

	public async Task<T[]> LoadAllByFieldValueAsync(string fieldName, string fieldValue, SharedTransaction transaction)
	{
		return await RepositoryHelpers.LoadAllByFieldValueAsync<T>(fieldName, fieldValue, transaction, TableName).ConfigureAwait(false);
	}

	public async Task<T[]> LoadAllByFieldValueAsync(string fieldName, bool fieldValue, SharedTransaction transaction)
	{
		return await RepositoryHelpers.LoadAllByFieldValueAsync<T>(fieldName, fieldValue, transaction, TableName).ConfigureAwait(false);
	}

	public async Task<T[]> LoadAllByFieldValueAsync(string fieldName, Guid? fieldValue, SharedTransaction transaction)
	{
		// The JSON key is bound as the @jsonField parameter; only TableName is spliced into the
		// SQL text.
		var jsonField = fieldName.ToLowerFirstLetter();
		// ->> yields the property as text, cast to uuid for comparison. A null fieldValue makes =
		// evaluate to NULL, so no rows match, and a stored value that is not a valid uuid makes
		// the cast fail the query.
		return await RepositoryHelpers.LoadEntitiesWithCustomQueryAsync<T>(@$"SELECT id, version, value
						  FROM {TableName}
						  WHERE CAST(value->>@jsonField as uuid) = @fieldValue", new { fieldValue, jsonField }, transaction).ConfigureAwait(false);
	}

	public async Task<T[]> LoadAllByFieldValueAsync(string fieldName, Guid[] ids, SharedTransaction transaction)
	{
		var jsonField = fieldName.ToLowerFirstLetter();
		// ANY(@ids) matches rows whose property equals any array element; an empty array returns
		// no rows.
		return await RepositoryHelpers.LoadEntitiesWithCustomQueryAsync<T>(@$"SELECT id, version, value
						  FROM {TableName}
						  WHERE CAST(value->>@jsonField as uuid) = ANY(@ids)", new { ids, jsonField }, transaction).ConfigureAwait(false);
	}

	public async Task<T[]> LoadEntitiesByIdsAsync(Guid[] entityIds, SharedTransaction transaction)
	{
		return await RepositoryHelpers.LoadEntitiesByIdsAsync<T>(entityIds, transaction, TableName).ConfigureAwait(false);
	}

	public async Task<T> LoadExistingOrDefaultAsync(Guid? entityId, SharedTransaction transaction)
	{
		// A null id skips the query entirely.
		if (entityId.HasValue)
		{
			var entity = await LoadAsync(entityId, transaction)
				.ConfigureAwait(false);
			if (entity != null)
			{
				return entity;
			}
		}

		// Reached on a null id or a missing row; BaseEntity is a class, so this is null.
		return default(T);
	}

	/// <summary>
	/// Default no-op; overrides run inside the caller's transaction after every write in this
	/// class.
	/// </summary>
	public virtual Task OnInsertOrUpdateAsync(SharedTransaction transaction)
	{
		return Task.CompletedTask;
	}
}
