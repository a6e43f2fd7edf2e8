using SollaRix.Server.Utils.Common.Reasons;

namespace SollaRix.Server.Utils.Server.Database;

public class MigrationErrorException : Exception
{
    public string MigrationName { get; }

    public Reason ErrorReason { get; }
}
