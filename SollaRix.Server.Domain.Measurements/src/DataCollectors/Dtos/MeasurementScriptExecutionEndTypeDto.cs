namespace SollaRix.Server.Domain.Measurements.DataCollectors.Dtos;

/// <summary>
/// Type stating, what's the reason to end script execution.
/// </summary>
public enum MeasurementScriptExecutionEndTypeDto
{
    /// <summary>
    /// Finished is the zero value, so it is the default when the end type is not set.
    /// </summary>
    Finished = 0,
    Stopped,
    Aborted
}
