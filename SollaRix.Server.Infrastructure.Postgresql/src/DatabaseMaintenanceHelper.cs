using Dapper;
using Microsoft.Extensions.Logging;
using SollaRix.Server.Domain.Systems.Databases;
using SollaRix.Server.Infrastructure.Postgresql.Migrations;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Infrastructure.Postgresql;

/// <summary>
/// Table sizes, free disk space of the database and VACUUM FULL, which rewrites a table and so
/// needs free space of about the size of the largest table.
/// </summary>
public class DatabaseMaintenanceHelper(ILogger<DatabaseMaintenanceHelper> logger) : IDatabaseMaintenanceHelper
{
    /// <summary>
    /// The server version, noted by each table size reading.
    /// </summary>
    public static string DatabaseVersion { get; private set; } = string.Empty;

    public static (string tableName, ulong tableSize)[] GetTableSizes(ISharedTransaction transaction)
    {
        DatabaseVersion = transaction.Connection.QueryFirst<string>("SHOW server_version;");
        return transaction.Connection.Query<(string, long)>(@"SELECT c.relname, pg_total_relation_size(c.oid)
FROM pg_class c JOIN pg_namespace n ON n.oid = c.relnamespace
WHERE n.nspname = 'public' AND c.relkind IN ('r', 'p')
ORDER BY 2 DESC")
            .Select(r => (r.Item1, (ulong)r.Item2))
            .ToArray();
    }

    public string CheckDiskSpaceForVacuumFull(ISharedTransaction transaction)
    {
        var available = transaction.GetAvailableDatabaseDiskSpace();
        var (tableName, tableSize) = transaction.GetLargestTable();
        return (ulong)available > tableSize
            ? string.Empty
            : $"Not enough disk space for a full vacuum: {available / 1024 / 1024} MB free, table {tableName} takes {tableSize / 1024 / 1024} MB.";
    }

    public async Task CheckSpaceAndVacuumAsync(ITransactionFactory transactionFactory)
    {
        using var transaction = transactionFactory.CreateNoTransaction();
        var spaceCheck = CheckDiskSpaceForVacuumFull(transaction);
        if (spaceCheck != string.Empty)
        {
            throw new InvalidOperationException(spaceCheck);
        }

        logger.LogInformation("Running VACUUM FULL");
        await transaction.Connection.ExecuteAsync("VACUUM FULL;", commandTimeout: 0).ConfigureAwait(false);
        logger.LogInformation("VACUUM FULL done");
    }
}

public static class DatabaseMaintenanceExtensions
{
    /// <summary>
    /// Free bytes on the drive of the server's data directory (the server runs on this machine).
    /// </summary>
    public static long GetAvailableDatabaseDiskSpace(this ISharedTransaction transaction)
    {
        var directory = transaction.Connection.QueryFirst<string>("SHOW data_directory;");
        return new DriveInfo(directory).AvailableFreeSpace;
    }

    public static (string tableName, ulong tableSize) GetLargestTable(this ISharedTransaction transaction)
    {
        return DatabaseMaintenanceHelper.GetTableSizes(transaction).FirstOrDefault(("", 0UL));
    }
}

/// <summary>
/// Refreshes the planner statistics once after the output lines moved into partitions
/// (ScriptExecutionOutputRepository 2024-02-26-Partitions).
/// </summary>
public class MaintenanceMigration : IMigrationProvider
{
    public IList<Migration> Migrations =>
    [
        new Migration
        {
            Version = "2024-02-27-Analyze",
            Action = transaction => transaction.SimpleSqlAsync("ANALYZE;")
        }
    ];
}
