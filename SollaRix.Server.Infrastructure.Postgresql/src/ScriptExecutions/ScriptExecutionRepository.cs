/*
 * Stores script executions as JSON documents in a PostgreSQL table of id, version and value
 * columns, and answers queries by filtering and sorting on JSON paths inside value. Most JSON keys
 * in the queries are built from C# property names with nameof and ToLowerFirstLetter, so renaming
 * a model property changes the key being queried. Every load goes through
 * RepositoryHelpers.LoadEntitiesWithCustomQueryAsync on the caller's SharedTransaction. The
 * build-based queries also read script_execution_test_cells, joined row for row on the shared id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Dapper;
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Measurements;
using SollaRix.Server.Domain.Measurements.Models;
using SollaRix.Server.Infrastructure.Postgresql.Migrations;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Infrastructure.Postgresql.ScriptExecutions;

public class ScriptExecutionRepository : BaseRepository<ScriptExecution>, IScriptExecutionRepository, IMigrationProvider
{
    protected override string TableName => "script_executions";

	/// <summary>
	/// Rows here share their id with a script_executions row; the build-number queries join on
	/// tc.id = se.id and read cellBuildNumber from this table, not from the execution JSON.
	/// </summary>
	protected string TestCellsTableName => "script_execution_test_cells";

	/// <summary>
	/// A new list is built on each read of the property; each entry pairs a dated Version string
	/// with the SQL action for that step.
	/// </summary>
	public IList<Migration> Migrations => new List<Migration>()
	{
		new Migration
		{
			Version = "2023-08-30-Init",
			Action = async  connection =>
			{
				await RepositoryHelpers.CreateTableIfNotExistsAsync(connection, this.TableName).ConfigureAwait(false);
			}
		},
		new Migration
		{
			Version = "2024-06-19-missing-cell-build-number",
			Action = async connetion =>
			{
				// For each cell inside the groups and cells arrays of every experiment, copies
				// testCellBuild into testCell.cellBuildNumber of the executions that match on
				// experiment, group and test cell ids. Cells with no build are skipped, and
				// to_jsonb over ::text stores the value as a JSON string.
				var sql = @"WITH experiment_data AS (
    SELECT
        e.id AS experiment_id,
        CAST(g.value->>'id' as UUID) AS group_id,
        CAST(c.value->>'testCellId' as UUID) AS testCellId,
        c.value->>'testCellBuild' AS testCellBuild
    FROM
        public.experiments e,
        jsonb_array_elements(e.value->'groups') AS g,
        jsonb_array_elements(g.value->'cells') AS c
)
UPDATE
    public.script_executions se
SET
    value = jsonb_set(se.value, '{testCell,cellBuildNumber}', to_jsonb(ed.testCellBuild::text)::jsonb)
FROM
    experiment_data ed
WHERE
    CAST(se.value->'experiment'->>'experimentId' as UUID) = ed.experiment_id AND
    CAST(se.value->'experiment'->>'experimentCellGroupId' as UUID) = ed.group_id AND
    CAST(se.value->'testCell'->>'testCellId' as UUID) = ed.testCellId AND
    ed.testCellBuild IS NOT NULL;";
				await RepositoryHelpers.SimpleSqlAsync(connetion, sql).ConfigureAwait(false);
			}
		},
		new Migration
		{
			Version = "2024-09-13-folder-slash",
			Action = async connetion =>
			{
				// Turns every backslash in relativeExportPath into a forward slash, e.g. a\b\c
				// becomes a/b/c. Passing false to jsonb_set only replaces the key, and the WHERE
				// limits the update to rows that have it and contain a backslash.
				var sql = @"UPDATE public.script_executions
SET value = jsonb_set(
    value,
    '{relativeExportPath}',
    to_jsonb(replace(value->>'relativeExportPath', E'\\', '/')),
    false
)
WHERE value ? 'relativeExportPath' AND (value->>'relativeExportPath') LIKE '%\\%';";
				await RepositoryHelpers.SimpleSqlAsync(connetion, sql).ConfigureAwait(false);
			}
		},
		new Migration
		{
			Version = "2024-11-08-script-execution-index",
			Action = async connetion =>
			{
				// The indexed expression is the same CAST over experiment.experimentId used by
				// LoadAllByExperimentIdsAsync, which lets the planner use this index for that
				// filter.
				var sql = @"CREATE INDEX idx_script_executions_experiment_id
ON script_executions ((CAST(value->'experiment'->>'experimentId' AS uuid)));";
				await RepositoryHelpers.SimpleSqlAsync(connetion, sql).ConfigureAwait(false);
			}
		},
		 new Migration
		 {
			 Version = "2025-01-21-ScriptExecution-WaitInMinutes",
			 Action = async transaction =>
			 {
				 // Sets temperatureRequest.waitInMinutes to 0 only where a request has
				 // setPointTemperature but no waitInMinutes, so rows that already have a value
				 // keep it.
				 var sql = @"UPDATE script_executions
SET value = jsonb_set(
    value,
    '{statisticsCache,temperatureRequest,waitInMinutes}',
    '0',
    true
)
WHERE
    value->'statisticsCache'->'temperatureRequest' ? 'setPointTemperature'
    AND NOT (value->'statisticsCache'->'temperatureRequest' ? 'waitInMinutes');
";
				await RepositoryHelpers.SimpleSqlAsync(transaction, sql).ConfigureAwait(false);
			}
		},
		new Migration
		{
			Version = "2025-01-31-ScriptExecution-StateUpdate",
			Action = async transaction =>
			{
				// Order matters: Queued rows become Starting first, then Created rows become
				// Queued. Run the other way round, rows that began as Created would end up as
				// Starting. The doubled quotes give JSON string literals such as "Starting".
				var sql = @"   UPDATE script_executions
   SET value = jsonb_set(
       value,
       '{state}',
       '""Starting""'
   )
   WHERE value->>'state' = 'Queued';

    UPDATE script_executions
    SET value = jsonb_set(
        value,
        '{state}',
        '""Queued""'
    )
    WHERE value->>'state' = 'Created';";
					await RepositoryHelpers.SimpleSqlAsync(transaction, sql).ConfigureAwait(false);
			}
		},
		new Migration
		{
			Version = "2025-08-11-ScriptExecution-TestCellAndCreatedIndex",
			Action = async transaction =>
			{
				// The two expressions, the test cell id cast to uuid and createdOn under COLLATE
				// "C", match the filter and sort of LoadMostRecentByTestCellIdsAsync.
				var sql = $@"
				            CREATE INDEX idx_script_executions_test_cell_created
							ON script_executions (
							  ((value->'testCell'->>'testCellId')::uuid),
							  ((value->>'createdOn') COLLATE ""C"")
							);";
				await RepositoryHelpers.SimpleSqlAsync(transaction, sql).ConfigureAwait(false);
			}
		},
		new Migration
		{
			 Version = "2025-11-19-ScriptExecution-Attempt",
			 Action = async transaction =>
			 {
				 // Gives attempt the JSON number 0 on every row that lacks the key; rows that
				 // already have it are left unchanged.
				 var sql = @"UPDATE script_executions
SET value = jsonb_set(
    value,
    '{attempt}',
    '0'::jsonb,
    true
)
WHERE NOT (value ? 'attempt');";
				 await RepositoryHelpers.SimpleSqlAsync(transaction, sql).ConfigureAwait(false);
			 }
		},
		new Migration
		{
			Version = "2025-12-16-ScriptExecution-RemoveTestCellBuildNumber",
			Action = async transaction =>
			{
				// The #- operator deletes testCell.cellBuildNumber, the key the 2024-06-19
				// migration wrote; build numbers are read from script_execution_test_cells
				// instead.
				var sql = @"UPDATE script_executions
SET value = value #- '{testCell,cellBuildNumber}'
WHERE value->'testCell' ? 'cellBuildNumber';";
				await RepositoryHelpers.SimpleSqlAsync(transaction, sql).ConfigureAwait(false);
			}
		},
		new Migration
		{
			Version = "2026-02-12-ScriptExecution-ExperimentNameIndex",
			Action = async transaction =>
			{
				// Indexes the raw experimentName text that LoadByNamesAsync compares for equality.
				var sql = @"CREATE INDEX idx_script_executions_experiment_name
ON script_executions ((value->'experiment'->>'experimentName'));";
				await RepositoryHelpers.SimpleSqlAsync(transaction, sql).ConfigureAwait(false);
			}
		},
	};

	/// <summary>
	/// The filter is split on spaces into terms, each wrapped in % signs, and ilike ALL keeps only
	/// rows whose whole JSON text, keys included, contains every term in any case. For example,
	/// "foo  bar" gives ["%foo%","%bar%"], and a blank filter gives ["%"], which matches every row.
	/// A null page falls back to Page.Default, and page index 2 with size 20 skips 40 rows.
	/// searchFilter must not be null, because Split is called on it.
	/// </summary>
	public async Task<ScriptExecution[]> LoadPageAsync(string searchFilter, Page page, SharedTransaction transaction)
	{
		page ??= Page.Default;
		return await RepositoryHelpers.LoadEntitiesWithCustomQueryAsync<ScriptExecution>(
			$@"SELECT id, version, value
						  FROM {this.TableName}
						  WHERE
							  value::text ilike ALL(@searchFilter)
		                      ORDER BY CAST(value->>'{nameof(ScriptExecution.CreatedOn).ToLowerFirstLetter()}' as timestamp) desc
						 OFFSET @startIndex
						 LIMIT @pageCount
				  ",
			new
			{
				searchFilter = searchFilter.Split(
						' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
					.Select(s => "%" + s + "%").DefaultIfEmpty("%").ToArray(),
				startIndex = page.PageIndex * page.PageSize,
				pageCount = page.PageSize
			}, transaction).ConfigureAwait(false);
	}

	/// <summary>
	/// The filter is built exactly as in LoadPageAsync, so the count is the total the pages are
	/// drawn from. A change to one filter has to be made in the other as well.
	/// </summary>
	public async Task<long> CountAsync(string searchFilter, SharedTransaction transaction)
	{
		return await RepositoryHelpers.QuerySingleValueAsync<long>(
			$@"SELECT count(id)
						  FROM {this.TableName}
						  WHERE
							  value::text ilike ALL(@searchFilter)
				  ",
			new
			{
				searchFilter = searchFilter.Split(
						' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
					.Select(s => "%" + s + "%").DefaultIfEmpty("%").ToArray()
			}, transaction).ConfigureAwait(false);
	}

	/// <summary>
	/// Matches on experiment.experimentId cast to uuid, the expression indexed by the 2024-11-08
	/// migration; an empty id array returns no rows.
	/// </summary>
	public async Task<ScriptExecution[]> LoadAllByExperimentIdsAsync(Guid[] experimentIds, SharedTransaction transaction)
	{
        return await RepositoryHelpers.LoadEntitiesWithCustomQueryAsync<ScriptExecution>(
			$@"SELECT id, version, value
						  FROM {this.TableName}
						  WHERE CAST(value->'{nameof(ScriptExecution.Experiment).ToLowerFirstLetter()}'->>'{nameof(ScriptExecutionExperimentReference.ExperimentId).ToLowerFirstLetter()}' as uuid) = ANY(@ids)",
			new { ids = experimentIds }, transaction).ConfigureAwait(false);
	}

	/// <summary>
	/// Every name of the given states: one state has several names (aliases), and the JSON holds whichever name it was written with.
	/// </summary>
	private static string[] NamesOf(params ScriptExecutionState[] states) =>
		Enum.GetNames<ScriptExecutionState>().Where(name => states.Contains(Enum.Parse<ScriptExecutionState>(name))).ToArray();

	/// <summary>
	/// Running here means any alias name of Queued, Starting or Running, combined with the
	/// controller id inside channel.
	/// </summary>
	public async Task<ScriptExecution[]> LoadAllRunningByControllerIdAsync(Guid controllerId, SharedTransaction transaction)
	{
        return await RepositoryHelpers.LoadEntitiesWithCustomQueryAsync<ScriptExecution>(
			$@"SELECT id, version, value
						  FROM {this.TableName}
						  WHERE CAST(value->'{nameof(ScriptExecution.Channel).ToLowerFirstLetter()}'->>'{nameof(ScriptExecutionChannelReference.ControllerId).ToLowerFirstLetter()}' as uuid) = @id
						     AND value->>'{nameof(ScriptExecution.State).ToLowerFirstLetter()}' = ANY(@states)",
			new {
				id = controllerId,
				states = NamesOf(ScriptExecutionState.Queued, ScriptExecutionState.Starting, ScriptExecutionState.Running)
			}, transaction).ConfigureAwait(false);
	}

	/// <summary>
	/// Returns running executions whose controller is outside the given list. An empty list makes
	/// ANY false, so every running execution comes back. A row with no controllerId casts to NULL,
	/// and NOT(NULL) drops it.
	/// </summary>
	public async Task<ScriptExecution[]> LoadAllRunningNotByControllerIdAsync(Guid[] controllerIds, SharedTransaction transaction)
	{
        return await RepositoryHelpers.LoadEntitiesWithCustomQueryAsync<ScriptExecution>(
			$@"SELECT id, version, value
						  FROM {this.TableName}
						  WHERE NOT(CAST(value->'{nameof(ScriptExecution.Channel).ToLowerFirstLetter()}'->>'{nameof(ScriptExecutionChannelReference.ControllerId).ToLowerFirstLetter()}' as uuid) = ANY(@ids))
						     AND value->>'{nameof(ScriptExecution.State).ToLowerFirstLetter()}' = ANY(@states)",
			new
			{
				ids = controllerIds,
				states = NamesOf(ScriptExecutionState.Queued, ScriptExecutionState.Starting, ScriptExecutionState.Running)
			}, transaction).ConfigureAwait(false);
	}

	/// <summary>
	/// Returns the same running states as the controller queries, with no controller or test cell
	/// condition.
	/// </summary>
	public async Task<ScriptExecution[]> LoadAllRunningAsync(SharedTransaction transaction)
	{
        return await RepositoryHelpers.LoadEntitiesWithCustomQueryAsync<ScriptExecution>(
			$@"SELECT id, version, value
						  FROM {this.TableName}
						  WHERE value->>'{nameof(ScriptExecution.State).ToLowerFirstLetter()}' = ANY(@states)",
			new
				{
				states = NamesOf(ScriptExecutionState.Queued, ScriptExecutionState.Starting, ScriptExecutionState.Running)
			}, transaction).ConfigureAwait(false);
	}

	public async Task<ScriptExecution[]> LoadAllRunningByTestCellsIdsAsync(Guid[] testCellIds, SharedTransaction transaction)
	{
		// The alias names are computed before the query and bound as a text array.
		var running = NamesOf(ScriptExecutionState.Queued, ScriptExecutionState.Starting, ScriptExecutionState.Running);
        return await RepositoryHelpers.LoadEntitiesWithCustomQueryAsync<ScriptExecution>(
			$@"SELECT id, version, value
						  FROM {this.TableName}
						  WHERE CAST(value->'{nameof(ScriptExecution.TestCell).ToLowerFirstLetter()}'->>'{nameof(ScriptExecutionTestCell.TestCellId).ToLowerFirstLetter()}' as uuid) = ANY(@ids)
						     AND value->>'{nameof(ScriptExecution.State).ToLowerFirstLetter()}' = ANY(@states)",
			new
			{
				ids = testCellIds,
				states = running
			}, transaction).ConfigureAwait(false);
	}

	/// <summary>
	/// NamesOf widens each requested state to all of its alias names; an empty states array gives
	/// no names and so no rows.
	/// </summary>
	public async Task<ScriptExecution[]> LoadAllByStateAsync(ScriptExecutionState[] states, SharedTransaction transaction)
	{
		var stateNames = NamesOf(states);
        return await RepositoryHelpers.LoadEntitiesWithCustomQueryAsync<ScriptExecution>(
			$@"SELECT id, version, value
						  FROM {this.TableName}
						  WHERE value->>'{nameof(ScriptExecution.State).ToLowerFirstLetter()}' = ANY(@states)",
			new
			{
				states = stateNames
			}, transaction).ConfigureAwait(false);
	}

	/// <summary>
	/// Counts every row with no search filter, unlike CountAsync.
	/// </summary>
	public async Task<long> CountAllAsync(SharedTransaction transaction)
	{
        return await RepositoryHelpers.QuerySingleValueAsync<long>(
			$@"SELECT count(*) FROM {this.TableName}", null,
			transaction).ConfigureAwait(false);
	}

	/// <summary>
	/// Keeps rows where markedForDeletionOn is present and not JSON null, since -&gt;&gt; yields
	/// SQL NULL for both a missing key and a JSON null.
	/// </summary>
	public async Task<ScriptExecution[]> LoadAllNotYetDeletedAsync(SharedTransaction transaction)
	{
		return await RepositoryHelpers.LoadEntitiesWithCustomQueryAsync<ScriptExecution>(
			$@"SELECT id, version, value
						  FROM {this.TableName}
						  WHERE value->>'{nameof(ScriptExecution.MarkedForDeletionOn).ToLowerFirstLetter()}' is not null", new {  },
			transaction).ConfigureAwait(false);
	}

	/// <summary>
	/// Newest first, with createdOn cast to timestamp as in LoadPageAsync, not with the "C"
	/// collation text order of the LATERAL queries.
	/// </summary>
	public async Task<ScriptExecution[]> LoadAllByTestCellIdAsync(Guid testCellId, SharedTransaction transaction)
	{
		return await RepositoryHelpers.LoadEntitiesWithCustomQueryAsync<ScriptExecution>(
			$@"SELECT id, version, value
        FROM {this.TableName}
        WHERE CAST(value->'{nameof(ScriptExecution.TestCell).ToLowerFirstLetter()}'->>'{nameof(ScriptExecutionTestCell.TestCellId).ToLowerFirstLetter()}' as uuid) = @testCellId
        ORDER BY CAST(value->>'{nameof(ScriptExecution.CreatedOn).ToLowerFirstLetter()}' as timestamp) desc",
			new
			{
				testCellId = testCellId
			}, transaction).ConfigureAwait(false);
	}

	/// <summary>
	/// For each id, the LATERAL subquery takes the single newest execution, ordered by the
	/// createdOn text byte by byte under COLLATE "C" to match the 2025-08-11 index. Ids with no
	/// executions give no row, so the result can be shorter than the input, and duplicate ids give
	/// duplicate rows.
	/// </summary>
	public async Task<ScriptExecution[]> LoadMostRecentByTestCellIdsAsync(Guid[] testCellIds, SharedTransaction transaction)
	{
		return await RepositoryHelpers.LoadEntitiesWithCustomQueryAsync<ScriptExecution>(@$"
			WITH ids(test_cell_id) AS (
			  SELECT unnest(@testCellIds::uuid[])
			)
			SELECT se.id, se.version, se.value
			FROM ids i
			JOIN LATERAL (
			  SELECT id, version, value
			  FROM {TableName}
			  WHERE (value->'{nameof(ScriptExecution.TestCell).ToLowerFirstLetter()}'->>'{nameof(ScriptExecutionTestCell.TestCellId).ToLowerFirstLetter()}')::uuid = i.test_cell_id
			  ORDER BY (value->>'{nameof(ScriptExecution.CreatedOn).ToLowerFirstLetter()}') COLLATE ""C"" DESC
			  LIMIT 1
			) se ON true;", new {
			testCellIds = testCellIds
		}, transaction).ConfigureAwait(false);
	}

	 /// <summary>
	 /// For each (test cell, build) pair, keeps only the newest execution recorded for that pair in
	 /// script_execution_test_cells. ROW_NUMBER restarts per pair and rn = 1 keeps the first by
	 /// createdOn. A pair passed twice doubles its joined rows, but they fall into one partition
	 /// and still yield one row.
	 /// </summary>
	 public async Task<ScriptExecution[]> LoadMostRecentByTestCellAndBuildIdsAsync(TestCellBuildId[] ids, SharedTransaction transaction)
	 {
		 // The pairs are split into two parallel arrays of equal length; unnest over both in one
		 // SELECT zips them back by position.
		 var testCellIds = ids.Select(id => id.TestCellId).ToArray();
		 var cellBuildNumbers = ids.Select(id => id.CellBuildNumber).ToArray();

		 return await RepositoryHelpers.LoadEntitiesWithCustomQueryAsync<ScriptExecution>(@$"
			WITH build_pairs AS (
				SELECT
				unnest(@testCellIds::uuid[]) AS test_cell_id,
				unnest(@cellBuildNumbers::int[]) AS cell_build_number
			),
			ranked AS (
				SELECT se.id, se.version, se.value, bp.cell_build_number,
					ROW_NUMBER() OVER (
						PARTITION BY bp.test_cell_id, bp.cell_build_number
						ORDER BY (se.value->>'{nameof(ScriptExecution.CreatedOn).ToLowerFirstLetter()}') COLLATE ""C"" DESC
					) AS rn
				FROM public.script_execution_test_cells tc
				JOIN build_pairs bp
				ON (tc.value->>'{nameof(ScriptExecutionTestCell.TestCellId).ToLowerFirstLetter()}')::uuid = bp.test_cell_id
				AND (tc.value->>'{nameof(ScriptExecutionTestCell.CellBuildNumber).ToLowerFirstLetter()}')::int = bp.cell_build_number
				JOIN public.script_executions se ON tc.id = se.id
			)
SELECT id, version, value
	FROM ranked
	WHERE rn = 1
		", new {
			 testCellIds = testCellIds,
			 cellBuildNumbers = cellBuildNumbers,
		 }, transaction).ConfigureAwait(false);
	 }

	 /// <summary>
	 /// Returns every execution for the given pairs, newest first by createdOn text order, with no
	 /// limit per pair; a pair passed twice returns its rows twice.
	 /// </summary>
	 public async Task<ScriptExecution[]> LoadAllByCellBuildsAsync(TestCellBuildId[] ids, SharedTransaction transaction)
	 {
		 var testCellIds = ids.Select(id => id.TestCellId).ToArray();
		 var cellBuildNumbers = ids.Select(id => id.CellBuildNumber).ToArray();

		 return await RepositoryHelpers.LoadEntitiesWithCustomQueryAsync<ScriptExecution>(@$"
        WITH build_pairs AS (
          SELECT
            unnest(@testCellIds::uuid[]) AS test_cell_id,
            unnest(@cellBuildNumbers::int[]) AS cell_build_number
        )
        SELECT se.id, se.version, se.value
        FROM {TestCellsTableName} tc
        JOIN build_pairs bp ON
          (tc.value->>'{nameof(ScriptExecutionTestCell.TestCellId).ToLowerFirstLetter()}')::uuid = bp.test_cell_id AND
          (tc.value->>'{nameof(ScriptExecutionTestCell.CellBuildNumber).ToLowerFirstLetter()}')::int = bp.cell_build_number
		JOIN {this.TableName} se ON tc.id = se.id
		ORDER BY (se.value->>'{nameof(ScriptExecution.CreatedOn).ToLowerFirstLetter()}') COLLATE ""C"" DESC;
		", new {
			 testCellIds = testCellIds,
			 cellBuildNumbers = cellBuildNumbers,
		 }, transaction).ConfigureAwait(false);
	 }

	/// <summary>
	/// The JSON keys are written out literally here, and testCellName is compared with
	/// testCell.cellTag. ORDER BY with LIMIT 1 picks the newest by createdOn text under the default
	/// collation, and FirstOrDefault yields null when nothing matches.
	/// </summary>
	public async Task<ScriptExecution> LoadByNamesAsync(string experimentName, string groupName, string scriptName, string testCellName, SharedTransaction transaction)
	{
		var sql = $@"SELECT id, version, value
			FROM {this.TableName}
			WHERE value->'experiment'->>'experimentName' = @experimentName
				AND value->'experiment'->>'experimentCellGroupName' = @groupName
				AND value->'script'->>'scriptName' = @scriptName
				AND value->'testCell'->>'cellTag' = @testCellName
			ORDER BY value->>'createdOn' DESC
			LIMIT 1";

        return (await RepositoryHelpers.LoadEntitiesWithCustomQueryAsync<ScriptExecution>(sql, new {
		        experimentName,
		        groupName,
		        scriptName,
		        testCellName

		    }, transaction).ConfigureAwait(false))
			.FirstOrDefault();
	}
}
