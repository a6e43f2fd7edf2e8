using System.Data;

namespace SollaRix.Server.Utils.Server.Database;

public class SharedTransaction : ISharedTransaction
{
    private bool _committedOrRolledBack;
    private readonly List<Func<Task>> _afterCommit = new();

    /// <summary>
    /// Read transactions use Serializable and writes use ReadCommitted. The instance owns the
    /// connection and disposes it on commit or dispose.
    /// </summary>
    public SharedTransaction(IDbConnection connection, bool readTransaction = false)
    {
        Connection = connection;
        if (readTransaction)
        {
            Transaction = Connection.BeginTransaction(IsolationLevel.Serializable);
        }
        else
        {
            Transaction = Connection.BeginTransaction(IsolationLevel.ReadCommitted);
        }
    }

    private IDbTransaction Transaction { get; }

    public IDbConnection Connection { get; }

    public bool CommittedOrRolledBack => _committedOrRolledBack;

    /// <summary>
    /// Work that has to see this transaction's changes from a transaction of its own: it is started
    /// once the commit has succeeded, and dropped when the transaction is rolled back.
    /// </summary>
    public void AfterCommit(Func<Task> work) => _afterCommit.Add(work);

    public void Commit()
    {
        // If Commit throws, the flag stays false, so Dispose still rolls back.
        Transaction.Commit();
        _committedOrRolledBack = true;
        Connection.Dispose();
        foreach (var work in _afterCommit)
            _ = work();
    }

    public void Dispose()
    {
        if (!CommittedOrRolledBack)
        {
            try
            {
                Transaction.Rollback();
                _committedOrRolledBack = true;
            }
            catch (ObjectDisposedException)
            {
                // Ignore rollback if the transaction is already closed.
            }
            finally
            {
                // Still runs when the rollback hit an already disposed transaction.
                Transaction.Dispose();
                Connection.Dispose();
            }
        }
    }
}
