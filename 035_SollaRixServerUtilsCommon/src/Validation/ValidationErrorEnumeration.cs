namespace SollaRix.Server.Utils.Common.Validation;

/// <summary>
/// Severity levels in ascending order; the numeric values order Info below Error.
/// </summary>
public enum ValidationErrorEnumeration
{
    Info = 0,
    Warning = 1,
    Error = 2
}
