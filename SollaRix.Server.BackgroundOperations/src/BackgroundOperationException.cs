/*
 * Exception raised when a background operation stops on an error result.
 */
namespace SollaRix.Server.BackgroundOperations;

public class BackgroundOperationException : Exception
{
    public BackgroundOperationException(string message)
        : base(message)
    {
    }
}
