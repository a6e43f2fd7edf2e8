/*
 * Keeps cell builds as their own rows in test_cell_builds, using the shared (id, version, value)
 * helpers. Its migrations create the table, add a unique index over the testCellId and buildNumber
 * keys inside the JSON, and rename one build state. Its one query returns the newest build of each
 * requested test cell.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SollaRix.Server.Domain.TestCells.TestCells.Models;
using SollaRix.Server.Domain.TestCells.TestCells.Repositories;
using SollaRix.Server.Infrastructure.Postgresql.Migrations;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Infrastructure.Postgresql;

public class TestCellBuildsRepository : BaseRepository<CellBuild>, ITestCellBuildRepository, IMigrationProvider
{
	/// <summary>
	/// The index and state migrations below write test_cell_builds literally, so they do not follow
	/// a change to this value.
	/// </summary>
	protected override string TableName => "test_cell_builds";

	public IList<Migration> Migrations =>
	[
		new()
		{
			// The letter suffixes order migrations sharing a date: create table (A), move builds
			// out of test_cells (B), then build the index (C).
			Version = "2025-04-15-A-Create-TestCellBuilds",
			Action = async transaction =>
			{
				// IF NOT EXISTS makes a rerun harmless. The id, version, value column order it
				// creates is what CreateAsync's plain INSERT relies on.
				await RepositoryHelpers.CreateTableIfNotExistsAsync(transaction, TableName).ConfigureAwait(false);
			}
		},
		new()
		{
			Version = "2025-04-15-C-BuildNumberTestCellIdIndex",
			Action = async connection =>
			{
				// The unique index makes buildNumber distinct per testCellId; inserting a second
				// build with the same pair fails.
				var sql = @"
				   CREATE UNIQUE INDEX IF NOT EXISTS
					  idx_test_cell_builds_testcellid_buildnumber
				   ON test_cell_builds
					  ((CAST(value->>'testCellId' as uuid)),
					  (CAST(value->>'buildNumber' as integer)));
				  ";

				// Building a unique index fails if the table already holds a duplicate pair, so
				// the builds copied in by migration B must already be distinct per cell.
				await RepositoryHelpers.SimpleSqlAsync(connection, sql).ConfigureAwait(false);
			}
		},
		new()
		{
			Version = "2025-09-05-Removing-Assembling-2",
			Action = async connection =>
			{
				// jsonb_set needs a JSON value, hence the quoted string literal rather than plain
				// text.
				var sql = @"UPDATE test_cell_builds
SET value = jsonb_set(value, '{state}', '""Assembled""')
WHERE value->>'state' = 'Assembling';";

				await RepositoryHelpers.SimpleSqlAsync(connection, sql).ConfigureAwait(false);
			}
		},
	];

	/// <summary>
	/// DISTINCT ON keeps the first row per testCellId, and it needs the ORDER BY to start with that
	/// same expression. With builds 2, 9 and 10, the numeric cast picks 10, where text order would
	/// pick 9. Ids with no builds are absent from the result, and an empty array returns nothing.
	/// </summary>
	public async Task<CellBuild[]> LoadLatestByTestCellIdsAsync(Guid[] testCellIds, SharedTransaction transaction)
	{
		return await RepositoryHelpers
			.LoadEntitiesWithCustomQueryAsync<CellBuild>($"""
		                                              
		                                                      SELECT distinct on (value->>'{nameof(CellBuild.TestCellId).ToLowerFirstLetter()}') id, version, value
		                                              		FROM {TableName}
		                                              		Where (value->>'{nameof(CellBuild.TestCellId).ToLowerFirstLetter()}')::uuid = ANY(@testCellIds)
		                                              		ORDER BY value->>'{nameof(CellBuild.TestCellId).ToLowerFirstLetter()}', (value->>'{nameof(CellBuild.BuildNumber).ToLowerFirstLetter()}')::numeric DESC
		                                              		
		                                              """,
				new { testCellIds },
				transaction
			)
			.ConfigureAwait(false);
	}
}
