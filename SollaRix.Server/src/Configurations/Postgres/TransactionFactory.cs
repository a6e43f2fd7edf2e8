/*
 * Opens connections and wraps them in shared transactions, and blocks new work while a database
 * migration is in progress. CreateForMigration stores one migration context. Every create call
 * first checks that context under a lock: it throws if the migration failed or its transaction is
 * still open, and it clears the context once the transaction is committed or rolled back. Ordinary
 * calls use CreateConnection, while the migration uses CreateMigrationConnection.
 */
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Configurations.Postgres;
public class TransactionFactory : ITransactionFactory
{
    private readonly IConnectionFactory _connectionFactory;
    /// <summary>
    /// Set by CreateForMigration and cleared only by CheckForRunningMigration after the migration
    /// finishes without error.
    /// </summary>
    private MigrationContext? _migration;
    private object _migrationLock = new();

    public TransactionFactory(IConnectionFactory connectionFactory)
    {
        this._connectionFactory = connectionFactory;
    }

    public SharedTransaction Create()
    {
        CheckForRunningMigration();

        var connection = _connectionFactory.CreateConnection();

        connection.Open();

        // CreateRead differs from this only by passing true here.
        return new SharedTransaction(connection, false);
    }

    public SharedTransaction CreateRead()
    {
        CheckForRunningMigration();

        var connection = _connectionFactory.CreateConnection();

        connection.Open();

        return new SharedTransaction(connection, true);
    }

    public MigrationContext CreateForMigration()
    {
        // Calling this while an earlier migration is still open throws, so two migrations can't
        // run at once.
        CheckForRunningMigration();

        lock (_migrationLock)
        {
            var connection = _connectionFactory.CreateMigrationConnection();
            connection.Open();
            _migration = new MigrationContext(new SharedTransaction(connection, false));
        }

        return _migration;
    }

    private void CheckForRunningMigration()
    {
        lock (_migrationLock)
        {
            if (_migration is not null)
            {
                if (_migration.MigrationError is not null)
                {
                    // The recorded error is never cleared, so after a failed migration every later
                    // call throws here.
                    throw new MigrationErrorException(_migration.CurrentMigrationName ?? "", _migration.MigrationError);
                }

                if (_migration.Transaction.CommittedOrRolledBack == false)
                {
                    throw new MigrationRunningException(_migration);
                }

                // Clearing the context lets later calls skip these checks.
                _migration = null;
            }
        }
    }

    public ISharedTransaction CreateNoTransaction()
    {
        CheckForRunningMigration();
        // Unlike Create and CreateRead, this does not open the connection before handing it to
        // NoTransaction.
        return new NoTransaction(_connectionFactory.CreateConnection());
    }
}
