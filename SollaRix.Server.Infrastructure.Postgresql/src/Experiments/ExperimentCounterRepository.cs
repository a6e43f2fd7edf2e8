/*
 * Keeps a single counter row under a fixed id in the experiment_counter table. GetNextAsync only
 * reads the stored count plus one and never writes. IncrementAsync raises the count by one and
 * creates the row on first use, and both take the caller's transaction.
 */
using Dapper;
using SollaRix.Server.Domain.Experiments.Definition;
using SollaRix.Server.Infrastructure.Postgresql.Migrations;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Infrastructure.Postgresql.Experiments;

/// <summary>
/// The running experiment number: one row whose value holds the count of numbers handed out.
/// GetNextAsync reads the next number, IncrementAsync uses it up.
/// </summary>
public class ExperimentCounterRepository : IExperimentCounterRepository, IMigrationProvider
{
    private const string TableName = "experiment_counter";
    private static readonly Guid CounterId = Guid.Parse("3B0D9E62-8A53-4C0B-9C39-6E3A7F1D2C01");

    public IList<Migration> Migrations =>
    [
        new Migration
        {
            Version = "2023-08-10-Init",
            Action = transaction => transaction.CreateTableIfNotExistsAsync(TableName)
        }
    ];

    /// <summary>
    /// With no row yet, COALESCE yields 0, so the first number is 1; with a stored count of 4 it
    /// returns 5 and changes nothing.
    /// </summary>
    public async Task<long> GetNextAsync(SharedTransaction transaction)
    {
        return await RepositoryHelpers.QuerySingleValueAsync<long>(
            $"SELECT COALESCE((SELECT CAST(value->>'count' AS bigint) FROM {TableName} WHERE id = @id), 0) + 1",
            new { id = CounterId }, transaction).ConfigureAwait(false);
    }

    /// <summary>
    /// The upsert inserts count 1 with version 1 when the row is missing; otherwise it adds one to
    /// both the count and the version, so a count of 4 becomes 5.
    /// </summary>
    public async Task IncrementAsync(SharedTransaction transaction)
    {
        await transaction.Connection.ExecuteAsync(
            $@"INSERT INTO {TableName} (id, version, value) VALUES (@id, 1, jsonb_build_object('count', 1))
               ON CONFLICT (id) DO UPDATE SET version = {TableName}.version + 1,
               value = jsonb_build_object('count', CAST({TableName}.value->>'count' AS bigint) + 1)",
            new { id = CounterId }).ConfigureAwait(false);
    }
}
