/*
 * Reports database server facts for statistics: the data directory, the version and the size of
 * each table. The two queries each open a connection wrapper without a transaction and dispose it
 * on return.
 */
using Dapper;
using SollaRix.Server.Domain.Systems.Statistics;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Infrastructure.Postgresql.Statistics;

public class StatisticsRepository : IStatisticsRepository
{
    private readonly ITransactionFactory _transactionFactory;

    public StatisticsRepository(ITransactionFactory transactionFactory)
    {
        _transactionFactory = transactionFactory;
    }

    public string GetDatabaseDirectory()
    {
        using var t = this._transactionFactory.CreateNoTransaction();
        return t.Connection.QueryFirst<string>("SHOW data_directory;");
    }

    public string GetDatabaseVersion()
    {
        // Read from the helper without opening a connection.
        return DatabaseMaintenanceHelper.DatabaseVersion;
    }

    public (string tablename, ulong bytes)[] GetTableSizes()
    {
        using var t = this._transactionFactory.CreateNoTransaction();
        return DatabaseMaintenanceHelper.GetTableSizes(t);
    }
}
