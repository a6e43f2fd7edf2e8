/*
 * One timestamped entry in an operation result's Details list.
 */
using SollaRix.Server.Utils.Common.Reasons.Dtos;

namespace SollaRix.Server.Domain.Systems.Contract.BackgroundJobs;

/// <summary>
/// Single operation detail
/// </summary>
public class OperationDetailDto
{
    public string Message { get; set; } = null!;

    /// <summary>
    /// Set in UTC when the detail is constructed, unless overwritten.
    /// </summary>
    public DateTime TimeStamp { get; set; } = DateTime.UtcNow;

    public OperationLogSeverity Severity { get; set; } = OperationLogSeverity.Debug;
}
