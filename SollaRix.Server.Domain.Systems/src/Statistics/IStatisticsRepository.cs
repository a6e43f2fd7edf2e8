/*
 * Contract reading the database directory, per-table byte sizes and database version.
 */
namespace SollaRix.Server.Domain.Systems.Statistics;

public interface IStatisticsRepository
{
    string GetDatabaseDirectory();
    (string tablename, ulong bytes)[] GetTableSizes();
    string GetDatabaseVersion();
}
