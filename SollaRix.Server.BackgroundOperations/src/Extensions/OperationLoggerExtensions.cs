/*
 * Converts Result reason messages into operation log entries and success results without letting
 * them count as hard errors.
 */
using System.Diagnostics;
using SollaRix.Server.Utils.Common.Reasons;
using SollaRix.Server.Utils.Common.Results;
using SollaRix.Server.Utils.Common.Validation;

namespace SollaRix.Server.BackgroundOperations.Extensions;

public static class OperationLoggerExtensions
{
    public static void LogResultAsWarning<T>(
        this IOperationLogger logger,
        Result<T> result)
    {
        if (result.ErrorReason == null)
            return;

        foreach (var reasonMessage in result.ErrorReason.Messages)
        {
            // Only Error is lowered to Warning; Info and Warning keep their level, e.g. messages
            // [Error, Info] log as Warning then Info.
            var severity = reasonMessage.Severity == ValidationErrorEnumeration.Error
                ? OperationLogSeverity.Warning
                : reasonMessage.Severity.ToOperationLogSeverity();

            logger.Log(
                severity,
                reasonMessage.Message);
        }
    }

    public static SuccessBackgroundOperationResult ToSuccessResultWithWarnings<T>(this Result<T> result)
    {
        if (result.ErrorReason == null)
            return BackgroundOperationResult.Success();
        
        // Each message is copied via a with expression with Severity set to Warning, so [Error
        // "a", Info "b"] becomes [Warning "a", Warning "b"] inside a
        // SuccessBackgroundOperationResult.
        return new SuccessBackgroundOperationResult
        {
            ErrorReason = new Reason(result
                .ErrorReason.Messages.Select(m => m with
                    {
                        Severity = ValidationErrorEnumeration.Warning
                    })
                    .ToArray())
        };
    }

    /// <summary>
    /// Maps validation severity to log severity one to one; any value outside the three named
    /// members throws UnreachableException.
    /// </summary>
    private static OperationLogSeverity ToOperationLogSeverity(this ValidationErrorEnumeration severity) => severity switch
    {
        ValidationErrorEnumeration.Info => OperationLogSeverity.Info,
        ValidationErrorEnumeration.Warning => OperationLogSeverity.Warning,
        ValidationErrorEnumeration.Error => OperationLogSeverity.Error,
        _ => throw new UnreachableException($"Unhandled {nameof(ValidationErrorEnumeration)}: {severity}")
    };
}
