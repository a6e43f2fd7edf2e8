/*
 * Exception recording which migration failed and the Reason why, with both also written into the
 * message text.
 */
using SollaRix.Server.Utils.Common.Reasons;

namespace SollaRix.Server.Utils.Server.Database;

public class MigrationErrorException : Exception
{
    /// <summary>
    /// The message text depends on how Reason converts to a string.
    /// </summary>
    public MigrationErrorException(string migrationName, Reason errorReason) : base($"Migration {migrationName} failed: {errorReason}")
    {
        MigrationName = migrationName;
        ErrorReason = errorReason;
    }

    public string MigrationName { get; }

    public Reason ErrorReason { get; }
}
