/*
 * Exception that carries a ReasonDto alongside its message, so catchers can read the structured
 * reason.
 */
using SollaRix.Server.Utils.Common.Reasons.Dtos;

namespace SollaRix.Server.Utils.Common.Reasons.Dtos;

public class ReasonDtoException : Exception
{
    public ReasonDtoException(string? message, ReasonDto reason) : base(message)
    {
        Reason = reason;
    }

    public ReasonDto Reason { get; }
}
