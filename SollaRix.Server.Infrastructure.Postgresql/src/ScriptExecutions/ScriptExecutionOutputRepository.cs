/*
 * Stores script execution outputs and their output lines in PostgreSQL. Output records go through
 * the base repository into a table with a JSON value column, while lines go into a separate table
 * with columns for execution ID, file name, line number, a JSONB values document and a storage
 * time. The migration list builds and reshapes both tables step by step, and later steps depend on
 * earlier ones. Readers assemble SQL around optional field projection, numeric range filters,
 * sampling and paging. Every data method runs on the connection of the SharedTransaction the
 * caller passes in.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using SollaRix.Server.Domain.Controllers;
using SollaRix.Server.Domain.Measurements;
using SollaRix.Server.Domain.Measurements.Models;
using SollaRix.Server.Domain.Measurements.Streams;
using SollaRix.Server.Infrastructure.Postgresql.Migrations;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Json;
using SollaRix.Server.Utils.Server.Database;
using Microsoft.Extensions.Logging;
using Npgsql;
using NpgsqlTypes;

namespace SollaRix.Server.Infrastructure.Postgresql.ScriptExecutions;

public class ScriptExecutionOutputRepository :
	BaseRepository<ScriptExecutionOutput>,
	IScriptExecutionOutputRepository,
	IMigrationProvider
{
	/// <summary>
	/// Used only by the partition migration to log disk space before it moves data.
	/// </summary>
	private readonly ILogger<ScriptExecutionOutputRepository> _logger;

	/// <summary>
	/// A const, so that the const InsertSql string can be built from it.
	/// </summary>
	protected const string LinesTableName = "script_execution_output_lines";

	/// <summary>
	/// Table used by the base repository for whole output records, which are stored as JSON in a
	/// value column.
	/// </summary>
	protected override string TableName => "script_execution_output";

	public ScriptExecutionOutputRepository(
		ILogger<ScriptExecutionOutputRepository> logger)
	{
		_logger = logger;
		ScriptExecutionTypeMapping.SetTypeMapping();
	}

	/// <summary>
	/// An expression-bodied property, so each read builds a new list. The steps build on one
	/// another: the filter indexes near the end use the values column that only exists after the
	/// partition step.
	/// </summary>
	public IList<Migration> Migrations =>
		new List<Migration>
		{
			new()
			{
				// Creates the output table and the lines table. At this point lines are still
				// stored as a JSON value document.
				Version = "2023-08-30-Init",
				Action = async (connection) =>
				{
					await connection.CreateTableIfNotExistsAsync(TableName)
						.ConfigureAwait(false);

					await connection.CreateTableIfNotExistsAsync(LinesTableName)
						.ConfigureAwait(false);
				},
			},
			new()
			{
				Version = "2023-12-16-Index2",
				Action = async (connection) =>
				{
					// JSON keys are derived with ToLowerFirstLetter from property names, so the
					// indexed expressions match the camel-case keys in the stored documents. Each
					// index is dropped first, so rerunning the step recreates it instead of
					// failing.
					await connection.SimpleSqlAsync(
							$"DROP INDEX IF EXISTS idx_lines_script_execution_id; CREATE INDEX idx_lines_script_execution_id ON {LinesTableName} (CAST(value->>'{nameof(ScriptExecutionOutputLine.ScriptExecutionId).ToLowerFirstLetter()}' as uuid))")
						.ConfigureAwait(false);

					await connection.SimpleSqlAsync(
							$"DROP INDEX IF EXISTS idx_lines_filename; CREATE INDEX idx_lines_filename ON {LinesTableName} ((value->>'{nameof(ScriptExecutionOutputLine.FileName).ToLowerFirstLetter()}'))")
						.ConfigureAwait(false);

					// A composite index on execution, file and numeric line number, matching
					// lookups that filter by execution and file and order by line number.
					await connection.SimpleSqlAsync(
							$"DROP INDEX IF EXISTS idx_lines_line_number; CREATE INDEX idx_lines_line_number ON {LinesTableName}\n(\n    CAST(value->>'{nameof(ScriptExecutionOutputLine.ScriptExecutionId).ToLowerFirstLetter()}' as uuid),\n    (value->>'{nameof(ScriptExecutionOutputLine.FileName).ToLowerFirstLetter()}'),\n    CAST(value->'{nameof(ScriptExecutionOutputLine.LineNumber).ToLowerFirstLetter()}' as numeric)\n)")
						.ConfigureAwait(false);
				},
			},
			new()
			{
				Version = "2024-01-11-Index",
				Action = async (connection) =>
				{
					// Covers lookups by execution and file without the line number.
					await connection.SimpleSqlAsync(
							$@"DROP INDEX IF EXISTS idx_lines_line_file; CREATE INDEX idx_lines_line_file ON {LinesTableName}
(
    CAST(value->>'{nameof(ScriptExecutionOutputLine.ScriptExecutionId).ToLowerFirstLetter()}' as uuid),
    (value->>'{nameof(ScriptExecutionOutputLine.FileName).ToLowerFirstLetter()}')
)")
						.ConfigureAwait(false);
				},
			},
			new()
			{
				Version = "2024-01-16-Index",
				Action = async (connection) =>
				{
					// Indexes the numeric t field inside the nested values object per execution.
					// The table name is written out here rather than taken from LinesTableName.
					await connection.SimpleSqlAsync(
							$@"DROP INDEX IF EXISTS idx_lines_t;
CREATE INDEX idx_lines_t ON script_execution_output_lines
(
   CAST(value->> '{nameof(ScriptExecutionOutputLine.ScriptExecutionId).ToLowerFirstLetter()}' as uuid),
   CAST(value->'{nameof(ScriptExecutionOutputLine.Values).ToLowerFirstLetter()}'->> 't' as numeric)
)")
						.ConfigureAwait(false);
				},
			},
			new()
			{
				Version = "2024-02-26-Partitions",
				Action = async (connection) =>
				{
					// Both sizes are logged in MB by dividing bytes by 1024 twice. For example,
					// 2147483648 bytes is logged as 2048.
					var availableDisk = connection.GetAvailableDatabaseDiskSpace();
					// The largest table in the database serves as the size estimate for the copy
					// the migration makes.
					var (tableName, tableSize) = connection.GetLargestTable();
					_logger.LogInformation("Migrating to output lines table to partitions. {Available} MB available on disk. Largest table {TableName} with {TableSize} MB.",
						availableDisk / 1024 / 1024,
						tableName,
						tableSize / 1024UL / 1024UL);

					// Renames the JSON-document table aside and creates a real-column table
					// hash-partitioned on script_execution_id into 256 partitions. It then copies
					// every row across, turning JSON fields into typed columns, and drops the old
					// table. ON CONFLICT DO NOTHING skips any row whose (execution, file, line)
					// key has already been inserted, so duplicate lines do not abort the copy.
					var query =
						$"""
						 ALTER TABLE {LinesTableName}
						 RENAME TO {LinesTableName}_migrate;

						 CREATE TABLE {LinesTableName} (
						 	script_execution_id uuid,
						 	file_name varchar(255),
						 	line_number bigint,
						     {nameof(ScriptExecutionOutputLine.Values).ToLowerFirstLetter()} JSONB,
						 	stored_at timestamp with TIME ZONE,
						 	PRIMARY KEY (script_execution_id, file_name, line_number)
						 ) PARTITION BY HASH (script_execution_id);

						 CREATE INDEX idx_script_execution_id
						 ON {LinesTableName} (script_execution_id);

						 -- Step 2: Create partitions
						 DO $$
						 DECLARE
						     partition_name text;
						     numberOfPartitions int := 256;
						 BEGIN
						     FOR i IN 0..(numberOfPartitions-1) LOOP
						         partition_name := '{LinesTableName}_' || i;
						         EXECUTE format('CREATE TABLE %s PARTITION OF {LinesTableName}
						                         FOR VALUES WITH (MODULUS %s, REMAINDER %s)', partition_name, numberOfPartitions, i);
						     END LOOP;
						 END$$;


						 -- Step 3: Migrate existing data
						 INSERT INTO {LinesTableName} (script_execution_id, file_name, line_number, {nameof(ScriptExecutionOutputLine.Values).ToLowerFirstLetter()}, stored_at)
						 SELECT
						 	CAST(value->>'scriptExecutionId' as uuid),
						 	value->>'{nameof(ScriptExecutionOutputLine.FileName).ToLowerFirstLetter()}',
						 	CAST(value->>'{nameof(ScriptExecutionOutputLine.LineNumber).ToLowerFirstLetter()}' as bigint),
						 	value->'{nameof(ScriptExecutionOutputLine.Values).ToLowerFirstLetter()}',
						 	CAST(value->>'{nameof(ScriptExecutionOutputLine.StoredAt).ToLowerFirstLetter()}' as TIMESTAMPTZ)
						 FROM {LinesTableName}_migrate
						 ON CONFLICT (script_execution_id, file_name, line_number)
						 DO NOTHING;

						 -- Step 4: Delete migrated data
						 DROP TABLE IF EXISTS {LinesTableName}_migrate;
						 """;


					// The copy needs room for a second set of the data, so 10% headroom is
					// required. For example, a 1000 MB largest table needs more than 1100 MB free,
					// otherwise the migration throws before any SQL runs.
					if (availableDisk < tableSize * 1.1)
					{
						throw new Exception(
							$"Not enough disk space for migration to output lines partition. Available: {availableDisk} bytes. Largest table: {tableName} with {tableSize} (+10% for migration) bytes.");
					}

					// Runs the rename, create, partition, copy and drop as one script only after
					// the space check has passed.
					await connection.SimpleSqlAsync(query).ConfigureAwait(false);
				},

			},
			new()
			{
				Version = "2024-03-27-Filter",
				Action = async (connection) =>
				{
					// Single-field numeric indexes on keys inside the values column. They back the
					// range filters that GenerateFilter produces for step, cycle, t and freq.
					await connection.SimpleSqlAsync(
							$@"DROP INDEX IF EXISTS idx_lines_filter_step;
CREATE INDEX idx_lines_filter_step ON script_execution_output_lines
(
   CAST(values->>'step' as numeric)
);")
						.ConfigureAwait(false);

					await connection.SimpleSqlAsync(
							$@"DROP INDEX IF EXISTS idx_lines_filter_cycle;
CREATE INDEX idx_lines_filter_cycle ON script_execution_output_lines
(
   CAST(values->>'cycle' as numeric)
);")
						.ConfigureAwait(false);

					await connection.SimpleSqlAsync(
							$@"DROP INDEX IF EXISTS idx_lines_filter_t;
CREATE INDEX idx_lines_filter_t ON script_execution_output_lines
(
   CAST(values->>'t' as numeric)
);")
						.ConfigureAwait(false);

					await connection.SimpleSqlAsync(
							$@"DROP INDEX IF EXISTS idx_lines_filter_freq;
CREATE INDEX idx_lines_filter_freq ON script_execution_output_lines
(
   CAST(values->>'freq' as numeric)
);")
						.ConfigureAwait(false);
				},
			},
			new()
			{
				Version = "2024-09-25-Duplicate-Output-Files",
				Action = async (connection) =>
				{
					// Keeps one output row per (scriptExecutionId, name), preferring importState
					// Done, then Canceled, then anything else, and the lowest id on ties. For
					// example, if three rows share a key with states InProgress, Done and
					// Canceled, only the Done row survives. All other rows are deleted.
					await connection.SimpleSqlAsync(
							$@"CREATE TEMPORARY TABLE temp_keep_rows AS
SELECT DISTINCT ON (value->>'scriptExecutionId', value->>'name')
    id,
    version,
    value
FROM
    public.{TableName}
ORDER BY
    value->>'scriptExecutionId',
    value->>'name',
    CASE
        WHEN value->>'importState' = 'Done' THEN 1
        WHEN value->>'importState' = 'Canceled' THEN 2
        ELSE 3
    END,
    id;

DELETE FROM public.{TableName}
WHERE id NOT IN (SELECT id FROM temp_keep_rows);

DROP TABLE temp_keep_rows;")
						.ConfigureAwait(false);

					// Duplicates have to be removed first, because this unique index cannot be
					// created while duplicate keys remain. After that it rejects new duplicates.
					await connection.SimpleSqlAsync(
							$@"CREATE UNIQUE INDEX idx_script_execution_output_seid_filename
ON public.script_execution_output ((value->>'scriptExecutionId'), (value->>'name'));")
						.ConfigureAwait(false);
				},
			},
			new()
			{
				Version = "2024-11-14-Output-Index",
				Action = async (connection) =>
				{
					// Indexes the execution ID in the output table as uuid, matching the cast used
					// in DeleteByExecutionIdAsync.
					await connection.SimpleSqlAsync(
							$@"DROP INDEX IF EXISTS idx_script_execution_output_script_id;
CREATE INDEX idx_script_execution_output_script_id ON {TableName} ((CAST(value->>'{nameof(ScriptExecutionOutput.ScriptExecutionId).ToLowerFirstLetter()}' as uuid)));")
						.ConfigureAwait(false);
				}
			},
		};

	/// <summary>
	/// Delegates to the base repository's lookup on the ScriptExecutionId JSON field.
	/// </summary>
	public async Task<ScriptExecutionOutput[]> LoadAllByScriptExecutionAsync(
		Guid scriptExecutionId,
		SharedTransaction transaction)
	{
		return await LoadAllByFieldValueAsync(
				nameof(ScriptExecutionOutput.ScriptExecutionId),
				scriptExecutionId,
				transaction)
			.ConfigureAwait(false);
	}

	/// <summary>
	/// The array overload passes all IDs to the same base lookup in a single call.
	/// </summary>
	public async Task<ScriptExecutionOutput[]> LoadAllByScriptExecutionAsync(
		Guid[] scriptExecutionId,
		SharedTransaction transaction)
	{
		return await LoadAllByFieldValueAsync(
				nameof(ScriptExecutionOutput.ScriptExecutionId),
				scriptExecutionId,
				transaction)
			.ConfigureAwait(false);
	}

	/// <summary>
	/// The import state is stored as the enum's name, so the lookup compares against the string
	/// form of InProgress.
	/// </summary>
	public async Task<ScriptExecutionOutput[]> LoadAllRunningAsync(
		SharedTransaction transaction)
	{
		return await LoadAllByFieldValueAsync(
				nameof(ScriptExecutionOutput.ImportState),
				ScriptExecutionOutputImportState.InProgress.ToString(),
				transaction)
			.ConfigureAwait(false);
	}

	/// <summary>
	/// Selects outputs whose ExportComplete field is false.
	/// </summary>
	public async Task<ScriptExecutionOutput[]> LoadAllNotExportedAsync(
		SharedTransaction transaction)
	{
		return await LoadAllByFieldValueAsync(
				nameof(ScriptExecutionOutput.ExportComplete),
				false,
				transaction)
			.ConfigureAwait(false);
	}

	/// <summary>
	/// The insert names the five columns of the partitioned lines table explicitly.
	/// </summary>
	private const string InsertSql =
		$"INSERT INTO {LinesTableName} (script_execution_id, file_name, line_number, values, stored_at) " +
		$"VALUES (@ScriptExecutionId, @FileName, @LineNumber, CAST(@Values AS jsonb), @StoredAt)";

	/// <summary>
	/// Inserts one line through InsertSql. The values object is serialized to a JSON string and
	/// cast to jsonb in SQL.
	/// </summary>
	public async Task CreateLineAsync(
		ScriptExecutionOutputLine entity,
		SharedTransaction transaction)
	{
		// An empty execution ID is rejected before any SQL is sent.
		if (entity.ScriptExecutionId == Guid.Empty)
			throw new InvalidOperationException($"not allowed to create output line with {Guid.Empty}");

		var insertedItems = await transaction.Connection
			.ExecuteAsync(
				InsertSql,
				new
				{
					entity.ScriptExecutionId,
					entity.FileName,
					entity.LineNumber,
					Values = entity.Values.SerializeWithApplicationOptions(),
					entity.StoredAt,
				})
			.ConfigureAwait(false);

		// Anything other than exactly one affected row is raised as an error, so a silent no-op
		// insert never passes.
		if (insertedItems != 1)
			throw new Exception(
				$"Insert operation of table {LinesTableName} for script execution line {entity.ScriptExecutionId} {entity.FileName} {entity.LineNumber} failed");
	}

	/// <summary>
	/// Bulk-loads lines with a binary COPY, which streams all rows in one command instead of
	/// running one INSERT per line.
	/// </summary>
	public async ValueTask CreateLinesAsync(
		List<ScriptExecutionOutputLine> entities,
		SharedTransaction transaction)
	{
		// Null or empty input throws instead of returning, so callers must check for empty batches
		// themselves.
		if (entities == null || !entities.Any())
		{
			throw new ArgumentException("Entity list cannot be null or empty.");
		}

		try
		{
			var copyCommand = $"COPY {LinesTableName} (script_execution_id, file_name, line_number, values, stored_at) " +
			                  $"FROM STDIN (FORMAT BINARY)";

			var dbConnection = transaction.Connection;
			// The binary import API exists only on NpgsqlConnection, so the cast throws if the
			// transaction holds another connection type.
			var m_conn = (NpgsqlConnection)dbConnection;

			var writer = await m_conn.BeginBinaryImportAsync(copyCommand).ConfigureAwait(false);
			await using var configuredWriter = writer.ConfigureAwait(false);
			foreach (var entity in entities)
			{
				// The values in each row must be written in the same order as the column list in
				// copyCommand. LineNumber is written as bigint and the serialized values as jsonb,
				// so the binary types match the table.
				await writer.StartRowAsync().ConfigureAwait(false);
				await writer.WriteAsync(entity.ScriptExecutionId).ConfigureAwait(false);
				await writer.WriteAsync(entity.FileName).ConfigureAwait(false);
				await writer.WriteAsync(entity.LineNumber, NpgsqlDbType.Bigint).ConfigureAwait(false);
				await writer.WriteAsync(entity.Values.SerializeWithApplicationOptions(), NpgsqlDbType.Jsonb).ConfigureAwait(false);
				await writer.WriteAsync(entity.StoredAt).ConfigureAwait(false);
			}

			// CompleteAsync commits the import. If the writer is disposed without it, Npgsql
			// cancels the COPY and none of the rows are kept.
			await writer.CompleteAsync().ConfigureAwait(false);
		}
		catch (Exception e)
		{
			// The exception is written to the console and then rethrown unchanged, so callers
			// still see the failure.
			Console.WriteLine(e);
			throw;
		}
	}

	// The interface names the seventh argument toLineNumber; every caller passes null there, and the
	// query below takes a sample rate in that place, so the call goes on without sampling.
	Task<ScriptExecutionOutputLine[]> IScriptExecutionOutputRepository.GetLinesOrderedByLineNumberAsync(Guid scriptExecutionId,
		string fileName, string[]? fields, long fromLineNumber, long count,
		List<List<ScriptExecutionStreamSubscriptionFilter>>? filters, long? toLineNumber, SharedTransaction transaction)
	{
		return GetLinesOrderedByLineNumberAsync(scriptExecutionId, fileName, fields, fromLineNumber, count, filters!, null, transaction);
	}

	/// <summary>
	/// Returns lines at or after fromLineNumber in ascending line order, up to limitResultCount.
	/// Optionally it projects only some fields, applies an OR-of-AND filter and samples rows.
	/// </summary>
	public async Task<ScriptExecutionOutputLine[]>
		GetLinesOrderedByLineNumberAsync(
			Guid scriptExecutionId,
			string fileName,
			string[]? fields,
			long fromLineNumber,
			long limitResultCount,
			List<List<ScriptExecutionStreamSubscriptionFilter>?>? filter,
			double? sampleRate,
			SharedTransaction transaction)
	{
		// Field names are deduplicated, so ["a","b","a"] projects a and b once each.
		var distinctAndFilteredFields = fields?.Distinct().ToArray();

		var fieldsToLoad = "values";

		// Projection is used only for 1 to 50 distinct fields. A null, empty or larger list loads
		// the whole values document.
		if (distinctAndFilteredFields
			    is { Length: > 0 and <= 50 })
		{
			// Rebuilds values as a JSONB object holding only the requested keys, so the result
			// still maps to Values. Single quotes in field names are doubled to keep each name
			// inside its SQL string literal.
			fieldsToLoad = $@"jsonb_build_object(
  {distinctAndFilteredFields.Select(f => $"'{f.Replace("'", "''")}', values->'{f.Replace("'", "''")}'")
			    .JoinByComma().TrimEnd(',')}
) as values";
		}

		var filterQuery = "";

		if (filter?.Any() == true)
			filterQuery = $"AND ({GenerateFilter(filter)})";

		var sampleRateQuery = "";
		// The rate is a fraction turned into a percentage, so 0.25 becomes BERNOULLI(25). Sampling
		// thins the table before WHERE, ORDER BY and LIMIT apply. InvariantCulture keeps a dot as
		// the decimal separator.
		if (sampleRate is not null)
		{
			sampleRateQuery =
				$"TABLESAMPLE BERNOULLI({(100 * sampleRate!.Value).ToString(CultureInfo.InvariantCulture)})";
		}


		return await RepositoryHelpers.LoadRecordEntitiesWithCustomQueryAsync<ScriptExecutionOutputLine>(
				$@"SELECT
						  line_number,
						  {fieldsToLoad}
						  FROM {LinesTableName} {sampleRateQuery}
						  WHERE script_execution_id = @scriptExecutionId
						  	AND file_name = @fileName
						  	AND line_number >= @fromLineNumber
						  	{filterQuery}
						  ORDER BY line_number
						  LIMIT @limit",
				new
				{
					scriptExecutionId,
					fileName,
					fromLineNumber,
					limit = limitResultCount,
				},
				transaction)
			.ConfigureAwait(false);
	}

	/// <summary>
	/// Turns each inner list into a parenthesized AND group and joins the groups with OR. For
	/// example, [[t&gt;5],[cycle 1..3]] becomes "( t&gt;5)\n OR ( cycle BETWEEN 1 AND 3)".
	/// </summary>
	private static string GenerateFilter(
		List<List<ScriptExecutionStreamSubscriptionFilter>?> filters)
	{
		return filters
			.Select(filter => "( " + GenerateFilter(filter).JoinBy(" AND ") + ")")
			.JoinBy("\n OR ");
	}

	/// <summary>
	/// Yields one SQL condition per filter entry. Null entries match neither pattern and produce
	/// nothing.
	/// </summary>
	private static IEnumerable<string> GenerateFilter(
		List<ScriptExecutionStreamSubscriptionFilter?> filter)
	{
		foreach (var f in filter)
		{
			// With no upper bound the lower bound is strict. A filter on t from 5 becomes
			// CAST(values->>'t' as numeric) > 5.
			if (f is
				    {FieldValueTo: null})
				yield return
					$"CAST(values->>'{f.FieldName?.Replace("'", "''")}' as numeric) > {f.FieldValueFrom.ToString(CultureInfo.InvariantCulture)}";
			// With an upper bound, BETWEEN is inclusive at both ends. A filter on t from 5 to 10
			// keeps t = 5 and t = 10. Bounds use InvariantCulture so decimals are written with a
			// dot.
			if (f is
				    {FieldValueTo: not null})
				yield return
					$"CAST(values->>'{f.FieldName?.Replace("'", "''")}' as numeric) BETWEEN {f.FieldValueFrom.ToString(CultureInfo.InvariantCulture)} AND {f.FieldValueTo.Value.ToString(CultureInfo.InvariantCulture)}";
		}
	}

	/// <summary>
	/// Pages through log lines of one file whose message contains searchString, case-insensitively,
	/// and whose severity is in severityFilter. Lines come newest first unless sortUp is set.
	/// </summary>
	public async Task<ScriptExecutionOutputLine[]> GetRecentLogLinesDescAsync(
		Guid scriptExecutionId,
		string fileName,
		Page page,
		string searchString,
		string[] severityFilter,
		bool sortUp,
		SharedTransaction transaction)
	{
		// A null page falls back to Page.Default. The offset is PageIndex times PageSize, so page
		// 2 of size 50 skips 100 lines.
		page ??= Page.Default;
		return await RepositoryHelpers.LoadRecordEntitiesWithCustomQueryAsync<ScriptExecutionOutputLine>(
				sortUp ? _getLogLinesAscSql : _getLogLinesDescSql,
				new
				{
					scriptExecutionId,
					fileName,
					skipResultCount = page.PageIndex * page.PageSize,
					limitResultCount = page.PageSize,
					searchString,
					severityFilter,
				},
				transaction)
			.ConfigureAwait(false);
	}

	/// <summary>
	/// An empty search string matches every line with a non-null message. An empty severity array
	/// has no length, so ARRAY_LENGTH returns NULL and the severity check is skipped.
	/// </summary>
	private static string _getLogLinesDescSql = $@"SELECT *
						  FROM {LinesTableName}
						  WHERE script_execution_id = @scriptExecutionId
						  	AND file_name = @filename
						  	AND (
						      values->>'{"message".ToLowerFirstLetter()}' ilike CONCAT('%',@searchString,'%')
						    )
							AND (
								ARRAY_LENGTH(@severityFilter, 1) IS NULL
								OR values->>'{"severity".ToLowerFirstLetter()}' = ANY(@severityFilter)
							)
						  ORDER BY line_number desc
						  OFFSET @skipResultCount
						  LIMIT @limitResultCount";

	/// <summary>
	/// The ascending query is made by text replacement, so it depends on "line_number desc"
	/// appearing in the descending query exactly as written.
	/// </summary>
	private static string _getLogLinesAscSql = _getLogLinesDescSql
		.Replace("line_number desc", "line_number asc");

	/// <summary>
	/// Uses the same conditions as the log-line page queries but without ordering or paging, so the
	/// count matches the total across all pages.
	/// </summary>
	private static string _countLogLinesSql = $@"SELECT COUNT(*)
						  FROM {LinesTableName}
						  WHERE script_execution_id = @scriptExecutionId
						  	AND file_name = @filename
						    AND (
						      values->>'{"message".ToLowerFirstLetter()}' ilike CONCAT('%',@searchString,'%')
						    )
							AND (
								ARRAY_LENGTH(@severityFilter, 1) IS NULL
								OR values->>'{"severity".ToLowerFirstLetter()}' = ANY(@severityFilter)
							)
						  ";

	/// <summary>
	/// Pair this with GetRecentLogLinesDescAsync, passing the same search and severity values, to
	/// work out the number of pages.
	/// </summary>
	public async Task<long> CountRecentLogLinesDescAsync(
		Guid scriptExecutionId,
		string fileName,
		string searchString,
		string[] severityFilter,
		SharedTransaction transaction)
	{
		return await RepositoryHelpers.QuerySingleValueAsync<long>(
				_countLogLinesSql,
				new
				{
					scriptExecutionId,
					fileName,
					searchString,
					severityFilter
				},
				transaction)
			.ConfigureAwait(false);
	}

	/// <summary>
	/// Highest line number for one execution and file, used when no filter is given.
	/// </summary>
	private static string _getLatestLineSql =
		@"SELECT *
						  FROM script_execution_output_lines
						  WHERE script_execution_id = @scriptExecutionId
						  	AND file_name = @filename
						  ORDER BY line_number desc
						  LIMIT 1";
	
	/// <summary>
	/// Returns the last line of the file, or the last one that matches the filter, or null when
	/// nothing matches.
	/// </summary>
	public async Task<ScriptExecutionOutputLine?> GetLatestLinesAsync(
		Guid scriptExecutionId,
		string fileName,
		List<List<ScriptExecutionStreamSubscriptionFilter>?>? filter,
		SharedTransaction transaction)
	{
		var query = _getLatestLineSql;

		// A non-empty filter switches to a query with the generated conditions, and ordering and
		// LIMIT stay the same.
		if (filter is not null && filter.Any())
		{
			query =
				$@"SELECT *
						  FROM {LinesTableName}
						  WHERE script_execution_id = @scriptExecutionId
						  	AND file_name = @filename
						  	AND (
						  		{GenerateFilter(filter)}
						  	)
						  ORDER BY line_number desc
						  LIMIT 1";
		}

		return (await RepositoryHelpers.LoadRecordEntitiesWithCustomQueryAsync<ScriptExecutionOutputLine>(
				query,
				new
				{
					scriptExecutionId,
					filename = fileName
				},
				transaction)
			.ConfigureAwait(false)).FirstOrDefault();
	}

	/// <summary>
	/// OFFSET n counts back from the highest line number: 0 is the last line and 1 is the one
	/// before it.
	/// </summary>
	private static string _getLastNthLineSql =
		@"SELECT *
						  FROM script_execution_output_lines
						  WHERE script_execution_id = @scriptExecutionId
						  	AND file_name = @filename
						  ORDER BY line_number desc
						  OFFSET @n
						  LIMIT 1";

	/// <summary>
	/// Returns the lastNthItem-th line from the end, counting matching lines only when a filter is
	/// given. It returns null when fewer lines exist.
	/// </summary>
	public async Task<ScriptExecutionOutputLine?> GetNthLineFromBackAsync(
		Guid scriptExecutionId,
		string fileName,
		List<List<ScriptExecutionStreamSubscriptionFilter>?>? filter,
		long lastNthItem,
		SharedTransaction transaction)
	{
		var query = _getLastNthLineSql;

		if (filter is not null && filter.Any())
		{
			query =
				$@"SELECT *
						  FROM {LinesTableName}
						  WHERE script_execution_id = @scriptExecutionId
						  	AND file_name = @filename
						  	AND (
						  		{GenerateFilter(filter)}
						  	)
						  ORDER BY line_number desc
						  OFFSET @n
						  LIMIT 1";
		}

		return (await RepositoryHelpers.LoadRecordEntitiesWithCustomQueryAsync<ScriptExecutionOutputLine>(
				query,
				new
				{
					scriptExecutionId,
					filename = fileName,
					n = lastNthItem
				},
				transaction)
			.ConfigureAwait(false)).FirstOrDefault();
	}

	/// <summary>
	/// COALESCE only replaces a null t in the chosen row. NULLS LAST keeps lines without t behind
	/// the largest t, so 0 is returned only when no line has a t.
	/// </summary>
	private static string _maxTSql =
		@"SELECT
								COALESCE(CAST(values->>'t' as numeric),0)
								FROM public.script_execution_output_lines
								WHERE script_execution_id = @scriptExecutionId
								ORDER BY (CAST(values->>'t' as numeric)) desc NULLS LAST
							    LIMIT 1;";


	/// <summary>
	/// Covers lines from every file of the execution, not just one file. The numeric result is read
	/// as a double.
	/// </summary>
	public async Task<double> GetMaxTAsync(
		Guid scriptExecutionId,
		SharedTransaction transaction)
	{
		return await RepositoryHelpers.QuerySingleValueAsync<double>(
				_maxTSql,
				new
				{
					scriptExecutionId
				},
				transaction)
			.ConfigureAwait(false);
	}

	/// <summary>
	/// Counts every line of one file of an execution, with no filters.
	/// </summary>
	private static string _countLinesSql =
		@"SELECT COUNT(*)
						  FROM script_execution_output_lines
						  WHERE script_execution_id = @scriptExecutionId
						  	AND file_name = @filename";

	public async Task<long> GetLineCountAsync(Guid scriptExecutionId,
		string fileName,
		SharedTransaction transaction)
	{
		return await RepositoryHelpers.QuerySingleValueAsync<long>(
				_countLinesSql,
				new
				{
					scriptExecutionId,
					filename = fileName
				},
				transaction)
			.ConfigureAwait(false);
	}

	/// <summary>
	/// Removes the output records of an execution, then all of its lines. Both deletes run in the
	/// caller's transaction.
	/// </summary>
	public async Task DeleteByExecutionIdAsync(
		Guid scriptExecutionId,
		SharedTransaction transaction)
	{
		// Output records keep the execution ID inside JSON, so it is cast to uuid here, whereas
		// the lines table has a real column.
		var sql = $@"DELETE FROM {TableName}
						WHERE CAST(value->>'{nameof(ScriptExecutionOutput.ScriptExecutionId).ToLowerFirstLetter()}' as uuid) = @Id";

		await transaction.Connection
			.ExecuteAsync(
				sql,
				new
				{
					Id = scriptExecutionId
				})
			.ConfigureAwait(false);

		var outputLinesSql = $@"DELETE FROM {LinesTableName}
						WHERE script_execution_id = @Id";

		await transaction.Connection
			.ExecuteAsync(
				outputLinesSql,
				new
				{
					Id = scriptExecutionId
				})
			.ConfigureAwait(false);
	}

	/// <summary>
	/// Deletes up to count of the highest-numbered lines from one file of the execution. It returns
	/// how many rows were deleted and the highest line number, or (0, null) when no lines exist.
	/// </summary>
	public async Task<(int Deleted, int? FromLineNumber)> DeleteOutputLinesPartiallyByExecutionIdAsync(Guid scriptExecutionId, int count, SharedTransaction transaction)
	{
		// Without ORDER BY, any file that has lines for the execution may be picked. Each call
		// therefore trims only one file.
		var fileNameSql = $@"
			SELECT file_name
			FROM {LinesTableName}
			WHERE script_execution_id = @Id
			limit 1
		";
		var fileName = await transaction.Connection
			.ExecuteScalarAsync<string>(
				fileNameSql,
				new
				{
					Id = scriptExecutionId
				})
			.ConfigureAwait(false);

		// No lines at all for the execution ends the call here with nothing deleted.
		if (fileName.IsNullOrWhiteSpace())
		{
			return (0, null);
		}

		var toLineNumerSql = $@"
					SELECT line_number
					FROM {LinesTableName}
					WHERE
						script_execution_id = @Id
						AND file_name = @FileName
					ORDER BY line_number desc
					limit 1
					";
		// The highest line number in the chosen file marks the top of the range to delete. It is
		// read as int, so the returned value is an int as well.
		var toLineNumber = await transaction.Connection
			.ExecuteScalarAsync<int?>(
				toLineNumerSql,
				new
				{
					Id = scriptExecutionId,
					count,
					FileName = fileName
				})
			.ConfigureAwait(false);

		if (toLineNumber is null)
		{
			return (0, null);
		}

		var sql = $@"
					DELETE FROM {LinesTableName}
					WHERE
						script_execution_id = @Id
					  	AND file_name = @FileName
						AND line_number between @FromLineNumber and @ToLineNumber
					";

		// The range runs from toLineNumber - count + 1 up to toLineNumber, clamped at 0. For
		// example, a top line of 1000 with count 100 deletes 901..1000, while a top line of 50
		// with count 100 deletes 0..50.
		var deleted = await transaction.Connection
			.ExecuteAsync(
				sql,
				new
				{
					Id = scriptExecutionId,
					FromLineNumber = Math.Max(0, toLineNumber.Value - count + 1),
					ToLineNumber = toLineNumber,
					FileName = fileName,
				})
			.ConfigureAwait(false);


		return (deleted, toLineNumber);
	}

	/// <summary>
	/// Reads a key/value file and keeps the latest value for each key.
	/// </summary>
	public async Task<Dictionary<string, string>> LoadVariableFileAsync(
		Guid scriptExecutionId,
		string fileName,
		SharedTransaction transaction)
	{
		var variableFileTableName = LinesTableName;
		var sql = $"""
		           SELECT DISTINCT ON (COALESCE(values->>'Key', 'missingKey'))
		               COALESCE(values->>'Key', 'missingKey') AS Key,
		               COALESCE(values->>'Value', 'nan') AS Value
		           FROM {variableFileTableName}
		           WHERE script_execution_id = @scriptExecutionId
		             AND file_name = @fileName
		           ORDER BY COALESCE(values->>'Key', 'missingKey'), line_number DESC
		           """;

		// Keys are unique after DISTINCT ON, so ToDictionary does not hit duplicate keys.
		return (await transaction.Connection
				.QueryAsync<VariableFileRow>(
					sql,
					new
					{
						scriptExecutionId,
						fileName,
					})
				.ConfigureAwait(false))
			.ToDictionary(
				r => r.Key,
				r => r.Value
			);
	}

	/// <summary>
	/// Dapper fills this positional record from the Key and Value columns that the query aliases.
	/// </summary>
	private record VariableFileRow(string Key, string Value);
}
