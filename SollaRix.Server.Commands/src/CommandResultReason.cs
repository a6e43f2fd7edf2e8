using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.Reasons;

namespace SollaRix.Server.Commands;

// The Reason each command result carries for ICommandResult; null when there is nothing to say.

public partial class CommandResult
{
    public Reason Reason { get; init; }
}

public partial class EntityCommandResult
{
    private Guid _entityId;

    public Reason Reason { get; init; }
}

public partial class ErrorCommandResult
{
    public Reason Reason { get; init; }
}
