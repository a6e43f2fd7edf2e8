/*
 * Creates write, read, migration or transaction-free handles for database access.
 */
namespace SollaRix.Server.Utils.Server.Database;

public interface ITransactionFactory
{
    SharedTransaction Create();
    SharedTransaction CreateRead();
    MigrationContext CreateForMigration();
    ISharedTransaction CreateNoTransaction ();
}
