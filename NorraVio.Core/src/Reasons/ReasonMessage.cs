namespace NorraVio.Core.Reasons;

/// <summary>
/// One entry of a Reason: what kind of message, the text, an optional context and its severity.
/// </summary>
public record ReasonMessage(string Type, string Message, string? ContextType = null, string? Context = null, ValidationErrorEnumeration Severity = ValidationErrorEnumeration.Error);
