/*
 * Wraps a background operation as an ICommandResult so a command can hand back the accepted
 * operation; Accept leaves Reason null.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.Reasons;

namespace SollaRix.Server.BackgroundOperations;

public class AcceptedCommandResult : ICommandResult
{
    public Reason? Reason { get; init; }

    public required IBackgroundOperation Operation { get; set; }
    
    public static ICommandResult Accept(IBackgroundOperation operation) => new AcceptedCommandResult
    {
        Operation = operation,
    };
}
