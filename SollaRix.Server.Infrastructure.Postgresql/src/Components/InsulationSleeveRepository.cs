/*
 * Stores insulation sleeves as JSON documents in one PostgreSQL table and reads them back through
 * the shared repository helpers. Listing and counting use the same search rule: the filter is
 * split into space-separated terms, and each term must appear somewhere in a row's JSON text. A
 * caller can pair one page from LoadAllPagedAsync with the total from CountAllAsync for the same
 * filter. Migrations first creates the table and then appends the import-service migrations, which
 * hand import records to ImportAsync for upsert.
 */
using Dapper;

using SollaRix.Server.Domain.TestCells.Components.InsulationSleeves;
using SollaRix.Server.Domain.TestCells.Components.InsulationSleeves.Models;
using SollaRix.Server.Infrastructure.Postgresql.Migrations;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Server.Database;
using Microsoft.Extensions.Logging;

using System.Data;

namespace SollaRix.Server.Infrastructure.Postgresql.Components;

public class InsulationSleeveRepository: BaseRepository<InsulationSleeve>, IInsulationSleeveRepository, IMigrationProvider
{
    private readonly IImportService _importService;
    private readonly ILogger<InsulationSleeveRepository> _logger;

    public InsulationSleeveRepository(IImportService importService, ILogger<InsulationSleeveRepository> logger)
    {
        _importService = importService;
        _logger = logger;
    }

    /// <summary>
    /// Used by every query here and by the table-creating migration.
    /// </summary>
    protected override string TableName => "insulation_sleeves";

    /// <summary>
    /// pageNumber is zero-based: the offset is pageNumber * pageSize, so page 2 with size 20 skips
    /// 40 rows and returns rows 41 to 60. Rows are sorted by the JSON key derived from the Name
    /// property, using the ICU collation.
    /// </summary>
    public async Task<InsulationSleeve[]> LoadAllPagedAsync(string searchFilter, int pageNumber, int pageSize, SharedTransaction transaction)
    {
        // A null, empty or whitespace-only filter skips the WHERE clause, so every row is paged.
        if (searchFilter.IsNullOrWhiteSpace())
        {
            return await RepositoryHelpers.LoadEntitiesWithCustomQueryAsync<InsulationSleeve>(
					$@"SELECT id, version, value
						 FROM {TableName}
                         ORDER BY value->>'{nameof(InsulationSleeve.Name).ToLowerFirstLetter()}' collate ""en-x-icu"" asc
						 OFFSET @offset
						 LIMIT @pageSize
				  ",
					new { offset = pageNumber * pageSize, pageSize }, transaction
				)
				.ConfigureAwait(false);
        }

        // The filter "steel 12" becomes ["%steel%", "%12%"], and ilike ALL keeps only rows whose
        // whole JSON text holds both terms, ignoring case. Keys are part of that text too.
        return await RepositoryHelpers.LoadEntitiesWithCustomQueryAsync<InsulationSleeve>(
					$@"SELECT id, version, value
						 FROM {TableName}
 						 WHERE value::text ilike ALL(@searchFilter)
                         ORDER BY value->>'{nameof(InsulationSleeve.Name).ToLowerFirstLetter()}' collate ""en-x-icu"" asc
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
    /// Builds the same term array as LoadAllPagedAsync, so the count matches the rows the paged
    /// query can return for that filter.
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
    /// Maps each import record field by field onto a new entity and upserts it through the base
    /// CreateOrUpdateAsync in the caller's transaction. The imported Id is kept, so the same record
    /// always targets the same entity id.
    /// </summary>
    private async Task ImportAsync(string path, InsulationSleeveImport[] insulationSleeves, SharedTransaction transaction)
    {
        foreach (var insulationSleeveImport in insulationSleeves)
        {
            _logger.LogInformation("Importing {Class}: {Name}", nameof(InsulationSleeve), insulationSleeveImport.Name);
            await CreateOrUpdateAsync(
                    new InsulationSleeve
                    {
                        Description = insulationSleeveImport.Description,
                        Id = insulationSleeveImport.Id,
                        Name = insulationSleeveImport.Name,
                        PartNumber = insulationSleeveImport.PartNumber,
                        ElectrodeId = insulationSleeveImport.ElectrodeId,
                        IsPreAssembled = insulationSleeveImport.IsPreAssembled,
                        ComponentImageId = insulationSleeveImport.ComponentImageId
                    }, transaction
                )
                .ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Reads electrodeId out of the JSON and casts it to uuid before comparing. Rows without that
    /// key yield NULL and never match.
    /// </summary>
    public async Task<InsulationSleeve[]> LoadAllByElectrodeAsync(Guid electrodeId, SharedTransaction transaction)
    {
        return await RepositoryHelpers.LoadEntitiesWithCustomQueryAsync<InsulationSleeve>
				(
					$@"SELECT id, version, value
                          FROM {TableName}
                          WHERE CAST(value->>'{nameof(InsulationSleeve.ElectrodeId).ToLowerFirstLetter()}' as uuid) = @electrodeId", new { electrodeId }, transaction
				)
				.ConfigureAwait(false);
    }

    /// <summary>
    /// A new list is built on every read. The init migration comes first, so it precedes the import
    /// migrations, which are registered under the name "InsulationSleeves".
    /// </summary>
    public IList<Migration> Migrations =>
        new List<Migration>
            {
                new()
                {
                    Version = "2023-07-19-Init",
                    Action = async transaction =>
                    {
                        await transaction.CreateTableIfNotExistsAsync(TableName).ConfigureAwait(false);
                    }
                },
            }
            .Concat(
                _importService.GetMigrations<InsulationSleeveImport>(nameof(InsulationSleeve) + "s", ImportAsync)
            )
            .ToList();

    /// <summary>
    /// Shape of one imported sleeve as the import service passes it to ImportAsync.
    /// ComponentImageId and ElectrodeId may be null.
    /// </summary>
    private record InsulationSleeveImport(
        Guid Id,
        string PartNumber,
        string Name,
        string Description,
        Guid? ComponentImageId,
        Guid? ElectrodeId,
        bool IsPreAssembled
    );
}
