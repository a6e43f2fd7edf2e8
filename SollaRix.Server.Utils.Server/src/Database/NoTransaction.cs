/*
 * ISharedTransaction over a bare connection with no database transaction: Commit and Dispose both
 * only dispose the connection and set CommittedOrRolledBack, so nothing is ever rolled back.
 */
using System.Data;

namespace SollaRix.Server.Utils.Server.Database;

public class NoTransaction : ISharedTransaction
{
    public NoTransaction(IDbConnection connection)
    {
        Connection = connection;
    }

    public IDbConnection Connection { get; }

    public bool CommittedOrRolledBack { get; private set; }

    public void Commit()
    {
        Connection.Dispose();
        CommittedOrRolledBack = true;
    }

    public void Dispose()
    {
        Connection.Dispose();
        CommittedOrRolledBack = true;
    }
}
