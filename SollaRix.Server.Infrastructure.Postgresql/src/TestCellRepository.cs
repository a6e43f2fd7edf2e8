/*
 * Reads test cells from test_cells: all of them, those with given tags, or one page of a
 * cellTag-ordered list optionally narrowed by search words, plus a count under that same filter.
 * The paged load and the count build their word patterns identically, so a count fits the pages it
 * describes. Its migrations create the table, move each cell's embedded builds into
 * test_cell_builds while keeping the newest as currentBuild, and rename one state inside that
 * nested build.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Domain.TestCells.TestCells.Models;
using SollaRix.Server.Domain.TestCells.TestCells.Repositories;
using SollaRix.Server.Infrastructure.Postgresql.Migrations;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Infrastructure.Postgresql;

public class TestCellRepository : BaseRepository<TestCell>, ITestCellRepository, IMigrationProvider
{
	/// <summary>
	/// The migration scripts below name test_cells literally, so they do not follow a change to
	/// this value.
	/// </summary>
	protected override string TableName => "test_cells";

	public async Task<TestCell[]> LoadTestCellsAsync(SharedTransaction transaction)
	{
		return await RepositoryHelpers.LoadEntitiesWithCustomQueryAsync<TestCell>("select id, version, value from " + TableName, null, transaction)
			.ConfigureAwait(false);
	}

	/// <summary>
	/// The match is exact and case-sensitive, unlike the trimmed, lowercased field helpers. Cells
	/// without a cellTag read as null and never match, and an empty tags array returns nothing.
	/// </summary>
	public async Task<TestCell[]> LoadTestCellsByTagsAsync(string[] tags, SharedTransaction transaction)
	{
		return await RepositoryHelpers.LoadEntitiesWithCustomQueryAsync<TestCell>(
			$"select id, version, value from {TableName} where value->>'{nameof(TestCell.CellTag).ToLowerFirstLetter()}' = ANY(@CellTags)",
			new { CellTags = tags }, transaction).ConfigureAwait(false);
	}

	/// <summary>
	/// pageNumber counts from zero: page 2 with pageSize 20 gives offset 40, so rows 41 to 60 come
	/// back, sorted by cellTag under the ICU English collation.
	/// </summary>
	public async Task<TestCell[]> LoadAllPagedAsync(string searchFilter,
		int pageNumber, int pageSize,
		SharedTransaction transaction)
	{
		// A null, empty or blank filter drops the WHERE clause altogether.
		if (searchFilter.IsNullOrWhiteSpace())
		{
			return await RepositoryHelpers.LoadEntitiesWithCustomQueryAsync<TestCell>($"""
			                                                                           SELECT id, version, value
			                                                                          						 FROM {TableName}
			                                                                                                   ORDER BY value->>'{nameof(TestCell.CellTag).ToLowerFirstLetter()}' collate "en-x-icu" asc
			                                                                          						 OFFSET @offset
			                                                                          						 LIMIT @pageSize
			                                                                   """,
				new
				{
					offset = pageNumber * pageSize,
					pageSize
				}, transaction).ConfigureAwait(false);
		}

		// The filter "abc  x1" becomes %abc% and %x1%. ilike ALL then keeps a row only if its
		// whole JSON text, keys included, contains every word case-insensitively, in any field and
		// any order. A % or _ inside a word keeps its LIKE wildcard meaning.
		return await RepositoryHelpers.LoadEntitiesWithCustomQueryAsync<TestCell>($"""
		                                                                           SELECT id, version, value
		                                                                          						 FROM {TableName}
		                                                                           						 WHERE value::text ilike ALL(@searchFilter)
		                                                                                                   ORDER BY value->>'{nameof(TestCell.CellTag).ToLowerFirstLetter()}' collate "en-x-icu" asc
		                                                                          						 OFFSET @offset
		                                                                          						 LIMIT @pageSize
		                                                                   """,
			new
			{
				searchFilter = searchFilter.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(s => "%" + s + "%").DefaultIfEmpty("%").ToArray(),
				offset = pageNumber * pageSize,
				pageSize
			}, transaction).ConfigureAwait(false);
	}

	public async Task<long> CountAllTestCellsAsync(string searchFilter, SharedTransaction transaction)
	{
		if (searchFilter.IsNullOrWhiteSpace())
		{
			// count(*) always yields one row, so this returns the full row count, 0 for an empty
			// table.
			return await RepositoryHelpers.QuerySingleValueAsync<long>($"""
			                                                            SELECT count(*)
			                                                           						  FROM {TableName}
			                                                           """, null, transaction)
				.ConfigureAwait(false);
		}

		// Uses the same word splitting as LoadAllPagedAsync so the count agrees with the paged
		// results.
		return await RepositoryHelpers.QuerySingleValueAsync<long>($"""
			SELECT count(*)
									  FROM {TableName}
			 						  WHERE value::text ilike ALL(@searchFilter)
			""",
				new
				{
					searchFilter = searchFilter.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
						.Select(s => $"%{s}%")
						.DefaultIfEmpty("%")
						.ToArray()
				},
				transaction
			)
			.ConfigureAwait(false);
	}

	public IList<Migration> Migrations =>
	[
		new()
		{
			Version = "2023-05-31-Init",
			Action = async transaction =>
			{
				await RepositoryHelpers.CreateTableIfNotExistsAsync(transaction, TableName).ConfigureAwait(false);
			}
		},
		new()
		{
			Version = "2025-04-15-B-MigrateCellBuilds",
			Action = async connection =>
			{
				// Step 1 unpacks each cellBuilds element with its parent id and a fresh uuid, and
				// an empty array yields no rows. Step 2 stores each build at version 0 with
				// testCellId merged in. Step 3 ranks builds by buildNumber descending and writes
				// rank 1 as currentBuild, together with its new id, so the nested copy matches its
				// row in test_cell_builds. Step 4 then strips the empty arrays, leaving those
				// cells without currentBuild.
				var sql = @"
            -- Step 1: Create a temp table to extract all builds with their parent cell IDs
            CREATE TEMP TABLE temp_cell_builds AS
			SELECT
				tc.id AS testCellId,
				cellBuild.value AS cellBuildData,
				(cellBuild.value->>'buildNumber')::int AS buildNumber,
				gen_random_uuid() AS new_id
			FROM test_cells tc,
				 jsonb_array_elements(tc.value->'cellBuilds') AS cellBuild(value)
			WHERE tc.value->'cellBuilds' IS NOT NULL;

            -- Step 2: Insert all builds into the test_cell_builds table with new IDs
			INSERT INTO test_cell_builds (id, version, value)
			SELECT
				new_id AS id,
				0 AS version,
				cellBuildData || jsonb_build_object('testCellId', testCellId) AS value
			FROM temp_cell_builds;

            -- Step 3: Update each test_cell to have the most recent build as CurrentBuild
            WITH latest_builds AS (
            SELECT
                testCellId,
                cellBuildData || jsonb_build_object('testCellId', testCellId, 'id', new_id) AS cellBuildData
            FROM (
                SELECT
                    testCellId,
                    cellBuildData,
                    buildNumber,
                    new_id,
                    ROW_NUMBER() OVER (PARTITION BY testCellId ORDER BY buildNumber DESC) AS rn
                FROM temp_cell_builds
            ) ranked
            WHERE rn = 1
			)
			UPDATE test_cells tc
			SET value = jsonb_set(
				tc.value - 'cellBuilds',
				'{currentBuild}',
				COALESCE(lb.cellBuildData, 'null'::jsonb)
			)
			FROM latest_builds lb
			WHERE tc.id = lb.testCellId;

            -- Step 4: For cells that had an empty builds array, just remove it
            UPDATE test_cells
            SET value = value - 'cellBuilds'
            WHERE value->'cellBuilds' IS NOT NULL
              AND NOT EXISTS (
                SELECT 1 FROM temp_cell_builds tb
                WHERE tb.testCellId = test_cells.id
              );

            -- Clean up
            DROP TABLE temp_cell_builds;
        ";

				// All statements go in one call; the temp table lasts only for this session and
				// the script drops it at its end.
				await RepositoryHelpers.SimpleSqlAsync(connection, sql).ConfigureAwait(false);
			}
		},
		new()
		{
			Version = "2025-09-05-Removing-Assembling-2",
			Action = async connection =>
			{
				// The path {currentBuild,state} updates the nested copy of the build, matching the
				// change made in test_cell_builds under the same version name.
				var sql = @"UPDATE test_cells
SET value = jsonb_set(value, '{currentBuild,state}', '""Assembled""')
WHERE value->'currentBuild'->>'state' = 'Assembling';";

				// Cells whose currentBuild is missing or JSON null have no state to read and are
				// left unchanged.
				await RepositoryHelpers.SimpleSqlAsync(connection, sql).ConfigureAwait(false);
			}
		},
	];
}
