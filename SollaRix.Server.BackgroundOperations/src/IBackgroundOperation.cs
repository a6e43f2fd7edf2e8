/*
 * Background work with an Id and description, run asynchronously to a result.
 */
namespace SollaRix.Server.BackgroundOperations;

public interface IBackgroundOperation
{
    string Description { get; }

    Guid Id { get; }

    Task<BackgroundOperationResult> RunAsync(IBackgroundOperationContext context);
}
