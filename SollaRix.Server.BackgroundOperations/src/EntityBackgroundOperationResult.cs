/*
 * Success result that identifies one entity by its Guid.
 */
namespace SollaRix.Server.BackgroundOperations;

public class EntityBackgroundOperationResult : BackgroundOperationResult
{
    public required Guid EntityId { get; init; }
}
