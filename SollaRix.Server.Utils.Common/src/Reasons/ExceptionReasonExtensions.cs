namespace SollaRix.Server.Utils.Common.Reasons;

public static class ExceptionReasonExtensions
{
    /// <summary>
    /// The message comes first and keeps the exception; a ReasonException adds its own messages
    /// after it, any other exception adds its inner exceptions' messages.
    /// </summary>
    public static Reason GetExceptionReason(this Exception exception, string message)
    {
        var messages = new List<ReasonMessage>
        {
            new("Exception", $"{message}: {exception.Message}") { Exception = exception }
        };

        if (exception is ReasonException reasonException)
        {
            messages.AddRange(reasonException.Reason.Messages);
        }
        else
        {
            for (var inner = exception.InnerException; inner != null; inner = inner.InnerException)
            {
                messages.Add(new ReasonMessage("Exception", inner.Message) { Exception = inner });
            }
        }

        return new Reason(messages.ToArray());
    }
}
