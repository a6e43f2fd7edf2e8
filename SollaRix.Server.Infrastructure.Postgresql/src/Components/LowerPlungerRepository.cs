/*
 * Stores lower plungers as JSON rows in one PostgreSQL table, with paged search, counting, lookup
 * by material and import-driven seeding. Search terms come from splitting the filter on spaces,
 * and every term has to match the row's JSON text. Pages and counts built from the same filter
 * line up with each other. The Migrations list creates the table first and then adds the import
 * service's migrations, which feed records into ImportAsync.
 */
using Dapper;

using SollaRix.Server.Domain.TestCells.Components.LowerPlungers;
using SollaRix.Server.Domain.TestCells.Components.LowerPlungers.Models;
using SollaRix.Server.Infrastructure.Postgresql.Migrations;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Server.Database;
using Microsoft.Extensions.Logging;

using System.Data;

namespace SollaRix.Server.Infrastructure.Postgresql.Components;

public class LowerPlungerRepository: BaseRepository<LowerPlunger>, ILowerPlungerRepository, IMigrationProvider
{
    private readonly IImportService _importService;
    private readonly ILogger<LowerPlungerRepository> _logger;

    public LowerPlungerRepository(IImportService importService, ILogger<LowerPlungerRepository> logger)
    {
        _importService = importService;
        _logger = logger;
    }

    /// <summary>
    /// Shared by all queries in this class and by the init migration.
    /// </summary>
    protected override string TableName => "lower_plungers";

    /// <summary>
    /// Zero-based paging: pageNumber 3 with pageSize 10 gives offset 30, so rows 31 to 40 are
    /// returned in ICU-collated order of the JSON name value.
    /// </summary>
    public async Task<LowerPlunger[]> LoadAllPagedAsync(string searchFilter, int pageNumber, int pageSize, SharedTransaction transaction)
    {
        // A whitespace-only or empty filter skips the search condition entirely.
        if (searchFilter.IsNullOrWhiteSpace())
        {
            return await RepositoryHelpers.LoadEntitiesWithCustomQueryAsync<LowerPlunger>(
					$@"SELECT id, version, value
						 FROM {TableName}
                         ORDER BY value->>'{nameof(LowerPlunger.Name).ToLowerFirstLetter()}' collate ""en-x-icu"" asc
						 OFFSET @offset
						 LIMIT @pageSize
				  ",
					new { offset = pageNumber * pageSize, pageSize }, transaction
				)
				.ConfigureAwait(false);
        }

        // Each space-separated term is wrapped as %term%. ilike ALL requires every pattern to
        // match the row's JSON cast to text, case-insensitively. With "brass long", for example,
        // both words must occur.
        return await RepositoryHelpers.LoadEntitiesWithCustomQueryAsync<LowerPlunger>(
					$@"SELECT id, version, value
						 FROM {TableName}
 						 WHERE value::text ilike ALL(@searchFilter)
                         ORDER BY value->>'{nameof(LowerPlunger.Name).ToLowerFirstLetter()}' collate ""en-x-icu"" asc
						 OFFSET @offset
						 LIMIT @pageSize
				  ",
					new
					{
						searchFilter = searchFilter.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(s => $"%{s}%").DefaultIfEmpty("%").ToArray(),
						offset = pageNumber * pageSize, pageSize
					}, transaction
				)
				.ConfigureAwait(false);
    }

    /// <summary>
    /// Uses the same filter split as LoadAllPagedAsync, so a pager can compute the number of pages
    /// as count divided by pageSize, rounded up.
    /// </summary>
    public async Task<long> CountAllAsync(string searchFilter, SharedTransaction transaction)
    {
	    if (searchFilter.IsNullOrWhiteSpace())
	    {
		    return await RepositoryHelpers.QuerySingleValueAsync<long>(
					"SELECT count(*)\n" +
					"\t\t\t\t\t\t  FROM " + TableName, null, transaction
				)
				.ConfigureAwait(false);
	    }

	    return await RepositoryHelpers.QuerySingleValueAsync<long>(
				"SELECT count(*)\n" +
				"\t\t\t\t\t\t  FROM " + TableName + "\n" +
				" \t\t\t\t\t\t  WHERE value::text ilike ALL(@searchFilter)",
				new { searchFilter = searchFilter.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(s => $"%{s}%").DefaultIfEmpty("%").ToArray() },
				transaction
		    )
		    .ConfigureAwait(false);
    }

    /// <summary>
    /// Each record is logged by name and then upserted with its imported Id, so running it again
    /// targets the same ids. ControlHeight and MaterialId are copied as given, including nulls.
    /// </summary>
    private async Task ImportAsync(string path, LowerPlungerImport[] lowerPlungers, SharedTransaction transaction)
    {
        foreach (var lowerPlungerImport in lowerPlungers)
        {
            _logger.LogInformation("Importing {Class}: {Name}", nameof(LowerPlunger), lowerPlungerImport.Name);
            await CreateOrUpdateAsync(
                    new LowerPlunger
                    {
                        Description = lowerPlungerImport.Description,
                        Id = lowerPlungerImport.Id,
                        Name = lowerPlungerImport.Name,
                        PartNumber = lowerPlungerImport.PartNumber,
                        MaterialId = lowerPlungerImport.MaterialId,
                        IsPreAssembled = lowerPlungerImport.IsPreAssembled,
                        ControlHeight = lowerPlungerImport.ControlHeight,
                        ComponentImageId = lowerPlungerImport.ComponentImageId
                    }, transaction
                )
                .ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Compares the materialId JSON value, cast to uuid, with the argument. Rows lacking the key
    /// give NULL and are excluded.
    /// </summary>
    public async Task<LowerPlunger[]> LoadAllByMaterialAsync(Guid materialId, SharedTransaction transaction)
    {
        return await RepositoryHelpers.LoadEntitiesWithCustomQueryAsync<LowerPlunger>
				(
					$@"SELECT id, version, value
                          FROM {TableName}
                          WHERE CAST(value->>'{nameof(LowerPlunger.MaterialId).ToLowerFirstLetter()}' as uuid) = @MaterialId", new { materialId }, transaction
				)
				.ConfigureAwait(false);
    }

    /// <summary>
    /// The list is rebuilt on each access, with table creation placed ahead of the "LowerPlungers"
    /// import migrations.
    /// </summary>
    public IList<Migration> Migrations =>
        new List<Migration>
            {
                new()
                {
                    Version = "2023-06-21-Init",
                    Action = async transaction =>
                    {
                        await transaction.CreateTableIfNotExistsAsync(TableName).ConfigureAwait(false);
                    }
                },
            }
            .Concat(
                _importService.GetMigrations<LowerPlungerImport>(nameof(LowerPlunger) + "s", ImportAsync)
            )
            .ToList();

    /// <summary>
    /// Import record passed to ImportAsync. ControlHeight, ComponentImageId and MaterialId are
    /// optional.
    /// </summary>
    private record LowerPlungerImport(
        Guid Id,
        string PartNumber,
        string Name,
        string Description,
        int? ControlHeight,
        Guid? ComponentImageId,
        Guid? MaterialId,
        bool IsPreAssembled
    );
}
