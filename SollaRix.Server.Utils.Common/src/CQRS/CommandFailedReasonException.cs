/*
 * Exception that pairs its message with a Reason, both passed to the ReasonException base
 * constructor.
 */
using SollaRix.Server.Utils.Common.Reasons;

namespace SollaRix.Server.Utils.Common.CQRS;

public class CommandFailedReasonException : ReasonException
{
    public CommandFailedReasonException(string message, Reason reason) : base(message, reason)
    {
    }
}
