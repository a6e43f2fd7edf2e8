namespace SollaRix.Server.Utils.Common.Extensions;

public static class ExceptionExtensions
{
    /// <summary>
    /// The messages of the exception and of its inner exceptions, outermost first; an aggregate
    /// exception contributes those of all its inner exceptions.
    /// </summary>
    public static IEnumerable<string> GetAllMessages(this Exception? exception)
    {
        if (exception == null)
            yield break;

        yield return exception.Message;

        var inner = exception is AggregateException aggregate ? aggregate.InnerExceptions : (IEnumerable<Exception>)(exception.InnerException is null ? [] : [exception.InnerException]);
        foreach (var innerException in inner)
            foreach (var message in innerException.GetAllMessages())
                yield return message;
    }
}
