/*
 * Adds a paged, word-filtered listing and a matching count to BaseRepository, plus the migration
 * that creates the table named by the subclass. Both queries build their patterns with ToPatterns,
 * so the count covers exactly the rows the paged query can return.
 */
using SollaRix.Server.Infrastructure.Postgresql.Migrations;
using SollaRix.Server.Utils.Common.Domains;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Infrastructure.Postgresql.Components;

/// <summary>
/// A component table searched and paged as the insulation sleeves are: every word of the filter
/// must occur in the JSON text, rows ordered by name.
/// </summary>
public abstract class SearchableRepository<T> : BaseRepository<T>, IMigrationProvider where T : BaseEntity
{
    protected abstract string InitVersion { get; }

    public IList<Migration> Migrations =>
    [
        new Migration
        {
            Version = InitVersion,
            Action = transaction => transaction.CreateTableIfNotExistsAsync(TableName)
        }
    ];

    public Task<T[]> LoadAllPagedAsync(string searchFilter, int pageNumber, int pageSize, SharedTransaction transaction)
    {
        // pageNumber starts at 0: page 2 with page size 20 skips 40 rows and returns rows 41 to
        // 60, sorted by the name field using the ICU English collation.
        return RepositoryHelpers.LoadEntitiesWithCustomQueryAsync<T>(
            $@"SELECT id, version, value FROM {TableName}
               WHERE value::text ilike ALL(@searchFilter)
               ORDER BY value->>'name' collate ""en-x-icu"" asc
               OFFSET @offset LIMIT @pageSize",
            new { searchFilter = ToPatterns(searchFilter), offset = pageNumber * pageSize, pageSize }, transaction);
    }

    public Task<long> CountAllAsync(string searchFilter, SharedTransaction transaction)
    {
        return RepositoryHelpers.QuerySingleValueAsync<long>(
            $"SELECT count(*) FROM {TableName} WHERE value::text ilike ALL(@searchFilter)",
            new { searchFilter = ToPatterns(searchFilter) }, transaction);
    }

    /// <summary>
    /// Splits on spaces into %word% patterns for ilike ALL, so every word must occur, ignoring
    /// case. For example " foo  bar" gives [%foo%, %bar%], while null or blank input gives [%],
    /// which matches every row.
    /// </summary>
    private static string[] ToPatterns(string? searchFilter) =>
        (searchFilter ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
        .Select(s => $"%{s}%").DefaultIfEmpty("%").ToArray();
}
