/*
 * Exception with a fixed message that carries the MigrationContext it was created with, for
 * catchers to inspect.
 */
namespace SollaRix.Server.Utils.Server.Database;

public class MigrationRunningException : Exception
{
    public MigrationRunningException(MigrationContext migrationContext) : base("Migration is running")
    {
        MigrationContext = migrationContext;
    }

    public MigrationContext MigrationContext { get; }
}
