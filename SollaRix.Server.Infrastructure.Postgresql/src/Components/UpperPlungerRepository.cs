/*
 * Stores upper plunger entities as JSON documents in the upper_plungers table and queries them by
 * material, by page and by count. Paged loads and counts share the same search rule. That rule
 * splits the filter on spaces and requires every term to appear, in any case, in the JSON text, so
 * a count can serve as the total for the pages. As a migration provider, it first creates the
 * table and then appends the import service's migrations for the UpperPlungers data. Each of those
 * hands parsed records to ImportAsync, which writes them inside the migration's transaction.
 */
using SollaRix.Server.Domain.TestCells.Components.UpperPlungers;
using SollaRix.Server.Domain.TestCells.Components.UpperPlungers.Models;
using SollaRix.Server.Infrastructure.Postgresql.Migrations;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Server.Database;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Infrastructure.Postgresql.Components;

public class UpperPlungerRepository : BaseRepository<UpperPlunger>, IUpperPlungerRepository, IMigrationProvider
{
    private readonly IImportService _importService;
    private readonly ILogger<UpperPlungerRepository> _logger;

    public UpperPlungerRepository(IImportService importService, ILogger<UpperPlungerRepository> logger)
    {
        _importService = importService;
        _logger = logger;
    }

    protected override string TableName => "upper_plungers";

    /// <summary>
    /// Writes the records one at a time in array order, awaiting each before the next, all through
    /// the caller's transaction, so the whole batch commits or rolls back with that transaction.
    /// </summary>
    private async Task ImportAsync(string path, UpperPlungerImport[] upperPlungers, SharedTransaction transaction)
    {
        foreach (var m in upperPlungers)
        {
            _logger.LogInformation("Importing {Class}: {Name}", nameof(UpperPlunger), m.Name);
            await CreateOrUpdateAsync(new UpperPlunger
            {
                Description = m.Description,
                Id = m.Id,
                Name = m.Name,
                PartNumber = m.PartNumber,
                MaterialId = m.MaterialId,
                IsPreAssembled = m.IsPreAssembled,
                ComponentImageId = m.ComponentImageId
            }, transaction).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// The MaterialId key is matched in camel case, and the JSON text is cast to uuid before
    /// comparison with the parameter.
    /// </summary>
    public async Task<UpperPlunger[]> LoadAllByMaterialAsync(Guid materialId, SharedTransaction transaction)
    {
        // For rows without a materialId key, ->> yields null, so the comparison is null and those
        // rows are never returned.
        return await RepositoryHelpers.LoadEntitiesWithCustomQueryAsync<UpperPlunger>(
            $@"SELECT id, version, value
                          FROM {TableName}
                          WHERE CAST(value->>'{nameof(UpperPlunger.MaterialId).ToLowerFirstLetter()}' as uuid) = @MaterialId",
            new { MaterialId = materialId }, transaction).ConfigureAwait(false);
    }

    /// <summary>
    /// pageNumber is zero-based: page 2 with pageSize 20 gives OFFSET 40 and returns rows 41 to 60
    /// in name order under the ICU English collation.
    /// </summary>
    public async Task<UpperPlunger[]> LoadAllPagedAsync(string searchFilter, int pageNumber, int pageSize,
        SharedTransaction transaction)
    {
        if (searchFilter.IsNullOrWhiteSpace())
        {
            return await RepositoryHelpers.LoadEntitiesWithCustomQueryAsync<UpperPlunger>(
                $@"SELECT id, version, value
						 FROM {TableName}
                         ORDER BY value->>'{nameof(UpperPlunger.Name).ToLowerFirstLetter()}' collate ""en-x-icu"" asc
						 OFFSET @offset
						 LIMIT @pageSize
				  ",
                new { offset = pageNumber * pageSize, pageSize }, transaction).ConfigureAwait(false);
        }

        // The filter "steel 12" becomes ["%steel%", "%12%"], and ILIKE ALL keeps only rows whose
        // whole JSON text, keys included, contains both terms in any case.
        return await RepositoryHelpers.LoadEntitiesWithCustomQueryAsync<UpperPlunger>(
            $@"SELECT id, version, value
						 FROM {TableName}
 						 WHERE value::text ilike ALL(@searchFilter)
                         ORDER BY value->>'{nameof(UpperPlunger.Name).ToLowerFirstLetter()}' collate ""en-x-icu"" asc
						 OFFSET @offset
						 LIMIT @pageSize
				  ",
            new
            {
                searchFilter = searchFilter.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                    .Select(s => $"%{s}%").DefaultIfEmpty("%").ToArray(), offset = pageNumber * pageSize, pageSize
            },
            transaction).ConfigureAwait(false);
    }

    /// <summary>
    /// Applies the same filter handling as LoadAllPagedAsync, so its result matches the number of
    /// rows those pages cover.
    /// </summary>
    public async Task<long> CountAllAsync(string searchFilter, SharedTransaction transaction)
    {
        if (searchFilter.IsNullOrWhiteSpace())
        {
            return await RepositoryHelpers.QuerySingleValueAsync<long>(
                $@"SELECT count(*)
						  FROM {TableName}", null, transaction).ConfigureAwait(false);
        }

        return await RepositoryHelpers.QuerySingleValueAsync<long>(
            $@"SELECT count(*)
						  FROM {TableName}
 						  WHERE value::text ilike ALL(@searchFilter)", new
            {
                searchFilter = searchFilter.Split(' ',
                        StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                    .Select(s => $"%{s}%").DefaultIfEmpty("%").ToArray()
            }, transaction)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Builds a new list on each read, with the table-creation migration placed before the import
    /// migrations that write into that table.
    /// </summary>
    public IList<Migration> Migrations
    {
        get
        {
            var result = new List<Migration>
            {
                new()
                {
                    Version = "2023-07-18-Init",
                    Action = async (transaction) =>
                    {
                        //Create table
                        await RepositoryHelpers.CreateTableIfNotExistsAsync(transaction, TableName).ConfigureAwait(false);
                    }
                }
            };

            //import data

            result.AddRange(_importService.GetMigrations<UpperPlungerImport>("UpperPlungers", ImportAsync));

            return result;
        }
    }

    #region Nested type: UpperPlungerImport

    /// <summary>
    /// Shape of one imported item, which ImportAsync copies field by field into an UpperPlunger.
    /// </summary>
    private record UpperPlungerImport(Guid Id, string PartNumber, string Name, string Description,
        Guid? ComponentImageId, Guid? MaterialId, bool IsPreAssembled);

    #endregion
}
