/*
 * Success result; ErrorReason may still carry warning messages.
 */
namespace SollaRix.Server.BackgroundOperations;

public class SuccessBackgroundOperationResult : BackgroundOperationResult
{
}
