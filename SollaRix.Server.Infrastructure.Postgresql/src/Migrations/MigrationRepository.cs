using Dapper;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Infrastructure.Postgresql.Migrations;

/// <summary>
/// Keeps which migration (provider and version) has run, in the "migrations" table.
/// </summary>
public class MigrationRepository
{
    public async Task<HashSet<(string Provider, string Version)>> LoadAppliedAsync(SharedTransaction transaction)
    {
        await transaction.SimpleSqlAsync(@"CREATE TABLE IF NOT EXISTS migrations
(
    provider TEXT NOT NULL,
    version TEXT NOT NULL,
    applied_on TIMESTAMPTZ NOT NULL,
    PRIMARY KEY (provider, version)
);").ConfigureAwait(false);
        var rows = await transaction.Connection.QueryAsync<(string, string)>("SELECT provider, version FROM migrations")
            .ConfigureAwait(false);
        return rows.ToHashSet();
    }

    /// <summary>
    /// A provider may list a version twice (DataViewRepository 2024-06-21); both steps run and the
    /// version is kept once.
    /// </summary>
    public async Task AddAsync(string provider, string version, SharedTransaction transaction)
    {
        await transaction.Connection.ExecuteAsync(
                "INSERT INTO migrations (provider, version, applied_on) VALUES (@provider, @version, @appliedOn) ON CONFLICT DO NOTHING",
                new { provider, version, appliedOn = DateTime.UtcNow })
            .ConfigureAwait(false);
    }
}
