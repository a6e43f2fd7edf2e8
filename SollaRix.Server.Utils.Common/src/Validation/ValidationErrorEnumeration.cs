namespace SollaRix.Server.Utils.Common.Validation;

/// <summary>
/// Severity levels in ascending order; the numeric values order Info below Error.
/// </summary>
public enum ValidationErrorEnumeration
{
    /// <summary>
    /// No severity: as a filter it matches every message.
    /// </summary>
    NotSpecified = -1,
    Info = 0,
    Warning = 1,
    Error = 2,
    /// <summary>
    /// Same level as Info.
    /// </summary>
    Message = Info,
    /// <summary>
    /// A missing or duplicate required value; same level as Error, so it fails the command.
    /// </summary>
    NotNull = Error
}
