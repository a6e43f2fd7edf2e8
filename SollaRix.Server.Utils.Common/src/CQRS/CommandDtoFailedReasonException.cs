/*
 * Exception that pairs its message with a ReasonDto, both passed to the ReasonDtoException base
 * constructor.
 */
using SollaRix.Server.Utils.Common.Reasons.Dtos;

namespace SollaRix.Server.Utils.Common.CQRS;

public class CommandDtoFailedReasonException : ReasonDtoException
{
    public CommandDtoFailedReasonException(string message, ReasonDto reason) : base(message, reason)
    {
    }
}
