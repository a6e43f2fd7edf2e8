using SollaRix.Server.Utils.Common.Reasons;

namespace SollaRix.Server.Utils.Server.Database;

/// <summary>
/// Migration context
/// </summary>
/// <param name="Transaction"></param>
public record MigrationContext(SharedTransaction Transaction)
{
    /// <summary>
    /// Database transaction for migration
    /// </summary>
    public SharedTransaction Transaction { get; init; } = Transaction;

    /// <summary>
    /// Datetime when migration started
    /// </summary>
    public DateTime StartedOn { get; set; }

    /// <summary>
    /// Current migration name being processed. Row in DB table (MigrationName column). Useful to determine the moment when exception raised on migration
    /// </summary>
    public string CurrentMigrationName { get; set; }

    /// <summary>
    /// Migration error reason. SQL exception is better but it's not a common solution
    /// </summary>
    public Reason MigrationError { get; set; }
}
