/*
 * Stores experiments as JSON documents in the "experiments" table and supplies the migrations that
 * shape that table, its indexes and a materialized view of reserved test cells. The queries filter
 * and sort by keys inside the JSON value column. Free-text search splits the filter into words,
 * and each word must occur case-insensitively somewhere in the serialized document.
 * LoadExperimentOfNotReleasedTestCellAsync reads the reserved-cell view, and OnInsertOrUpdateAsync
 * refreshes that view so later reads see the current reservations. CountAllOpenAsync uses the same
 * WHERE clause as LoadAllOpenAsync, so its count can serve as the total for those pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Domain.Experiments.Definition;
using SollaRix.Server.Domain.Experiments.Definition.Models;
using SollaRix.Server.Infrastructure.Postgresql.Migrations;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Infrastructure.Postgresql.Experiments;

public class ExperimentRepository : BaseRepository<Experiment>, IExperimentRepository, IMigrationProvider
{
    #region Override

		protected override string TableName => "experiments";		

		/// <summary>
		/// A new list is built on each access. Each entry is keyed by its Version string, and the
		/// entries are listed so that later ones rely on earlier ones: the reserved-cell view needs
		/// the table from the first entry.
		/// </summary>
		public IList<Migration> Migrations => new List<Migration>
		{
			new () { Version = "2023-07-18-Init", Action = async (connection) =>
				{
					await RepositoryHelpers.CreateTableIfNotExistsAsync(connection, TableName).ConfigureAwait(false);
				}
			},

			new () { Version = "2024-02-14-migrate-charts", Action = async (connection) =>
				{
					// Copies the charts of the matching experiment group into each script
					// execution. The WHERE EXISTS guard matters because jsonb_set returns NULL
					// when its new value is NULL. Without it, executions whose group cannot be
					// found would have their whole value set to NULL instead of being left
					// unchanged.
					await RepositoryHelpers.SimpleSqlAsync(connection, 
						/* lang=sql */
						"""
						UPDATE public.script_executions se
						SET value = jsonb_set(
						  se.value,
						  '{charts}',
						  (
						    SELECT grp->'charts'
						    FROM public.experiments exp,
						    lateral jsonb_array_elements(exp.value->'groups') grp
						    WHERE exp.id = (se.value->'experiment'->>'experimentId')::uuid
						      AND grp->>'id' = se.value->'experiment'->>'experimentCellGroupId'
						  ),
						  true
						)
						WHERE EXISTS (
						  SELECT 1
						  FROM public.experiments exp,
						  lateral jsonb_array_elements(exp.value->'groups') grp
						  WHERE exp.id = (se.value->'experiment'->>'experimentId')::uuid
						    AND grp->>'id' = se.value->'experiment'->>'experimentCellGroupId'
						);
						"""
					).ConfigureAwait(false);
				}
			},

			new () { Version = "2024-11-09-experiment-state-and-number-index", Action = async (connection) =>
				{
					// These expression indexes repeat the exact expressions the queries below use:
					// the numeric cast of experimentNumber for ORDER BY, and the state text for
					// filters.
					await RepositoryHelpers.SimpleSqlAsync(connection, 
						/* lang=sql */
						"""
						CREATE INDEX idx_experiment_number ON experiments (CAST(value->>'experimentNumber' AS numeric));
						CREATE INDEX idx_experiment_state ON experiments ((value->>'state'));
						"""
					).ConfigureAwait(false);
				}
			},

			new () { Version = "2025-12-16-materialized-view-reserved-cells", Action = async (connection) =>
				{
					// The UPDATE first releases duplicate reservations. A cell still held
					// (freedEarly 'false') gets freedEarly set when another experiment with a
					// higher experimentNumber holds the same testCellId. For example, if cell X is
					// held by experiments 5 and 7, only 7 keeps it. WITH ORDINALITY keeps the
					// groups and cells in their original order. COALESCE to '[]' covers empty
					// arrays, because jsonb_agg over no rows gives NULL. Without this step, the
					// unique index on test_cell_id would fail wherever one cell is held twice with
					// different experiment numbers.
					await RepositoryHelpers.SimpleSqlAsync(connection, 
						/* lang=sql */
						"""
						-- Precondition: Resolve conflicts where a cell is reserved in multiple experiments.
						-- Force free (freedEarly = true) in older experiments (lower experimentNumber).
						UPDATE experiments e_update
						SET value = (
						    SELECT
						        jsonb_set(
						            e_update.value,
						            '{groups}',
						            COALESCE(
						                (
						                    SELECT jsonb_agg(
						                        jsonb_set(
						                            grp.value,
						                            '{cells}',
						                            COALESCE(
						                                (
						                                    SELECT jsonb_agg(
						                                        CASE
						                                            WHEN (cell.value->>'freedEarly') = 'false' AND EXISTS (
						                                                SELECT 1
						                                                FROM experiments e_other,
						                                                     LATERAL jsonb_array_elements(e_other.value->'groups') grp_other,
						                                                     LATERAL jsonb_array_elements(grp_other->'cells') cell_other
						                                                WHERE (cell_other->>'freedEarly') = 'false'
						                                                  AND (cell_other->>'testCellId') = (cell.value->>'testCellId')
						                                                  AND (e_other.value->>'experimentNumber')::numeric > (e_update.value->>'experimentNumber')::numeric
						                                            ) THEN jsonb_set(cell.value, '{freedEarly}', '"true"')
						                                            ELSE cell.value
						                                        END
						                                        ORDER BY cell.ordinality
						                                    )
						                                    FROM jsonb_array_elements(grp.value->'cells') WITH ORDINALITY cell
						                                ),
						                                '[]'::jsonb
						                            )
						                        )
						                        ORDER BY grp.ordinality
						                    )
						                    FROM jsonb_array_elements(e_update.value->'groups') WITH ORDINALITY grp
						                ),
						                '[]'::jsonb
						            )
						        )
						);

						CREATE MATERIALIZED VIEW view_experiment_reserved_test_cells AS
						SELECT
						    e.id AS experiment_id,
						    e.value->>'name' AS experiment_name,
						    (cellGroup->>'id')::uuid AS group_id,
						    cellGroup->>'name' AS group_name,
						    (cell->>'testCellId')::uuid AS test_cell_id,
						    cell->>'testCellTag' AS test_cell_tag,
							(cell->>'testCellBuild')::numeric AS test_cell_build
						FROM
						    experiments e,
						    LATERAL jsonb_array_elements(e.value->'groups') AS cellGroup,
						    LATERAL jsonb_array_elements(cellGroup->'cells') AS cell
						WHERE
						    (cell->>'freedEarly') = 'false';

						CREATE UNIQUE INDEX idx_view_experiment_reserved_test_cells_test_cell_id ON view_experiment_reserved_test_cells (test_cell_id);
						"""
					).ConfigureAwait(false);
				}
			},

			new () { Version = "2026-01-22-experiment-replace-closed-with-open", Action = async (connection) =>
				{
					// Turns every experiment whose state is the text Closed into Open. No other
					// state value is touched.
					await RepositoryHelpers.SimpleSqlAsync(connection, 
						/* lang=sql */
						"""
						UPDATE experiments
						SET value = jsonb_set(
							value,
							'{state}',
							'"Open"'
						)
						WHERE value->>'state' = 'Closed';
						"""
					).ConfigureAwait(false);
				}
			},

			new () { Version = "2026-01-29-experiment-name-index", Action = async (connection) =>
				{
					// Index creation fails if two experiments already share a name. IF NOT EXISTS
					// makes a rerun a no-op.
					await RepositoryHelpers.SimpleSqlAsync(connection, 
						/* lang=sql */
						"""
						CREATE UNIQUE INDEX IF NOT EXISTS idx_experiment_name ON experiments ((value->>'name'));
						"""
					).ConfigureAwait(false);
				}
			},
		};
	#endregion

    /// <summary>
    /// Each space-separated word becomes %word%, and ILIKE ALL requires every word to occur in the
    /// JSON text, keys included. An empty filter becomes the single pattern "%", which matches all
    /// rows. Pages are zero-based: page 2 with size 20 skips 40 rows. Results come newest number
    /// first.
    /// </summary>
    public async Task<Experiment[]> LoadAllOpenAsync(string searchFilter, int pageNumber, int pageSize, SharedTransaction transaction)
    {   
		return await RepositoryHelpers.LoadEntitiesWithCustomQueryAsync<Experiment>(
			/* lang=sql */
			$@"SELECT id, version, value
						  FROM {TableName}
						  WHERE
					          value->>'{nameof(Experiment.State).ToLowerFirstLetter()}' = @openState
 						  	  AND value::text ilike ALL(@searchFilter)
                         ORDER BY CAST(value->>'{nameof(Experiment.ExperimentNumber).ToLowerFirstLetter()}' as numeric) desc
						 OFFSET @offset
						 LIMIT @pageSize
				  ", new
			{
				searchFilter = searchFilter.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
					.Select(s => $"%{s}%").DefaultIfEmpty("%").ToArray(),
				openState = 
					ExperimentState.Open.ToString(),
				offset = pageNumber * pageSize,
				pageSize = pageSize
			}, transaction
		).ConfigureAwait(false);
    }

    /// <summary>
    /// A blank filter takes a branch with no ILIKE clause at all, so the search pattern is not
    /// evaluated for every row.
    /// </summary>
    public async Task<Experiment[]> LoadAllPagedAsync(string searchFilter, int pageNumber, int pageSize, SharedTransaction transaction)
    {
	    if (searchFilter.IsNullOrWhiteSpace())
	    {
		    return await RepositoryHelpers.LoadEntitiesWithCustomQueryAsync<Experiment>(
			    /* lang=sql */
			    $@"SELECT id, version, value
						 FROM {TableName}
                         ORDER BY CAST(value->>'{nameof(Experiment.ExperimentNumber).ToLowerFirstLetter()}' as numeric) desc
						 OFFSET @offset
						 LIMIT @pageSize
				  ", new
			    {
				    offset = pageNumber * pageSize,
				    pageSize = pageSize
			    }, transaction
		    ).ConfigureAwait(false);
	    }
	    else
	    {
			// Same word-splitting as LoadAllOpenAsync. A filter like "abc 12" yields the patterns
			// %abc% and %12%, and both must match.
			return await RepositoryHelpers.LoadEntitiesWithCustomQueryAsync<Experiment>(
			 /* lang=sql */
			 $@"SELECT id, version, value
						 FROM {TableName}
 						 WHERE value::text ilike ALL(@searchFilter)
                         ORDER BY CAST(value->>'{nameof(Experiment.ExperimentNumber).ToLowerFirstLetter()}' as numeric) desc
						 OFFSET @offset
						 LIMIT @pageSize
				  ", new
			 {
				 searchFilter = searchFilter.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(s => $"%{s}%").DefaultIfEmpty("%").ToArray(),
				 offset = pageNumber * pageSize,
				 pageSize = pageSize
			 }, transaction
		    ).ConfigureAwait(false);
		}
    }

    /// <summary>
    /// States are compared as their enum names via ANY. An empty states array matches nothing and
    /// gives 0. A blank filter skips the text match, as in LoadAllPagedAsync.
    /// </summary>
    public async Task<long> CountByStateAsync(ExperimentState[] states, string searchFilter, SharedTransaction transaction)
    {
		if (searchFilter.IsNullOrWhiteSpace())
		{
			return await RepositoryHelpers.QuerySingleValueAsync<long>(
			 /* lang=sql */
			 $@"SELECT count(*)
						  FROM {TableName}
						  WHERE value->>'{nameof(Experiment.State).ToLowerFirstLetter()}' = ANY(@states)
				  ", new
			 {
				 states = states.Select(i => i.ToString()).ToArray()
			 }, transaction
		 ).ConfigureAwait(false);
		}
		else
		{
			return await RepositoryHelpers.QuerySingleValueAsync<long>(
			 /* lang=sql */
			 $@"SELECT count(*)
						  FROM {TableName}
						  WHERE value->>'{nameof(Experiment.State).ToLowerFirstLetter()}' = ANY(@states)
 						  AND value::text ilike ALL(@searchFilter)
				  ", new
			 {
				 states = states.Select(i => i.ToString()).ToArray(),
				 searchFilter = searchFilter.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
					.Select(s => $"%{s}%").DefaultIfEmpty("%").ToArray(),
			 }, transaction
		    ).ConfigureAwait(false);
		}
    }

    /// <summary>
    /// The WHERE clause is identical to the one in LoadAllOpenAsync, so this count is the total
    /// behind those pages.
    /// </summary>
    public async Task<long> CountAllOpenAsync(string searchFilter, int pageNumber, int pageSize, SharedTransaction transaction)
    {
		return await RepositoryHelpers.QuerySingleValueAsync<long>(
			/* lang=sql */
			$@"SELECT COUNT(*)
						  FROM {TableName}
						  WHERE
						      (
						          value->>'{nameof(Experiment.State).ToLowerFirstLetter()}' = @openState
						      )

 						  	  AND value::text ilike ALL(@searchFilter)
				  ", new
			{
				searchFilter = 
					searchFilter.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
					.Select(s => $"%{s}%").DefaultIfEmpty("%").ToArray(),
				openState = 
					ExperimentState.Open.ToString(),
				offset = pageNumber * pageSize,
				pageSize = pageSize
			}, transaction
		).ConfigureAwait(false);
	}


    /// <summary>
    /// Delegates to the base field count on Name. The caller can test for a value above zero to
    /// detect a name that is already taken.
    /// </summary>
    public async Task<long> CountByNameAsync(string name, SharedTransaction transaction)
    {
	    return await CountByFieldValueAsync(nameof(Experiment.Name), name, transaction).ConfigureAwait(false);
    }
    

    /// <summary>
    /// Reads the materialized view, so results reflect its last refresh. DISTINCT is needed because
    /// one experiment holding several of the requested cells joins to several view rows.
    /// </summary>
    public async Task<Experiment[]> LoadExperimentOfNotReleasedTestCellAsync(Guid[] testCellIds, SharedTransaction transaction)
    {
		return await RepositoryHelpers.LoadEntitiesWithCustomQueryAsync<Experiment>(
			/* lang=sql */
			$@"SELECT DISTINCT e.id, e.version, e.value
					 FROM {TableName} e
					 INNER JOIN view_experiment_reserved_test_cells v ON e.id = v.experiment_id
					 WHERE v.test_cell_id = ANY(@testCellIds)", new
			{
				testCellIds = testCellIds
			}, transaction
		).ConfigureAwait(false);
    }

    /// <summary>
    /// Finds the experiment with the nearest experimentNumber after or before the given one. If the
    /// given id does not load, the method returns null without running the query.
    /// </summary>
    public async Task<Guid?> FindNeighbourExperimentAsync(Guid experimentId, bool nextOnOrder, bool withExecutions, SharedTransaction transaction)
    {
	    Experiment? refEntity = await LoadAsync(experimentId, transaction).ConfigureAwait(false);
	    if (refEntity == null)
	    {
		    return null;
	    }

	    // Inner-joining script executions limits the candidates to experiments with at least one
	    // execution. A match may repeat once per execution, but LIMIT 1 keeps a single id.
	    var executionsJoin =
			/* lang=sql */
		    $"INNER JOIN script_executions se ON e.id = CAST(se.value->'experiment'->>'experimentId' as uuid)";

	    string sql;
	    // Next takes the smallest number above the reference, ordered ascending. Previous takes
	    // the largest number below it, ordered descending. For example, with numbers 3, 5 and 9
	    // and a reference of 5, next gives 9 and previous gives 3.
	    if (nextOnOrder)
	    {
		    sql =
			    /* lang=sql */
		    $@"SELECT e.id
						FROM {TableName} e
						{(withExecutions ? executionsJoin : string.Empty)}
						WHERE CAST(e.value->>'{nameof(Experiment.ExperimentNumber).ToLowerFirstLetter()}' as numeric) > @RefId
						ORDER BY CAST(e.value->'{nameof(Experiment.ExperimentNumber).ToLowerFirstLetter()}' as numeric)
						LIMIT 1
						";
	    }
	    else
	    {
		    sql =
			    /* lang=sql */
		    $@"SELECT e.id
						FROM {TableName} e
						{(withExecutions ? executionsJoin : string.Empty)}
						WHERE CAST(e.value->>'{nameof(Experiment.ExperimentNumber).ToLowerFirstLetter()}' as numeric) < @RefId
						ORDER BY CAST(e.value->'{nameof(Experiment.ExperimentNumber).ToLowerFirstLetter()}' as numeric) desc
						LIMIT 1
						";
	    }

	    // RefId carries the reference experiment's own number, not its id.
	    return await RepositoryHelpers.QuerySingleValueAsync<Guid?>(sql, new { RefId = refEntity.ExperimentNumber }, transaction).ConfigureAwait(false);
    }

    /// <summary>
    /// A blank name returns null without querying. Otherwise the first match is returned, and the
    /// unique name index keeps matches to one.
    /// </summary>
    public async Task<Experiment?> LoadByNameAsync(string name, SharedTransaction transaction)
    {
		if (name.IsNullOrWhiteSpace())
		{
			return null;
		}
		return (await LoadAllByFieldValueAsync(nameof(Experiment.Name), name, transaction).ConfigureAwait(false)).FirstOrDefault();
    }

	/// <summary>
	/// Rebuilds the reserved-cell view on the same transaction as the write. CONCURRENTLY requires
	/// the unique index on test_cell_id created in the view migration, and it lets readers keep
	/// querying the old contents during the refresh.
	/// </summary>
	public override async Task OnInsertOrUpdateAsync(SharedTransaction transaction)
	{
		var refreshSql =
			/* lang=sql */
			"REFRESH MATERIALIZED VIEW CONCURRENTLY view_experiment_reserved_test_cells;";
		await RepositoryHelpers.SimpleSqlAsync(transaction, refreshSql).ConfigureAwait(false);
	}
}
