/*
 * Failure result; its ErrorReason holds the messages explaining the failure.
 */
namespace SollaRix.Server.BackgroundOperations;

public class FailBackgroundOperationResult : BackgroundOperationResult
{
}
