/*
 * Static helpers that store entities in PostgreSQL tables shaped as (id, version, jsonb value),
 * using Dapper on the connection of the SharedTransaction passed in. The loaders select id,
 * version and value, then hand the rows to DeserializeEntity, which rebuilds each entity from its
 * JSON and sets Id and Version from the columns. The writers serialize the whole entity with
 * JsonOptionsProvider.Options and compare the affected-row count against what they expect,
 * throwing when it differs. The field filters match a top-level JSON key built by
 * fieldName.ToLowerFirstLetter(). CreateTableIfNotExists and CreateTableIfNotExistsAsync create
 * the table shape the other methods rely on.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Dapper;
using SollaRix.Server.Utils.Common;
using SollaRix.Server.Utils.Common.Domains;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Json;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Infrastructure.Postgresql;

public static class RepositoryHelpers
{
	/// <summary>
	/// Returns null when no row matches. A null entityId also yields null, because SQL "id = NULL"
	/// matches nothing. SingleOrDefault would throw on two rows, but tables made by
	/// CreateTableIfNotExists make id the primary key. tableName is placed directly into the SQL
	/// text, so it must be a valid table name.
	/// </summary>
	public static async Task<T?> LoadEntityAsync<T>(Guid? entityId, SharedTransaction transaction, string tableName)
		where T : BaseEntity
	{
		var sql = "SELECT id, version, value FROM " + tableName + " WHERE id = @entityId";

		var rows = await transaction.Connection.QueryAsync<EntityRecord<T>>(sql, new { entityId }).ConfigureAwait(false);

		return DeserializeEntity(rows).SingleOrDefault();
	}

	public static async Task<T[]> LoadAllEntitiesAsync<T>(SharedTransaction transaction, string tableName)
		where T : BaseEntity
	{
		var sql = "SELECT id, version, value FROM " + tableName;

		var rows = await transaction.Connection.QueryAsync<EntityRecord<T>>(sql).ConfigureAwait(false);

		return DeserializeEntity(rows);
	}

	/// <summary>
	/// Maps the first column of the first row to T. Any further rows are ignored. With no rows it
	/// returns default(T), which is 0 for long rather than null.
	/// </summary>
	public static async Task<T?> QuerySingleValueAsync<T>(string sql, object parameters, SharedTransaction transaction)
	{
		var rows = await transaction.Connection.QueryAsync<T>(sql, parameters).ConfigureAwait(false);

		return rows.FirstOrDefault();
	}

	public static async Task<long> CountByFieldValueAsync(string fieldName,
		string fieldValue,
		SharedTransaction transaction,
		string tableName)
	{
		// Both sides are lowercased and trimmed, so the match ignores case and surrounding spaces.
		// The ->> operator reads the key as text. Rows that lack the key give NULL and are not
		// counted.
		return await QuerySingleValueAsync<long>($"""
		                                          SELECT count(*)
		                                          						  FROM {tableName}
		                                          						  WHERE TRIM(LOWER(value->>'{fieldName.ToLowerFirstLetter()}')) = TRIM(LOWER(@fieldValue))
		                                          """,
			new { fieldValue },
			transaction).ConfigureAwait(false);
	}

	public static async Task<T[]> LoadAllByFieldValueAsync<T>(string fieldName,
		string fieldValue,
		SharedTransaction transaction,
		string tableName)
		where T : BaseEntity
	{
		return await LoadEntitiesWithCustomQueryAsync<T>($"""
		                                                  SELECT id, version, value
		                                                  						  FROM {tableName}
		                                                  						  WHERE TRIM(LOWER(value->>'{fieldName.ToLowerFirstLetter()}')) = TRIM(LOWER(@fieldValue))
		                                                  """,
			new { fieldValue },
			transaction).ConfigureAwait(false);
	}

	/// <summary>
	/// Loads entities of type BaseEntity where the value in the property is an adequate bool
	/// </summary>
	public static async Task<T[]> LoadAllByFieldValueAsync<T>(string fieldName,
		bool fieldValue,
		SharedTransaction transaction,
		string tableName)
		where T : BaseEntity
	{
		// Here -> keeps the value as jsonb so it can be cast to boolean and compared with the
		// bound bool. Rows without the key give NULL and are left out.
		return await LoadEntitiesWithCustomQueryAsync<T>($"""
		                                                  SELECT id, version, value
		                                                  						  FROM {tableName}
		                                                  						  WHERE CAST(value->'{fieldName.ToLowerFirstLetter()}' as boolean) = @fieldValue
		                                                  """,
			new { fieldValue },
			transaction).ConfigureAwait(false);
	}

	/// <summary>
	/// The result order does not follow the order of ids. Ids with no row are simply absent, and a
	/// duplicate id does not duplicate its row.
	/// </summary>
	public static async Task<T[]> LoadEntitiesByIdsAsync<T>(Guid[] ids, SharedTransaction transaction, string tableName)
		where T : BaseEntity
	{
		var sql = "SELECT id, version, value FROM " + tableName + " WHERE id = ANY(@Ids)";

		var rows = await transaction.Connection.QueryAsync<EntityRecord<T>>(sql, new { Ids = ids }).ConfigureAwait(false);

		return DeserializeEntity(rows);
	}

	public static async Task DeleteAsync(Guid entityId, SharedTransaction transaction, string tableName)
	{
		var sql = "DELETE FROM " + tableName + " WHERE id = @Id";

		int affectedRows = await transaction.Connection.ExecuteAsync(sql, new { Id = entityId }).ConfigureAwait(false);

		// Exactly one deleted row is required, so deleting an id that does not exist throws.
		if (affectedRows != 1)
		{
			throw new Exception($"Delete of row in table {tableName} with the id {entityId} failed");
		}
	}

	public static async Task DeleteManyAsync(Guid[] entityIds,
		SharedTransaction transaction,
		string tableName,
		bool ignoreCountOfItems = false)
	{
		var sql = "DELETE FROM " + tableName + " WHERE id = ANY(@Ids)";

		var affectedRows = await transaction.Connection.ExecuteAsync(sql, new { Ids = entityIds }).ConfigureAwait(false);

		// A duplicate id counts twice in Length but deletes one row. For example, [a, a] gives
		// affectedRows 1 against Length 2, which throws unless ignoreCountOfItems is true.
		if (ignoreCountOfItems == false && affectedRows != entityIds.Length)
		{
			throw new Exception($"Delete of row(s) in table {tableName} with the id(s) {string.Join(", ", entityIds)} failed");
		}
	}

	public static async Task DeleteManyByFieldIdsAsync(string fieldName,
		Guid[] entityIds,
		SharedTransaction transaction,
		string tableName)
	{
		// Deletes the rows whose JSON field, as trimmed lowercase text, equals one of the ids. The
		// ids are converted with Guid.ToString, which gives lowercase hyphenated text. Unlike the
		// other deletes, the row count is not checked.
		var sql = $"""
			DELETE FROM {tableName}
									WHERE TRIM(LOWER(value->>'{fieldName.ToLowerFirstLetter()}')) = ANY(@Ids)
			""";

		await transaction.Connection.ExecuteAsync(sql, new { Ids = entityIds.Select(id => id.ToString()).ToArray() })
			.ConfigureAwait(false);
	}

	public static T[] DeserializeEntity<T>(IEnumerable<EntityRecord<T>> rows)
		where T : BaseEntity
	{
		return rows.Select(entityRecord =>
		{
			// The with-expression copies the record through BaseEntity, and the copy keeps its
			// runtime type, so the cast back to T holds.
			var deserializedEntity = (T)((BaseEntity)JsonSerializer.Deserialize<T>(entityRecord.Value, JsonOptionsProvider.Options)! with { });
			// The id and version columns override any Id or Version stored inside the JSON, so the
			// columns are authoritative.
			deserializedEntity.Id = entityRecord.Id;
			deserializedEntity.Version = entityRecord.Version;
			return deserializedEntity;
		}).ToArray();
	}

	public static async Task UpdateAsync<T>(T entity, SharedTransaction transaction, string tableName)
		where T : BaseEntity
	{
		// The version is written exactly as the entity carries it, with no comparison against the
		// stored value. An id that has no row affects 0 rows and throws.
		var sql = "UPDATE " + tableName + " SET version = @Version, value = CAST(@Value as jsonb) WHERE id = @Id";

		var affectedRows = await transaction.Connection.ExecuteAsync(sql,
				new { entity.Id, entity.Version, Value = JsonSerializer.Serialize(entity, JsonOptionsProvider.Options) })
			.ConfigureAwait(false);

		if (affectedRows != 1)
		{
			throw new Exception($"Update operation of table {tableName} with id {entity.Id} failed");
		}
	}

	public static async Task CreateAsync<T>(T entity, SharedTransaction transaction, string tableName) where T : BaseEntity
	{
		// Guid.Empty is rejected as an id before anything is written.
		if (entity.Id == default)
		{
			throw new InvalidOperationException($"not allowed to create entity with {default(Guid)}");
		}

		// The insert has no column list, so it depends on the column order id, version, value that
		// CreateTableIfNotExists defines. Inserting an existing id breaks the primary key, and the
		// database error surfaces from ExecuteAsync.
		string sql = "INSERT INTO " + tableName + " VALUES (@Id, @Version, CAST(@Value AS jsonb))";

		var json = JsonSerializer.Serialize(entity, JsonOptionsProvider.Options);

		int affectedRows = await transaction.Connection.ExecuteAsync(sql, new { entity.Id, entity.Version, Value = json })
			.ConfigureAwait(false);

		if (affectedRows != 1)
		{
			throw new Exception($"Insert operation of table {tableName} with id {entity.Id} failed");
		}
	}

	public static async Task CreateOrUpdateAsync<T>(T entity, SharedTransaction transaction, string tableName)
		where T : BaseEntity
	{
		if (entity.Id == default)
		{
			throw new InvalidOperationException($"not allowed to create entity with {default(Guid)}");
		}

		// On an id conflict, the row is updated only if the stored version is not newer. For
		// example, stored 5 with incoming 4 affects 0 rows and throws at the check below, while
		// incoming 5 or 6 overwrites the row.
		string sql = $"""
		              
		              INSERT INTO {tableName} (Id, Version, Value)
		              VALUES (@Id, @Version, CAST(@Value AS jsonb))
		              ON CONFLICT (Id)
		              DO UPDATE SET Version = @Version, Value = CAST(@Value AS jsonb)
		              WHERE {tableName}.Version <= @Version
		          """;

		var json = JsonSerializer.Serialize(entity, JsonOptionsProvider.Options);

		int affectedRows = await transaction.Connection.ExecuteAsync(sql, new { entity.Id, entity.Version, Value = json })
			.ConfigureAwait(false);

		if (affectedRows < 1)
		{
			throw new Exception($"Upsert operation of table {tableName} with id {entity.Id} failed");
		}
	}

	public static async Task<T[]> LoadEntitiesWithCustomQueryAsync<T>(string sql,
		object parameters,
		SharedTransaction transaction) where T : BaseEntity
	{
		var rows = await transaction.Connection.QueryAsync<EntityRecord<T>>(sql, parameters).ConfigureAwait(false);

		return DeserializeEntity(rows);
	}

	/// <summary>
	/// Dapper maps the columns straight onto T, with no JSON step and no fixed column set.
	/// </summary>
	public static async Task<T[]> LoadRecordEntitiesWithCustomQueryAsync<T>(string sql,
		object parameters,
		SharedTransaction transaction) where T : Domain.Measurements.Models.IRecord
	{
		var rows = await transaction.Connection.QueryAsync<T>(sql, parameters).ConfigureAwait(false);

		return rows.ToArray();
	}

	public static void CreateTableIfNotExists(this SharedTransaction transaction, string tableName)
	{
		var sql = $"""
		           
		                       CREATE TABLE IF NOT EXISTS {tableName}
		                       (
		                           id UUID PRIMARY KEY,
		                           version INT,
		                           value JSONB
		                       );
		           """;

		// This is the blocking counterpart of CreateTableIfNotExistsAsync and uses the same table
		// shape.
		transaction.Connection.Execute(sql);
	}

	public static Task<int> CreateTableIfNotExistsAsync(this SharedTransaction transaction, string tableName)
	{
		var sql = $"""
		           
		                       CREATE TABLE IF NOT EXISTS {tableName}
		                       (
		                           id UUID PRIMARY KEY,
		                           version INT,
		                           value JSONB
		                       );
		           """;

		// The Dapper task is returned without being awaited, so the caller has to await it.
		return transaction.Connection.ExecuteAsync(sql);
	}

	public static int SimpleSql(this SharedTransaction transaction, string sql)
	{
		// Runs arbitrary SQL with no parameters and returns the row count that Dapper reports.
		return transaction.Connection.Execute(sql);
	}

	public static Task<int> SimpleSqlAsync(this SharedTransaction transaction, string sql)
	{
		return transaction.Connection.ExecuteAsync(sql);
	}
}
