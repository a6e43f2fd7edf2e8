/*
 * Exception type that only passes a message, and optionally an inner cause, to the base Exception.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DuplicateGraphColumns;
public class CopyGraphException : Exception
{
    public CopyGraphException(string message)
        : base(message)
    {
        
    }
    
    public CopyGraphException(string message, Exception innerException)
        : base(message, innerException)
    {
        
    }
}
