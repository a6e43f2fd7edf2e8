namespace SollaRix.Server.Utils.Common.Reasons;

/// <summary>
/// An exception that carries a reason, so the messages can be chained into a result further up.
/// </summary>
public class ReasonException : Exception
{
    public ReasonException(string message, Reason reason) : base(message)
    {
        Reason = reason;
    }

    public Reason Reason { get; }
}
